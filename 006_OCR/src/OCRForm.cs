/*
 * Hosts the document reader's window. The constructor builds the controls and a ViewModel bound to
 * the form, then disables the buttons. On load the reader is initialised and given this window's
 * handle, and its unit details fill the label. Reader messages that reach WndProc refresh the
 * scanner status and are then raised as VideoOCRMessageEvent. Closing the form terminates the
 * reader.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OCR
{
    /// <summary>
    /// The reader's window: it starts the reader through its ViewModel, shows what a read brings and
    /// turns the reader's window messages into VideoOCRMessageEvent.
    /// </summary>
    public class OCRForm : Form
    {
        public delegate void videoOCRMessageHandler(OCRForm fe, dllMessage e);

        public event videoOCRMessageHandler VideoOCRMessageEvent;

        public TextBox textBoxMRZ;
        public PictureBox pictureBoxGrey;
        public PictureBox pictureBoxColour;
        public PictureBox pictureBoxUV;
        public PictureBox pictureBoxRFID;
        public PictureBox pictureFaceBox;
        public bool isEnabled;
        public bool processingComplete;

        private Button buttonStart;
        private Button buttonStop;
        private Button buttonIR;
        private Button buttonColour;
        private Button buttonUV;
        private Label labelUnit;
        private readonly ViewModel viewModel;

        public OCRForm()
        {
            InitializeComponent();
            viewModel = new ViewModel(this);
            viewModel.subcribeToEvent(this);
            // This has to come after InitializeComponent, because it reads the buttons that method
            // creates. The buttons stay disabled until a later call enables them, and isEnabled
            // follows them.
            SetEnableButtonStatus(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            viewModel.initialiseReader();
            // By the time OnLoad runs the window handle exists, so the reader can be registered
            // with this window as the target of its messages.
            viewModel.registerForWindowsMessage(Handle);
            labelUnit.Text = "Unit type: " + viewModel.getUnitType() + "   Serial number: " + viewModel.getUnitSerialNumber()
                + "   Firmware: " + viewModel.getFirmwareVersion() + "   Video: " + viewModel.getVideoVersion();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The reader is shut down before the base class finishes closing, while the form is
            // still alive.
            viewModel.terminateReader();
            base.OnFormClosed(e);
        }

        public void SetEnableButtonStatus(bool status)
        {
            isEnabled = status;
            // All five buttons get the same state; the label, the text box and the picture boxes
            // are not changed.
            foreach (var button in new[] { buttonStart, buttonStop, buttonIR, buttonColour, buttonUV })
                button.Enabled = status;
        }

        /// <summary>
        /// The reader's message carries its code in wParam. The reader's state is queried first, so
        /// the handlers see the state that goes with the message.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == dllMessage.WM_VIDEOOCR)
            {
                viewModel.getScannerStatus();
                VideoOCRMessageEvent?.Invoke(this, new dllMessage(m.WParam.ToInt32()));
                // The reader's message is consumed here and never reaches base.WndProc.
                return;
            }
            base.WndProc(ref m);
        }

        private void InitializeComponent()
        {
            buttonStart = new Button { Text = "Start", Location = new Point(10, 10), Size = new Size(90, 28) };
            buttonStop = new Button { Text = "Stop", Location = new Point(105, 10), Size = new Size(90, 28) };
            buttonIR = new Button { Text = "IR", Location = new Point(200, 10), Size = new Size(90, 28) };
            buttonColour = new Button { Text = "Colour", Location = new Point(295, 10), Size = new Size(90, 28) };
            buttonUV = new Button { Text = "UV", Location = new Point(390, 10), Size = new Size(90, 28) };
            labelUnit = new Label { Location = new Point(10, 45), Size = new Size(760, 20) };
            textBoxMRZ = new TextBox { Location = new Point(10, 70), Size = new Size(760, 50), Multiline = true, ReadOnly = true, Font = new Font(FontFamily.GenericMonospace, 10F) };
            pictureBoxGrey = Picture(10);
            pictureBoxColour = Picture(162);
            pictureBoxUV = Picture(314);
            pictureBoxRFID = Picture(466);
            pictureFaceBox = Picture(618);
            buttonStart.Click += (s, e) => viewModel.startReader();
            buttonStop.Click += (s, e) => viewModel.stopReader();
            buttonIR.Click += (s, e) => viewModel.getIRImage();
            buttonColour.Click += (s, e) => viewModel.getColourImage();
            buttonUV.Click += (s, e) => viewModel.getUVImage();
            Controls.AddRange(new Control[] { buttonStart, buttonStop, buttonIR, buttonColour, buttonUV, labelUnit, textBoxMRZ,
                pictureBoxGrey, pictureBoxColour, pictureBoxUV, pictureBoxRFID, pictureFaceBox });
            ClientSize = new Size(780, 280);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Scanner Demo";
        }

        /// <summary>
        /// Each box is 146 wide and the lefts step by 152 (10, 162, 314, 466, 618), which leaves
        /// 6-pixel gaps on one row at y 130. The last box ends at 764, inside the 780-wide client
        /// area.
        /// </summary>
        private static PictureBox Picture(int left)
        {
            return new PictureBox { Location = new Point(left, 130), Size = new Size(146, 140), BorderStyle = BorderStyle.FixedSingle, SizeMode = PictureBoxSizeMode.Zoom };
        }
    }
}
