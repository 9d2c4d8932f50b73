/*
 * Wraps a native document reader library for a Windows Forms front end: the P/Invoke declarations
 * mirror the library's status and MRZ structures, and the class initialises the reader, registers
 * five managed callbacks and starts or stops reads. The library sends results through those
 * callbacks. They copy MRZ text, images and RFID data into fields and use Control.Invoke to push
 * display updates onto the form's controls. RFID data groups are routed by bit mask, and their
 * authentication results go into one shared DataGroupInformation object. That object is reset when
 * a read starts and written out at the end of a read when the MRZ was decoded. Status properties
 * read a cached DLL_STATUS that changes only when getScannerStatus queries the reader, and
 * startReader relies on an earlier initialiseReader or reInitialiseReader having registered the
 * callbacks.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace OCR
{
    /// <summary>
    /// Each instance is tied to one OCRForm, whose public controls and flags it writes directly
    /// from callbacks and message handling.
    /// </summary>
    public class ViewModel
    {

        #region DLL Constants
        private const string DLL_LOCATION = "videoocr.dll";
        #endregion

        /// <summary>
        /// Cached reader state filled only by getScannerStatus; the boolean properties at the end
        /// of the class read this copy, so they can be stale between queries.
        /// </summary>
        DLL_STATUS Status;
        /// <summary>
        /// Last MRZ record received by MRZCallback; until one arrives, every string in it is null.
        /// </summary>
        public DLL_MRZDATA mrzData;
        OCRForm frontend;
        /// <summary>
        /// The callback delegates are held in fields because unmanaged code keeps only a function
        /// pointer. A delegate passed to it must stay reachable, or the garbage collector may
        /// reclaim it while the library can still call it.
        /// </summary>
        MRZDelegate md;
        ImageDelegate id;
        FaceDelegate fd;
        BarcodeDelegate bd;
        RFIDDelegate rifd;

        DataGroupInformation _dgInformation;




        /// <summary>
        /// Each bitmap field holds the image currently shown in its picture box; the callback
        /// disposes the previous one after replacing it.
        /// </summary>
        Bitmap irBitmap;


        public Bitmap colourBitmap;


        Bitmap uvBitmap;


        Bitmap rfidBitmap;

        Bitmap faceBitmap;

        #region Structures
        /// <summary>
        /// Sequential layout with Pack = 1 means field count and order must match the native record
        /// exactly; each BStr field is converted from a BSTR into a managed string when the
        /// callback receives the struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DLL_MRZDATA
        {
            [MarshalAs(UnmanagedType.BStr)]
            public string RawMRZ;

            [MarshalAs(UnmanagedType.BStr)]
            public string DocumentNumber;

            [MarshalAs(UnmanagedType.BStr)]
            public string DOB;

            [MarshalAs(UnmanagedType.BStr)]
            public string Expiry;

            [MarshalAs(UnmanagedType.BStr)]
            public string Issuer;

            [MarshalAs(UnmanagedType.BStr)]
            public string Nationality;

            [MarshalAs(UnmanagedType.BStr)]
            public string LastNames;

            [MarshalAs(UnmanagedType.BStr)]
            public string FirstNames;

            [MarshalAs(UnmanagedType.BStr)]
            public string Type;

            [MarshalAs(UnmanagedType.BStr)]
            public string Discretionary1;

            [MarshalAs(UnmanagedType.BStr)]
            public string Discretionary2;

            [MarshalAs(UnmanagedType.BStr)]
            public string Gender;
        }

        /// <summary>
        /// UnmanagedType.Bool marshals each field as a 4-byte Win32 BOOL, so the native struct is
        /// read as fourteen 4-byte values in this order; reordering fields would shift every flag
        /// after the change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DLL_STATUS
        {
            [MarshalAs(UnmanagedType.Bool)]
            public bool CameraPresent;
            [MarshalAs(UnmanagedType.Bool)]
            public bool PassportPresent;
            [MarshalAs(UnmanagedType.Bool)]
            public bool RFIDPresent;
            [MarshalAs(UnmanagedType.Bool)]
            public bool Active;
            [MarshalAs(UnmanagedType.Bool)]
            public bool Busy;
            [MarshalAs(UnmanagedType.Bool)]
            public bool MRZDecoded;
            [MarshalAs(UnmanagedType.Bool)]
            public bool RFIDDecoded;
            [MarshalAs(UnmanagedType.Bool)]
            public bool UVEnabled;
            [MarshalAs(UnmanagedType.Bool)]
            public bool RFIDEnabled;
            [MarshalAs(UnmanagedType.Bool)]
            public bool ColourEnabled;
            [MarshalAs(UnmanagedType.Bool)]
            public bool AutoStopEnabled;
            [MarshalAs(UnmanagedType.Bool)]
            public bool InfraredEnabled;
            [MarshalAs(UnmanagedType.Bool)]
            public bool BadDecode;
            [MarshalAs(UnmanagedType.Bool)]
            public bool DocumentPresent;
        }
        #endregion

        #region DLL Functions
        [DllImport(DLL_LOCATION)]
        private static extern bool voInitialiseReader(bool InfraRed, bool Colour, bool UV, bool RFID, bool AutoStop);

        [DllImport(DLL_LOCATION)]
        private static extern bool voStartRead();

        [DllImport(DLL_LOCATION)]
        private static extern bool voStopRead();

        [DllImport(DLL_LOCATION)]
        public static extern bool voQueryReaderState(ref DLL_STATUS Status);

        [DllImport(DLL_LOCATION)]
        private static extern bool voRegisterMrzCallback(MRZDelegate Callback, [MarshalAs(UnmanagedType.U4)] ref UInt32 Parameter);

        [DllImport(DLL_LOCATION)]
        private static extern bool voRegisterImageCallback(ImageDelegate Callback, ref UInt32 Parameter);

        [DllImport(DLL_LOCATION)]
        private static extern bool voRegisterFaceDetectImageCallback(FaceDelegate Callback, ref UInt32 Parameter);

        [DllImport(DLL_LOCATION, CharSet = CharSet.Ansi)]
        private static extern bool voRegisterRFIDDataCallback(RFIDDelegate Callback, ref UInt32 Parameter);

        [DllImport(DLL_LOCATION)]
        private static extern bool voTerminate();

        //ImageType 0 = IR, 1 = Colour, 2 = UV
        [DllImport(DLL_LOCATION)]
        private static extern bool voGetImage(int ImageType, bool FullSize);

        [DllImport(DLL_LOCATION, CharSet = CharSet.Ansi)]
        private static extern bool voRegisterBarcodeCallback(BarcodeDelegate Callback, ref UInt32 Parameter);

        [DllImport(DLL_LOCATION)]
        private static extern void voSetBarcodeStateMachine(Int32 Parameter);

        [DllImport(DLL_LOCATION)]
        private static extern void voSetDecodeOrder(Int32 Parameter);

        [DllImport(DLL_LOCATION)]
        private static extern bool voSetCaptureResolution(Int32 resolution);

        [DllImport(DLL_LOCATION)]
        private static extern Int32 voGetHardwareType();

        /// <summary>
        /// The caller supplies the buffer and its capacity in size, passed by reference; the three
        /// version and serial getters below share this pattern.
        /// </summary>
        [DllImport(DLL_LOCATION)]
        private static extern Int32 voGetSerialNumber([MarshalAs(UnmanagedType.LPStr)] StringBuilder serialNumber, ref UInt32 size);

        [DllImport(DLL_LOCATION)]
        private static extern Int32 voGetFirmwareVersion([MarshalAs(UnmanagedType.LPStr)] StringBuilder serialNumber, ref UInt32 size);

        [DllImport(DLL_LOCATION)]
        private static extern Int32 voGetVideoVersion([MarshalAs(UnmanagedType.LPStr)] StringBuilder serialNumber, ref UInt32 size);

        [DllImport(DLL_LOCATION)]
        private static extern bool voSetDataGroupsRequired(Int32 groups);

        [DllImport(DLL_LOCATION)]
        private static extern void voEnablePassiveAuthentication(bool status);

        [DllImport(DLL_LOCATION)]
        private static extern void voEnableActiveAuthentication(bool status);

        [DllImport(DLL_LOCATION)]
        private static extern Int32 voCheckPassiveAuthenticationStatus(Int32 dataGroup);

        [DllImport(DLL_LOCATION)]
        private static extern Int32 voCheckActiveAuthenticationStatus();

        [DllImport(DLL_LOCATION)]
        private static extern void voEnableTerminalAuthentication(bool status);

        [DllImport(DLL_LOCATION)]
        private static extern Int32 voCheckChipAuthenticationStatus();

        [DllImport(DLL_LOCATION)]
        private static extern void voSethWnd(IntPtr windowHandle);

        [DllImport(DLL_LOCATION)]
        private static extern Int32 voGetMrzValidity();

        [DllImport(DLL_LOCATION)]
        private static extern void voSetMRZValidation(bool status);

        [DllImport(DLL_LOCATION)]
        private static extern void voSetFaceDetectionBorder(float xPercentage, float yPercentage);
        #endregion

        #region Events
        /// <summary>
        /// These signatures must match what the library calls back with; a mismatch in parameter
        /// count or types corrupts the stack or the data read.
        /// </summary>
        private delegate void BarcodeDelegate(ref UInt32 Parameter, int barcodeType, IntPtr bc);
        private delegate void BadDecodeDelegate(ref UInt32 Parameter, [MarshalAs(UnmanagedType.BStr)] string BadMRZ,UInt32 hBitmap);
        private delegate void RFIDDelegate(ref UInt32 Parameter, IntPtr data, int dataLength, int dataGroup);
        private delegate void MRZDelegate(ref UInt32 Parameter, ref DLL_MRZDATA Data);
        private delegate void ImageDelegate(ref UInt32 Parameter, int ImageType, IntPtr hBitmap);
        private delegate void FaceDelegate(ref UInt32 Parameter, int ImageType, IntPtr hBitmap);
        #endregion
        #region Constructor
        /// <summary>
        /// The delegates are created once here, so initialiseReader and reInitialiseReader register
        /// the same instances each time.
        /// </summary>
        public ViewModel(OCRForm fe)
        {
            frontend = fe;
            md = new MRZDelegate(MRZCallback);
            id = new ImageDelegate(ImageCallback);
            fd = new FaceDelegate(FaceCallback);
            bd = new BarcodeDelegate(BarcodeCallback);
            rifd = new RFIDDelegate(RFIDCallback);
            Status = new DLL_STATUS();
            _dgInformation = new DataGroupInformation();
        }
        #endregion

        #region Reader Functions
        public void initialiseReader()
        {
            // Enables infrared, colour, UV and RFID capture and leaves AutoStop off, matching the
            // parameter order of the import.
            voInitialiseReader(true, true, true, true, false);
            // The same local Parameter is passed by reference to each registration call.
            uint Parameter = 0;
            voRegisterMrzCallback(md, ref Parameter);
            voRegisterImageCallback(id, ref Parameter);
            voRegisterBarcodeCallback(bd, ref Parameter);
            voRegisterRFIDDataCallback(rifd, ref Parameter);
            voRegisterFaceDetectImageCallback(fd, ref Parameter);
            // Waits one second after registration before the face detection border and MRZ
            // validation are applied.
            System.Threading.Thread.Sleep(1000);
            voSetFaceDetectionBorder(20f,50f);
            voSetMRZValidation(true);
        }
        public void registerForWindowsMessage(IntPtr handle)
        {
            voSethWnd(handle);
        }
        /// <summary>
        /// Every callback is registered again, and the face border and MRZ validation are
        /// reapplied after the same wait as in initialiseReader.
        /// </summary>
        public void reInitialiseReader()
        {
            // The current session is terminated before initialising again with the same flags as
            // initialiseReader.
            voTerminate();
            voInitialiseReader(true, true, true, true, false);
            uint Parameter = 0;
            voRegisterMrzCallback(md, ref Parameter);
            voRegisterImageCallback(id, ref Parameter);
            voRegisterBarcodeCallback(bd, ref Parameter);
            voRegisterRFIDDataCallback(rifd, ref Parameter);
            voRegisterFaceDetectImageCallback(fd, ref Parameter);
            System.Threading.Thread.Sleep(1000);
            voSetFaceDetectionBorder(20f,50f);
            voSetMRZValidation(true);
        }

        public bool startReader()
        {
            // Data groups and authentication are configured and the stored data group results
            // cleared before voStartRead, so each read begins from reset state.
            voSetDataGroupsRequired(1638399);
            voEnablePassiveAuthentication(true);
            voEnableActiveAuthentication(true);
            _dgInformation.initialiseDataGroupInformation();
            return voStartRead();
        }

        public void stopReader()
        {
            voStopRead();
        }

        public void terminateReader()
        {
            voTerminate();
        }

        public void getIRImage()
        {
            voGetImage(0, true);
        }

        public void getColourImage()
        {
            voGetImage(1, true);
        }


        public void getUVImage()
        {
            voGetImage(2, true);
        }

        public bool getScannerStatus()
        {
            // The return value is the native call's result; Status is updated through the ref
            // parameter and is what the status properties report afterwards.
            return voQueryReaderState(ref Status);
        }
        private void updateTextBox(string text)
        {
            frontend.textBoxMRZ.Text = text;
        }

        private void updateBarcodeData(string barcode)
        {
        }

        /// <summary>
        /// imageType 0 to 3 selects the grey, colour, UV or RFID box; any other value leaves every
        /// picture box unchanged.
        /// </summary>
        private void updatePicture(Bitmap bitmap, int imageType)
        {
            switch (imageType)
            {
                case 0:
                    frontend.pictureBoxGrey.Image = bitmap;
                    break;

                case 1:
                    frontend.pictureBoxColour.Image = bitmap;
                    break;

                case 2:
                    frontend.pictureBoxUV.Image = bitmap;
                    break;

                case 3:
                    frontend.pictureBoxRFID.Image = bitmap;
                    break;
            }
        }

        private void updateFacePicture(Bitmap bitmap, int imageType)
        {
            frontend.pictureFaceBox.Image = bitmap;
        }




        public int getUnitType()
        {
            return voGetHardwareType();
        }

        public String getUnitSerialNumber()
        {
            // A 128-character buffer is offered; the returned string ends at the first terminator
            // the library writes, and the Int32 result is not checked.
            uint temp = 128;
            StringBuilder serialNumber = new StringBuilder((int)temp);
            voGetSerialNumber(serialNumber, ref temp);
            return serialNumber.ToString();
        }

        public String getFirmwareVersion()
        {
            uint temp = 128;
            StringBuilder firmware = new StringBuilder((int)temp);
            voGetFirmwareVersion(firmware, ref temp);
            return firmware.ToString();
        }

        public String getVideoVersion()
        {
            uint temp = 128;
            StringBuilder videoVersion = new StringBuilder((int)temp);
            voGetVideoVersion(videoVersion, ref temp);
            return videoVersion.ToString();
        }
        #endregion

        #region Events
        public void subcribeToEvent(OCRForm fe)
        {
            // Handlers are added, not replaced, so calling this twice for one form makes each
            // message run the handler twice.
            fe.VideoOCRMessageEvent += new OCRForm.videoOCRMessageHandler(videoOCRMessageHandler);
        }

        private void videoOCRMessageHandler(OCRForm fe, dllMessage e)
        {
            
            // Each check is a separate if, so one message is tested against every reader and
            // decode-stage value in turn.
            if (e.message == (int)dllMessage.reader_msg.SCANNER_CONNECTED)
            {
                fe.Text = "Scanner Demo - Reader Connected";
                fe.SetEnableButtonStatus(true);
            }
            if (e.message == (int)dllMessage.reader_msg.SCANNER_DISCONNECTED)
            {
                fe.Text = "Scanner Demo - Reader Disconnected";
                fe.isEnabled=false;
                fe.SetEnableButtonStatus(false);
            }
            if (e.message == (int)dllMessage.decode_stage.READING_START)
            {
                
                _dgInformation.initialiseDataGroupInformation();
            }
            if (e.message == (int)dllMessage.decode_stage.READING_END)
            {
                // MRZDecoded reads the cached Status, so the data group information is written
                // only if the last getScannerStatus call reported a decoded MRZ.
                if (MRZDecoded == true)
                {
                    _dgInformation.writeDatagroupInformation();
                }
                // Clearing the boxes does not dispose the bitmaps; the bitmap fields still hold
                // them until the next image of that kind arrives and the callback disposes the old
                // one.
                frontend.pictureBoxGrey.Image = null;
                frontend.pictureBoxColour.Image = null;
                frontend.pictureBoxUV.Image = null;
                frontend.pictureBoxRFID.Image = null;
                frontend.pictureFaceBox.Image = null;
                frontend.textBoxMRZ.Text = "";
                // processingComplete is reset here and set again only when a PROCESSING_COMPLETE
                // message arrives.
                frontend.processingComplete = false;
                fe.Refresh();
            }
            if (e.message == (int)dllMessage.decode_stage.PROCESSING_COMPLETE)
            {
                frontend.processingComplete = true;
            }
        }

        private delegate void updateMrzTextBox(string text);
        private delegate void updateBarcodeTextBox(string barcode);
        private delegate void updatePictureBox(Bitmap bitmap, int imageType);




        private void MRZCallback(ref UInt32 Parameter, ref DLL_MRZDATA Data)
        {
            // The whole struct is copied into mrzData, but only RawMRZ is shown; Invoke runs
            // updateTextBox on the text box's thread and waits for it to finish.
            mrzData = Data;
            frontend.textBoxMRZ.Invoke(new updateMrzTextBox(updateTextBox), new Object[] { Data.RawMRZ });
        }

        /// <summary>
        /// Image.FromHbitmap copies the native bitmap into a new GDI+ Bitmap. The old Bitmap is
        /// disposed only after the Invoke has put the replacement in the picture box, so the box
        /// never paints a disposed bitmap.
        /// </summary>
        private void ImageCallback(ref UInt32 Parameter, int ImageType, IntPtr Handle)
        {
            Bitmap previous;
            // For an ImageType outside 0 to 3 the handle is not converted and no field or picture
            // box changes.
            switch (ImageType)
            {
                case 0:
                    previous = irBitmap;
                    irBitmap = Image.FromHbitmap(Handle);
                    frontend.pictureBoxGrey.Invoke(new updatePictureBox(updatePicture), new Object[] { irBitmap, ImageType });
                    if (previous != null)
                    {
                        previous.Dispose();
                    }
                    break;

                case 1:
                    previous = colourBitmap;
                    colourBitmap = Image.FromHbitmap(Handle);
                    frontend.pictureBoxColour.Invoke(new updatePictureBox(updatePicture), new Object[] { colourBitmap, ImageType });
                    if (previous != null)
                    {
                        previous.Dispose();
                    }
                    break;

                case 2:
                    previous = uvBitmap;
                    uvBitmap = Image.FromHbitmap(Handle);
                    frontend.pictureBoxUV.Invoke(new updatePictureBox(updatePicture), new Object[] { uvBitmap, ImageType });
                    if (previous != null)
                    {
                        previous.Dispose();
                    }
                    break;

                case 3:
                    previous = rfidBitmap;
                    rfidBitmap = Image.FromHbitmap(Handle);
                    frontend.pictureBoxRFID.Invoke(new updatePictureBox(updatePicture), new Object[] { rfidBitmap, ImageType });
                    if (previous != null)
                    {
                        previous.Dispose();
                    }
                    break;
            }
        }

        /// <summary>
        /// Shares the replace-then-dispose pattern of the image callback, with a single slot for
        /// every face image whatever its ImageType.
        /// </summary>
        private void FaceCallback(ref UInt32 Parameter, int ImageType, IntPtr Handle)
        {
        
           
            Bitmap previous = faceBitmap;
            faceBitmap = Image.FromHbitmap(Handle);
            frontend.pictureFaceBox.Invoke(new updatePictureBox(updateFacePicture), new Object[] { faceBitmap, ImageType });
            if (previous != null)
            {
                previous.Dispose();
            }

        }

        public string PersonalNumber
        {
            get;
            set;
        }

        private void RFIDCallback(ref UInt32 Parameter, IntPtr data, int dataLength, int dataGroup)
        {
            // The native buffer is copied into a managed array first, so the decoding below and
            // the routing after it work only on managed bytes.
            byte[] dataBytes = new byte[dataLength];
            Marshal.Copy(data, dataBytes, 0, dataLength);
            int mask = 0xFFFF;
            // For this one data group value the bytes are also read as UTF-8 text to extract
            // PersonalNumber, before the normal routing below.
            if (dataGroup == 0x400)
            {
                try
                {
                    string result = Encoding.UTF8.GetString(dataBytes);

                    if (result.Contains("\v"))
                    {
                        // Takes the text after the last vertical tab, then the part before the
                        // first underscore: for "A\vB\v123_X" the last piece is "123_X" and
                        // PersonalNumber becomes "123". If no vertical tab is present,
                        // PersonalNumber keeps its previous value.
                        PersonalNumber = result.Split('\v').Last();

                        if (PersonalNumber.Contains("_"))
                        {
                            PersonalNumber = PersonalNumber.Split('_').First();
                        }


                    }
                }
                catch (Exception ex)
                {
                    // A decoding failure is only written to debug output; routing below still
                    // runs.
                    Debug.WriteLine(ex.Message);
                }
            }
            // A zero-length block is not routed at all.
            if (dataLength != 0 && dataBytes != null)
            {
                // Values with any bit in the low 16 go to dgDecode, others to efDecode: 0x400 &
                // 0xFFFF is nonzero and goes to dgDecode, while 0x10000 & 0xFFFF is zero and goes
                // to efDecode.
                if ((dataGroup & mask) != 0)
                {
                    dgDecode(dataBytes, dataLength, dataGroup);
                }
                else
                {
                    efDecode(dataBytes, dataLength, dataGroup);
                }
            }
            
        }

        private void dgDecode(byte[] info, int dataLength, int dataGroup)
        {
            // Results are recorded only when a DataGroups directory exists relative to the current
            // working directory; otherwise the call does nothing.
            if (Directory.Exists("DataGroups"))
            {
                string path = "DataGroups\\DG";
                string end = ".txt";

                Debug.WriteLine(dataGroup);
                int count = 0;
                // count ends as the 1-based position of the highest set bit: 4 (binary 100) shifts
                // to zero in three steps, giving count 3; 0x400 gives 11. Callers reach this only
                // with a nonzero low 16 bits.
                if (dataGroup != 0)
                {
                    while (dataGroup != 0)
                    {
                        dataGroup = dataGroup >> 1;
                        count++;
                    }
                }
                // The indexer is zero-based while the library is asked with the 1-based count, so
                // group count is stored at slot count - 1.
                _dgInformation[count - 1] = voCheckPassiveAuthenticationStatus(count);
                if (count == 1)
                {
                    // The MRZ validity result is fetched only alongside group 1, and active
                    // authentication only alongside group 15.
                    _dgInformation.mrzValidity = voGetMrzValidity();
                }
                if (count == 15)
                {
                    _dgInformation.activeAuthentication = voCheckActiveAuthenticationStatus();
                }
                
                path += count.ToString();
                path += end;
            }
        }

        private void efDecode(byte[] info, int dataLength, int dataGroup)
        {
            if (Directory.Exists("DataGroups"))
            {
                string path = "DataGroups\\EF";
                string end = ".txt";
                if (dataGroup == (int)dllMessage.dataGroup.COM)
                {
                    path += " COM";
                }
                else if (dataGroup == (int)dllMessage.dataGroup.SOD)
                {
                    path += " SOD";
                }
                path += end;
            }
        }

        private void BarcodeCallback(ref UInt32 Parameter, int barcodeType, IntPtr bc)
        {
            Marshal.PtrToStringAnsi(bc);
        }

        public bool RFIDPresent
        {
            get { return Status.RFIDPresent; }
        }

        /// <summary>
        /// Setting this changes only the cached Status; the next getScannerStatus call overwrites
        /// it with the reader's value.
        /// </summary>
        public bool RFIDecoded
        {
            get
            {
                return Status.RFIDDecoded;
            }
            set
            {
                Status.RFIDDecoded = value;
            }
        }


        public bool busy
        {
            get { return Status.Busy; }
        }

        public bool passportPresent
        {
            get { return Status.PassportPresent; }
        }

        public bool documentPresent
        {
            get { return Status.DocumentPresent; }
        }

        public bool MRZDecoded
        {
            get { return Status.MRZDecoded; }
        }

        public string documentNumber
        {
            get { return mrzData.DocumentNumber; }
        }

        /// <summary>
        /// Returns the shared instance itself, so callers see the resets and updates made during
        /// each read.
        /// </summary>
        public DataGroupInformation dgInformation
        {
            get
            {
                return _dgInformation;
            }
        }

        #endregion
    }
}
