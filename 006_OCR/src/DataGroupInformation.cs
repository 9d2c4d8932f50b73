using System;
using System.IO;
using System.Text;

namespace OCR
{
    /// <summary>
    /// The chip authentication results of one document: the passive authentication status of each of
    /// the 16 data groups (index 0 is DG1), the MRZ validity and the active authentication status.
    /// </summary>
    public class DataGroupInformation
    {
        private readonly int[] _passiveAuthentication = new int[16];

        public int this[int index]
        {
            get { return _passiveAuthentication[index]; }
            set { _passiveAuthentication[index] = value; }
        }

        public int mrzValidity { get; set; }

        public int activeAuthentication { get; set; }

        public void initialiseDataGroupInformation()
        {
            Array.Clear(_passiveAuthentication, 0, _passiveAuthentication.Length);
            mrzValidity = 0;
            activeAuthentication = 0;
        }

        /// <summary>
        /// Writes the statuses beside the data group files, when the DataGroups folder exists.
        /// </summary>
        public void writeDatagroupInformation()
        {
            if (!Directory.Exists("DataGroups"))
                return;

            var text = new StringBuilder();
            text.AppendLine("MRZ validity: " + mrzValidity);
            text.AppendLine("Active authentication: " + activeAuthentication);
            for (int i = 0; i < _passiveAuthentication.Length; i++)
                text.AppendLine("DG" + (i + 1) + " passive authentication: " + _passiveAuthentication[i]);
            File.WriteAllText("DataGroups\\Authentication.txt", text.ToString());
        }
    }
}
