using System;

namespace OCR
{
    /// <summary>
    /// A message the reader posts to the window registered with voSethWnd; the code travels in the
    /// window message's wParam.
    /// </summary>
    public class dllMessage : EventArgs
    {
        /// <summary>The window message the reader posts (WM_APP + 1).</summary>
        public const int WM_VIDEOOCR = 0x8001;

        public int message;

        public dllMessage(int message)
        {
            this.message = message;
        }

        public enum reader_msg
        {
            SCANNER_CONNECTED = 1,
            SCANNER_DISCONNECTED = 2
        }

        public enum decode_stage
        {
            READING_START = 3,
            READING_END = 4,
            PROCESSING_COMPLETE = 5
        }

        /// <summary>
        /// The chip's elementary files, whose bits lie above the 16 data groups (0x18FFFF).
        /// </summary>
        public enum dataGroup
        {
            COM = 0x80000,
            SOD = 0x100000
        }
    }
}
