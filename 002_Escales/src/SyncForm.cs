/*
 * Window where the user picks a price type loaded from the database, a scale model and an IP
 * address, then tests the link or uploads PLU records. Both buttons first pass the current
 * selections to the same ScaleConnector, which is created when the form loads. They then call its
 * check or sync method and report the boolean result in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using static System.Environment;

namespace Escales
{
    public class SyncForm : Form
    {
        private IContainer components = null;
        private Panel panel1;
        private GroupBox groupBox2;
        private Button btnConnectionTest;
        private Panel panel74;
        private Label label35;
        private Panel panel62;
        private Label label30;
        private Button btnEthernetSync;
        private ComboBox comboScale;
        private TextBox txtIP;
        private Panel panel2;
        private Label label1;
        private ComboBox comboPrices;

        private ScaleConnector EScale { get; set; }

        #region Constructor

        public SyncForm()
        {
            InitializeComponent();

            // The price list is queried as soon as the form is built, and only rows with id above
            // 2 are kept. Key becomes the selected value, which the click handlers unbox to int;
            // with no rows SelectedValue is null and that cast throws.
            comboPrices.DataSource = new BindingSource
            {
                DataSource = new DBContext(Statics.SqlConnection).GetDictionary<int, string>("SELECT id, name FROM book.Prices WHERE id>2")
            };
            comboPrices.DisplayMember = "Value";
            comboPrices.ValueMember = "Key";

            // Keys are bytes because the handlers unbox SelectedValue with a (byte) cast; keys of
            // any other type would throw InvalidCastException there.
            comboScale.DataSource = new BindingSource
            {
                DataSource = new Dictionary<byte, string>
                {
                    { 1, "Штрих-М" },
                    { 2, "CL5000J (ENG)" },
                    { 3, "CL5000J (RUS)" },
                    { 4, "CAS LP-1.5 (ENG)" },
                    { 5, "CAS LP-1.5(RUS)" },
                    { 6, "CAS LP-1.6(ENG)" },
                    { 7, "CAS LP-1.6 (RUS)" }
                }
            };
            comboScale.DisplayMember = "Value";
            comboScale.ValueMember = "Key";
        }

        #endregion

        #region Controls

        private void btnConnectionTest_Click(object sender, EventArgs e)
        {
            // Initialise runs on every click, so the check uses whatever price, model and IP are
            // selected at that moment.
            EScale.Initialise((byte)comboScale.SelectedValue, txtIP.Text.Trim(), (int)comboPrices.SelectedValue);

            bool isConnected = EScale.CheckConnection();
            MessageBox.Show($"IP: {txtIP.Text.Trim() + NewLine}{(isConnected ? "კავშირი დამყარებულია" : "კავშირი ვერ დამყარდა!")}",
                "კავშირის შემოწმება", MessageBoxButtons.OK, isConnected ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private void btnEthernetSync_Click(object sender, EventArgs e)
        {
            EScale.Initialise((byte)comboScale.SelectedValue, txtIP.Text.Trim(), (int)comboPrices.SelectedValue);

            // Button2 (No) is the default, so pressing Enter keeps the existing scale records;
            // only Yes passes true to SyncDataToScale.
            var delDialog = MessageBox.Show("შესრულდეს სასწორში არსებული ჩანაწერების წაშლა ახლის ჩაწერამდე?",
                "PLU გასუფთავება", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            bool isSynced = EScale.SyncDataToScale(delDialog == DialogResult.Yes);
            MessageBox.Show(!isSynced ? "მონაცემთა გაგზავნა ვერ მოხერხდა!" : "მონაცემები წარმატებით გაიგზავნა", "PLU სასწორში ჩაწერა",
                MessageBoxButtons.OK, !isSynced ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }

        private void SyncForm_Load(object sender, EventArgs e)
        {
            // Both click handlers use EScale, so it must exist before either button can be
            // pressed; Load runs before the form is shown.
            EScale = new ScaleConnector();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            panel1 = new System.Windows.Forms.Panel();
            groupBox2 = new System.Windows.Forms.GroupBox();
            btnConnectionTest = new System.Windows.Forms.Button();
            panel2 = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            panel74 = new System.Windows.Forms.Panel();
            label35 = new System.Windows.Forms.Label();
            panel62 = new System.Windows.Forms.Panel();
            label30 = new System.Windows.Forms.Label();
            btnEthernetSync = new System.Windows.Forms.Button();
            comboScale = new System.Windows.Forms.ComboBox();
            txtIP = new System.Windows.Forms.TextBox();
            comboPrices = new System.Windows.Forms.ComboBox();
            panel1.SuspendLayout();
            groupBox2.SuspendLayout();
            panel2.SuspendLayout();
            panel74.SuspendLayout();
            panel62.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(groupBox2);
            panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            panel1.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(571, 190);
            panel1.TabIndex = 0;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(btnConnectionTest);
            groupBox2.Controls.Add(panel2);
            groupBox2.Controls.Add(panel74);
            groupBox2.Controls.Add(panel62);
            groupBox2.Controls.Add(btnEthernetSync);
            groupBox2.Controls.Add(comboPrices);
            groupBox2.Controls.Add(comboScale);
            groupBox2.Controls.Add(txtIP);
            groupBox2.Location = new System.Drawing.Point(12, 12);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(552, 174);
            groupBox2.TabIndex = 37;
            groupBox2.TabStop = false;
            groupBox2.Text = "სასწორთან დაკავშირება";
            // 
            // btnConnectionTest
            // 
            btnConnectionTest.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            btnConnectionTest.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnConnectionTest.Location = new System.Drawing.Point(340, 123);
            btnConnectionTest.Name = "btnConnectionTest";
            btnConnectionTest.Size = new System.Drawing.Size(73, 28);
            btnConnectionTest.TabIndex = 33;
            btnConnectionTest.Text = "ტესტი";
            btnConnectionTest.UseVisualStyleBackColor = true;
            btnConnectionTest.Click += new System.EventHandler(btnConnectionTest_Click);
            // 
            // panel2 (price type)
            // 
            panel2.Controls.Add(label1);
            panel2.Location = new System.Drawing.Point(6, 27);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(195, 25);
            panel2.TabIndex = 34;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = System.Windows.Forms.DockStyle.Right;
            label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label1.Location = new System.Drawing.Point(98, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(97, 19);
            label1.TabIndex = 11;
            label1.Text = "ფასის ტიპი:";
            // 
            // panel74 (scale model)
            // 
            panel74.Controls.Add(label35);
            panel74.Location = new System.Drawing.Point(6, 58);
            panel74.Name = "panel74";
            panel74.Size = new System.Drawing.Size(195, 25);
            panel74.TabIndex = 34;
            // 
            // label35
            // 
            label35.AutoSize = true;
            label35.Dock = System.Windows.Forms.DockStyle.Right;
            label35.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label35.Location = new System.Drawing.Point(90, 0);
            label35.Name = "label35";
            label35.Size = new System.Drawing.Size(105, 19);
            label35.TabIndex = 11;
            label35.Text = "ელ. სასწორი:";
            // 
            // panel62 (IP address)
            // 
            panel62.Controls.Add(label30);
            panel62.Location = new System.Drawing.Point(6, 91);
            panel62.Name = "panel62";
            panel62.Size = new System.Drawing.Size(195, 25);
            panel62.TabIndex = 31;
            // 
            // label30
            // 
            label30.AutoSize = true;
            label30.Dock = System.Windows.Forms.DockStyle.Right;
            label30.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label30.Location = new System.Drawing.Point(13, 0);
            label30.Name = "label30";
            label30.Size = new System.Drawing.Size(182, 19);
            label30.TabIndex = 16;
            label30.Text = "სასწორის IP მისამართი:";
            // 
            // btnEthernetSync
            // 
            btnEthernetSync.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            btnEthernetSync.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnEthernetSync.Location = new System.Drawing.Point(417, 123);
            btnEthernetSync.Name = "btnEthernetSync";
            btnEthernetSync.Size = new System.Drawing.Size(128, 28);
            btnEthernetSync.TabIndex = 32;
            btnEthernetSync.Text = "PLU ატვირთვა";
            btnEthernetSync.UseVisualStyleBackColor = true;
            btnEthernetSync.Click += new System.EventHandler(btnEthernetSync_Click);
            // 
            // comboScale
            // 
            comboScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboScale.Font = new System.Drawing.Font("Segoe UI", 10F);
            comboScale.FormattingEnabled = true;
            comboScale.Items.AddRange(new object[] { "Штрих-М",
                                                     "CL5000J (ENG)",
                                                     "CL5000J (RUS)",
                                                     "CAS LP-1.5 (ENG)",
                                                     "CAS LP-1.5 (RUS)",
                                                     "CAS LP-1.6 (ENG)",
                                                     "CAS LP-1.6 (RUS)" });
            comboScale.Location = new System.Drawing.Point(207, 56);
            comboScale.Name = "comboScale";
            comboScale.Size = new System.Drawing.Size(337, 25);
            comboScale.TabIndex = 33;
            // 
            // txtIP
            // 
            txtIP.Location = new System.Drawing.Point(207, 90);
            txtIP.Name = "txtIP";
            txtIP.Size = new System.Drawing.Size(337, 25);
            txtIP.TabIndex = 17;
            txtIP.Text = "192.168.1.2";
            txtIP.MaxLength = 0;
            // 
            // comboPrices
            // 
            comboPrices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboPrices.Font = new System.Drawing.Font("Segoe UI", 10F);
            comboPrices.FormattingEnabled = true;
            comboPrices.Items.AddRange(new object[] {
                                                     "Штрих-М",
                                                     "CL5000J (ENG)",
                                                     "CL5000J (RUS)",
                                                     "CAS LP-1.5 (ENG)",
                                                     "CAS LP-1.5 (RUS)",
                                                     "CAS LP-1.6 (ENG)",
                                                     "CAS LP-1.6 (RUS)" });
            comboPrices.Location = new System.Drawing.Point(207, 25);
            comboPrices.Name = "comboPrices";
            comboPrices.Size = new System.Drawing.Size(337, 25);
            comboPrices.TabIndex = 33;
            // 
            // SyncForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(571, 190);
            Controls.Add(panel1);
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(587, 229);
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(587, 229);
            Name = "SyncForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "ელ. სასწორი";
            Load += new System.EventHandler(SyncForm_Load);
            panel1.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel74.ResumeLayout(false);
            panel74.PerformLayout();
            panel62.ResumeLayout(false);
            panel62.PerformLayout();
            ResumeLayout(false);
        }
    }
}
