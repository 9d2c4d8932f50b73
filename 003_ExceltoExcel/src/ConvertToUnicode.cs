using System;
using System.Windows.Forms;
using System.Collections;

namespace Excel_to_Excel
{
	/// <summary>
	/// ConvertToUnicode წარმოადგენს ჯენერიკ ფანჯარას, რომელშიც გამოყენებულია
	/// ორი WorkbookView კომპონენტი ერთმანეთთან ადვილი კონვერტაციისთვის
	/// </summary>
	public class ConvertToUnicode : Form
	{
		private System.ComponentModel.IContainer components;

		private SpreadsheetGear.Windows.Forms.WorkbookView workbookView1;
		private Panel panel1;
		private SpreadsheetGear.Windows.Forms.WorkbookView workbookView2;
		private ToolStrip toolStrip1;
		private ToolStripButton strButtonOpen;
		private ToolStripButton strButtonConvert;
		private ToolStripButton strButtonSave;
		private ToolStripComboBox toolComboFont;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripSeparator toolStripSeparator2;
		private SplitContainer splitContainer1;
		private ToolStripButton btnClear;

		//წყარო ფაილის მისამართი
		private string m_SourcePath;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed child components are released only on an explicit Dispose, not when the
			// finalizer runs.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertToUnicode));
			this.workbookView1 = new SpreadsheetGear.Windows.Forms.WorkbookView();
			this.panel1 = new System.Windows.Forms.Panel();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.strButtonOpen = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.strButtonSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolComboFont = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.strButtonConvert = new System.Windows.Forms.ToolStripButton();
			this.btnClear = new System.Windows.Forms.ToolStripButton();
			this.workbookView2 = new SpreadsheetGear.Windows.Forms.WorkbookView();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panel1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// workbookView1
			// 
			this.workbookView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.workbookView1.Location = new System.Drawing.Point(0, 0);
			this.workbookView1.Name = "workbookView1";
			this.workbookView1.Size = new System.Drawing.Size(1032, 333);
			this.workbookView1.TabIndex = 0;
			this.workbookView1.WorkbookSetState = resources.GetString("workbookView1.WorkbookSetState");
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.toolStrip1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(1036, 31);
			this.panel1.TabIndex = 2;
			// 
			// toolStrip1
			// 
			this.toolStrip1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.strButtonOpen,
            this.toolStripSeparator1,
            this.strButtonSave,
            this.toolStripSeparator3,
            this.toolComboFont,
            this.toolStripSeparator2,
            this.strButtonConvert,
            this.btnClear});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Padding = new System.Windows.Forms.Padding(0, 5, 1, 0);
			this.toolStrip1.Size = new System.Drawing.Size(1036, 30);
			this.toolStrip1.TabIndex = 21;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// strButtonOpen
			// 
			this.strButtonOpen.Image = global::Excel_to_Excel.Properties.Resources.folder;
			this.strButtonOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.strButtonOpen.Name = "strButtonOpen";
			this.strButtonOpen.Size = new System.Drawing.Size(122, 22);
			this.strButtonOpen.Text = "ფაილის არჩევა";
			this.strButtonOpen.Click += new System.EventHandler(this.strButtonOpen_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// strButtonSave
			// 
			this.strButtonSave.Image = global::Excel_to_Excel.Properties.Resources.save_16;
			this.strButtonSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.strButtonSave.Name = "strButtonSave";
			this.strButtonSave.Size = new System.Drawing.Size(75, 22);
			this.strButtonSave.Text = "შენახვა";
			this.strButtonSave.Click += new System.EventHandler(this.strButtonSave_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			// 
			// toolComboFont
			// 
			this.toolComboFont.AutoSize = false;
			this.toolComboFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.toolComboFont.Font = new System.Drawing.Font("Arial", 9.75F);
			this.toolComboFont.Items.AddRange(new object[] {
            "GeoMegaSoft Font",
            "Oris Font",
            "Sarishvili Font",
            "Oris Spliter",
            "Pontolac Font",
            "AcadNusx Font",
            "Grigolia Font",
            "SuperFin Font",
            "InfoBugalteria Font"});
			this.toolComboFont.Name = "toolComboFont";
			this.toolComboFont.Size = new System.Drawing.Size(150, 24);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// strButtonConvert
			// 
			this.strButtonConvert.Image = global::Excel_to_Excel.Properties.Resources.refresh_16;
			this.strButtonConvert.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.strButtonConvert.Name = "strButtonConvert";
			this.strButtonConvert.Size = new System.Drawing.Size(118, 22);
			this.strButtonConvert.Text = "კონვერტირება";
			this.strButtonConvert.Click += new System.EventHandler(this.strButtonConvert_Click);
			// 
			// btnClear
			// 
			this.btnClear.Image = global::Excel_to_Excel.Properties.Resources.brush4_16;
			this.btnClear.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(111, 22);
			this.btnClear.Text = "გასუფთავება";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// workbookView2
			// 
			this.workbookView2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.workbookView2.Location = new System.Drawing.Point(0, 0);
			this.workbookView2.Name = "workbookView2";
			this.workbookView2.Size = new System.Drawing.Size(1032, 257);
			this.workbookView2.TabIndex = 4;
			this.workbookView2.WorkbookSetState = resources.GetString("workbookView2.WorkbookSetState");
			// 
			// splitContainer1
			// 
			this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 31);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.workbookView1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.workbookView2);
			this.splitContainer1.Size = new System.Drawing.Size(1036, 602);
			this.splitContainer1.SplitterDistance = 337;
			this.splitContainer1.TabIndex = 6;
			// 
			// ConvertToUnicode
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1036, 633);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.panel1);
			this.Name = "ConvertToUnicode";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "NORVOTIA ფონტის კონვერტერი";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// კლასის ინიციალიზება
		/// </summary>
		public ConvertToUnicode()
		{
			//
			// ინსტალაციის InitializeComponent ნაწილის გამოძახება
			//
			InitializeComponent();

			// Index 0 selects the first font in the list, so OperationConvert always has a valid
			// SelectedIndex to switch on.
			toolComboFont.SelectedIndex = 0;
			// These stay disabled until strButtonOpen_Click loads a source workbook.
			strButtonSave.Enabled = false;
			strButtonConvert.Enabled = false;
			
		}

		/// <summary>
		/// GeomegasoftToUnicode წარმოადგენს ფუნქციას, რომელიც აკეთებს კონვერტაციას
		/// Geomegasoft-ის ფონტიდან უნიკოდ ფორმატზე
		/// </summary>
		/// <param name="source">წყაროს სტრინგი Geomegasoft ფონტით</param>
		/// <param name="row_index">სტრიქონების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <param name="column_index">სვეტების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <returns>string-ის სახით წარმოადგენს უნიკოდ ფონტზე გადაყვანილ შედეგს ქართულად</returns>
		private string GeomegasoftToUnicode(string source, int row_index, int column_index)
		{
			// კონვერტირებული წყარო ძირითადი მნიშვნელობის ცვლადის ინიციალიზაცია, რომელშიც ჩაიწერება შემდეგ შედეგი
			string result = string.Empty;
			for(int i=0; i < source.Length; i++)
			{
				// In this table, "continue" skips the append at the bottom of the loop, so a
				// mapped character is replaced by its Georgian letter. Every case that uses
				// "break", including default, falls through to the append and keeps the source
				// character unchanged.
				switch (source[i])
				{
					// Geomegasoft ფონტისთვის
					case 'ф': 
						result += "ა";
						continue;
					case 'и': 
						result += "ბ";
						continue;
					case 'п': 
						result += "გ";
						continue;
					case 'в': 
						result += "დ";
						continue;
					case 'у': 
						result += "ე";
						continue;
					case 'м': 
						result += "ვ";
						continue;
					case 'я': 
						result += "ზ";
						continue;
					case 'Е': 
						result += "თ";
						continue;
					case 'ш': 
						result += "ი";
						continue;
					case 'л': 
						result += "კ";
						continue;
					case 'д': 
						result += "ლ";
						continue;
					case 'ь': 
						result += "მ";
						continue;
					case 'т': 
						result += "ნ";
						continue;
					case 'щ': 
						result += "ო";
						continue;
					case 'з': 
						result += "პ";
						continue;
					case 'О': 
						result += "ჟ";
						continue;
					case 'к': 
						result += "რ";
						continue;
					case 'ы': 
						result += "ს";
						continue;
					case 'е': 
						result += "ტ";
						continue;
					case 'г': 
						result += "უ";
						continue;
					case 'а': 
						result += "ფ";
						continue;
					case 'й': 
						result += "ქ";
						continue;
					case 'К': 
						result += "ღ";
						continue;
					case 'н': 
						result += "ყ";
						continue;
					case 'Ы': 
						result += "შ";
						continue;
					case 'С': 
						result += "ჩ";
						continue;
					case 'с': 
						result += "ც";
						continue;
					case 'Я': 
						result += "ძ";
						continue;
					case 'ц': 
						result += "წ";
						continue;
					case 'Ц': 
						result += "ჭ";
						continue;
					case 'ъ': 
						result += "ხ";
						continue;
					case 'о': 
						result += "ჯ";
						continue;
					case 'р': 
						result += "ჰ";
						continue;
					
					// სიმბოლოები, რომლებიც უცვლელად რჩება
					case 'Ж':
						// This case and those after it behave the same as default: they keep the
						// character. They only list characters that are left unchanged on purpose.
						break;
					case 'З':
						break;
					case 'И':
						break;
					case 'Й':
						break;
					case 'Л':
						break;
					case 'М':
						break;
					case 'Н':
						break;
					case 'П':
						break;
					case 'Р':
						break;
					case 'Т':
						break;
					case 'У':
						break;
					case 'Ф':
						break;
					case 'Х':
						break;
					case 'Ч':
						break;
					case 'Ш':
						break;
					case 'Щ':
						break;
					case 'Ъ':
						break;
					case 'Ь':
						break;
					case 'Э':
						break;
					case 'Ю':
						break;
					case 'б':
						break;
					case 'ж':
						break;
					case 'х':
						break;
					case 'ч':
						break;
					case 'э':
						break;
					case 'ю':
						break;
					case '!':
						break;
					case '"':
						break;
					case '#':
						break;
					case '$':
						break;
					case'%':
						break;
					case'&':
						break;
					case '\'':
						break;
					case'(':
						break;
					case ')':
						break;
					case'*':
						break;
					case '+':
						break;
					case ',':
						break;
					case '/':
						break;
					default:
						break;
				
				}
				
				// This is reached only by cases that end with "break". Mapped letters have already
				// been appended and have left the iteration with "continue".
				result += source[i]; 

			}
			return result;
		}//GeomegasoftToUnicode

		/// <summary>
		/// SarishviliToUnicode წარმოადგენს ფუნქციას, რომელიც აკეთებს კონვერტაციას
		/// Sarishvili-ს ფონტიდან უნიკოდ ფორმატზე
		/// </summary>
		/// <param name="source">წყაროს სტრინგი Sarishvili ფონტით</param>
		/// <param name="row_index">სტრიქონების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <param name="column_index">სვეტების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <returns>string-ის სახით წარმოადგენს უნიკოდ ფონტზე გადაყვანილ შედეგს ქართულად</returns>
		private string SarishviliToUnicode(string source, int row_index, int column_index)
		{
			// კონვერტირებული წყარო ძირითადი მნიშვნელობის ცვლადის ინიციალიზაცია, რომელშიც ჩაიწერება შემდეგ შედეგი
			string result = string.Empty;
			for(int i=0; i < source.Length; i++)
			{
				// The same continue/break scheme applies here. Characters that match no case also
				// drop through to the append, so unknown characters pass through unchanged.
				switch (source[i])
				{
					// Sarishvili ფონტისთვის
					case 'À': 
						result += "ა";
						continue;
					case 'Á': 
						result += "ბ";
						continue;
					case 'Â': 
						result += "გ";
						continue;
					case 'Ã': 
						result += "დ";
						continue;
					case 'Ä': 
						result += "ე";
						continue;
					case 'Å': 
						result += "ვ";
						continue;
					case 'Æ': 
						result += "ზ";
						continue;
					case 'Ç': 
						result += "თ";
						continue;
					case 'È': 
						result += "ი";
						continue;
					case 'É': 
						result += "კ";
						continue;
					case 'Ê': 
						result += "ლ";
						continue;
					case 'Ë': 
						result += "მ";
						continue;
					case 'Ì': 
						result += "ნ";
						continue;
					case 'Í': 
						result += "ო";
						continue;
					case 'Î': 
						result += "პ";
						continue;
					case 'Ï': 
						result += "ჟ";
						continue;
					case 'Ð': 
						result += "რ";
						continue;
					case 'Ñ': 
						result += "ს";
						continue;
					case 'Ò': 
						result += "ტ";
						continue;
					case 'Ó': 
						result += "უ";
						continue;
					case 'Ô': 
						result += "ფ";
						continue;
					case 'Õ': 
						result += "ქ";
						continue;
					case 'Ö': 
						result += "ღ";
						continue;
					case '×': 
						result += "ყ";
						continue;
					case 'Ø': 
						result += "შ";
						continue;
					case 'Ù': 
						result += "ჩ";
						continue;
					case 'Ú': 
						result += "ც";
						continue;
					case 'Û': 
						result += "ძ";
						continue;
					case 'Ü': 
						result += "წ";
						continue;
					case 'Ý': 
						result += "ჭ";
						continue;
					case 'Þ': 
						result += "ხ";
						continue;
					case 'ß': 
						result += "ჯ";
						continue;
					case '¼': 
						result += "ჰ";
						continue;

					// სიმბოლოები, რომლებიც უცვლელად რჩება
					case '½':
						break;
					case '¾':
						break;
					case '¿':
						break;
						
				}

				result += source[i]; 

			}
			return result;
		}//SarishviliToUnicode
		
		/// <summary>
		/// PontolacToUnicode წარმოადგენს ფუნქციას, რომელიც აკეთებს კონვერტაციას
		/// Pontolac-ის ფონტიდან უნიკოდ ფორმატზე
		/// </summary>
		/// <param name="source">წყაროს სტრინგი Pontolac ფონტით</param>
		/// <param name="row_index">სტრიქონების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <param name="column_index">სვეტების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <returns>string-ის სახით წარმოადგენს უნიკოდ ფონტზე გადაყვანილ შედეგს ქართულად</returns>
		private string PontolacToUnicode(String source, int row_index, int column_index)
		{
			// კონვერტირებული წყარო ძირითადი მნიშვნელობის ცვლადის ინიციალიზაცია, რომელშიც ჩაიწერება შემდეგ შედეგი
			string result = string.Empty;
			for(int i=0; i < source.Length; i++)
			{
				// The same continue/break scheme applies as in SarishviliToUnicode. Characters
				// such as 'Ç' or 'Î' are kept, because the Georgian letters in this table come
				// from other code points.
				switch (source[i])
				{
					// Pontolac ფონტისთვის
					case 'À': 
						result += "ა"; 
						continue;
					case 'Á': 
						result += "ბ"; 
						continue;
					case 'Â': 
						result += "გ"; 
						continue;
					case 'Ã': 
						result += "დ"; 
						continue;
					case 'Ä': 
						result += "ე"; 
						continue;
					case 'Å': 
						result += "ვ"; 
						continue;
					case 'Æ': 
						result += "ზ";
						continue;
					case 'È': 
						result += "თ";
						continue;
					case 'É': 
						result += "ი";
						continue;
					case 'Ê': 
						result += "კ";
						continue;
					case 'Ë': 
						result += "ლ";
						continue;
					case 'Ì': 
						result += "მ";
						continue;
					case 'Í': 
						result += "ნ";
						continue;
					case 'Ï': 
						result += "ო";
						continue;
					case 'Ð': 
						result += "პ";
						continue;
					case 'Ò': 
						result += "რ";
						continue;
					case 'Ó': 
						result += "ს";
						continue;
					case 'Ô': 
						result += "ტ";
						continue;
					case 'Ö': 
						result += "უ";
						continue;
					case '×': 
						result += "ფ";
						continue;
					case 'Ø': 
						result += "ქ";
						continue;
					case 'Ù': 
						result += "ღ";
						continue;
					case 'Ú': 
						result += "ყ";
						continue;
					case 'Û': 
						result += "შ";
						continue;
					case 'Ü': 
						result += "ჩ";
						continue;
					case 'Ý': 
						result += "ც";
						continue;
					case 'ß': 
						result += "წ";
						continue;
					case 'à': 
						result += "ჭ";
						continue;
					case 'á': 
						result += "ხ";
						continue;
					case 'ã': 
						result += "ჯ";
						continue;

					// სიმბოლოები, რომლებიც უცვლელად რჩება
					case 'Ç':
						break;
					case 'Î':
						break;
					case 'Ñ':
						break;
					case 'Õ':
						break;
					case 'Þ':
						break;
					case 'â':
						break;
						
				}

				result += source[i]; 

			}
			return result;
		}//PontolacToUnicode

		/// <summary>
		/// OrisToUnicode წარმოადგენს ფუნქციას, რომელიც აკეთებს კონვერტაციას
		/// Oris-ის ფონტიდან უნიკოდ ფორმატზე
		/// </summary>
		/// <param name="source">წყაროს სტრინგი Oris ფონტით</param>
		/// <param name="row_index">სტრიქონების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <param name="column_index">სვეტების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <returns>string-ის სახით წარმოადგენს უნიკოდ ფონტზე გადაყვანილ შედეგს ქართულად</returns>
		private string OrisToUnicode(string source, int row_index, int column_index)
		{
			// კონვერტირებული წყარო ძირითადი მნიშვნელობის ცვლადის ინიციალიზაცია, რომელშიც ჩაიწერება შემდეგ შედეგი
			string result = string.Empty;
			for(int i=0; i < source.Length; i++)
			{
				// From here on, each table appends in every case and ends with "break". The
				// default branch keeps any unmapped character as it is, so digits, spaces and
				// punctuation survive.
				switch (source[i])
				{
					// Oris ფონტისთვის
					case 'À': 
						result += "ა";
						break;
					case 'Á': 
						result += "ბ";
						break;
					case 'Â': 
						result += "გ";
						break;
					case 'Ã': 
						result += "დ";
						break;
					case 'Ä': 
						result += "ე";
						break;
					case 'Å': 
						result += "ვ";
						break;
					case 'Æ': 
						result += "ზ";
						break;
					case 'È': 
						result += "თ";
						break;
					case 'É': 
						result += "ი";
						break;
					case 'Ê': 
						result += "კ";
						break;
					case 'Ë': 
						result += "ლ";
						break;
					case 'Ì': 
						result += "მ";
						break;
					case 'Í': 
						result += "ნ";
						break;
					case 'Ï': 
						result += "ო";
						break;
					case 'Ð': 
						result += "პ";
						break;
					case 'Ñ': 
						result += "ჟ";
						break;
					case 'Ò': 
						result += "რ";
						break;
					case 'Ó': 
						result += "ს";
						break;
					case 'Ô': 
						result += "ტ";
						break;
					case 'Ö': 
						result += "უ";
						break;
					case '×': 
						result += "ფ";
						break;
					case 'Ø': 
						result += "ქ";
						break;
					case 'Ù': 
						result += "ღ";
						break;
					case 'Ú': 
						result += "ყ";
						break;
					case 'Û': 
						result += "შ";
						break;
					case 'Ü': 
						result += "ჩ";
						break;
					case 'Ý': 
						result += "ც";
						break;
					case 'Þ': 
						result += "ძ";
						break;
					case 'ß': 
						result += "წ";
						break;
					case 'à': 
						result += "ჭ";
						break;
					case 'á': 
						result += "ხ";
						break;
					case 'ã': 
						result += "ჯ";
						break;
					case 'ä': 
						result += "ჰ";
						break;
					default:
						result += source[i];
						break;
				
				}//switch
			}//for
			
			return result;
		}//OrisToUnicode

		/// <summary>
		/// AcadnusxToUnicode წარმოადგენს ფუნქციას, რომელიც აკეთებს კონვერტაციას
		/// Acadnusx-ის ფონტიდან უნიკოდ ფორმატზე
		/// </summary>
		/// <param name="source">წყაროს სტრინგი Acadnusx ფონტით</param>
		/// <param name="row_index">სტრიქონების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <param name="column_index">სვეტების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <returns>string-ის სახით წარმოადგენს უნიკოდ ფონტზე გადაყვანილ შედეგს ქართულად</returns>
		private string AcadnusxToUnicode(string source, int row_index, int column_index)
		{
			// კონვერტირებული წყარო ძირითადი მნიშვნელობის ცვლადის ინიციალიზაცია, რომელშიც ჩაიწერება შემდეგ შედეგი
			string result = string.Empty;
			for(int i=0; i < source.Length; i++)
			{
				// Lowercase Latin letters map phonetically, and a few capitals stand for the extra
				// letters. Capitals not listed here, and digits, are copied unchanged.
				switch (source[i])
				{
					// Acadnusx ფონტისთვის
					case 'a': 
						result += "ა";
						break;
					case 'b': 
						result += "ბ";
						break;
					case 'c': 
						result += "ც";
						break;
					case 'd': 
						result += "დ";
						break;
					case 'e': 
						result += "ე";
						break;
					case 'f': 
						result += "ფ";
						break;
					case 'g': 
						result += "გ";
						break;
					case 'h': 
						result += "ჰ";
						break;
					case 'i': 
						result += "ი";
						break;
					case 'j': 
						result += "ჯ";
						break;
					case 'k': 
						result += "კ";
						break;
					case 'l': 
						result += "ლ";
						break;
					case 'm': 
						result += "მ";
						break;
					case 'n': 
						result += "ნ";
						break;
					case 'o': 
						result += "ო";
						break;
					case 'p': 
						result += "პ";
						break;
					case 'q': 
						result += "ქ";
						break;
					case 'r': 
						result += "რ";
						break;
					case 's': 
						result += "ს";
						break;
					case 't': 
						result += "ტ";
						break;
					case 'u': 
						result += "უ";
						break;
					case 'v': 
						result += "ვ";
						break;
					case 'w': 
						result += "წ";
						break;
					case 'x': 
						result += "ხ";
						break;
					case 'y': 
						result += "ყ";
						break;
					case 'z': 
						result += "ზ";
						break;
					case 'C': 
						result += "ჩ";
						break;
					case 'J': 
						result += "ჟ";
						break;
					case 'R': 
						result += "ღ";
						break;
					case 'S': 
						result += "შ";
						break;
					case 'T': 
						result += "თ";
						break;
					case 'W': 
						result += "ჭ";
						break;
					case 'Z': 
						result += "ძ";
						break;
					default:
						result += source[i];
						break;
				
				}//switch
			}//for
			
			return result;
		}//AcadnusxToUnicode
		
		/// <summary>
		/// GrigoliaToUnicode წარმოადგენს ფუნქციას, რომელიც აკეთებს კონვერტაციას
		/// Grigolia-ის ფონტიდან უნიკოდ ფორმატზე
		/// </summary>
		/// <param name="source">წყაროს სტრინგი Grigolia ფონტით</param>
		/// <param name="row_index">სტრიქონების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <param name="column_index">სვეტების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <returns>string-ის სახით წარმოადგენს უნიკოდ ფონტზე გადაყვანილ შედეგს ქართულად</returns>
		private string GrigoliaToUnicode(string source, int row_index, int column_index)
		{
			// კონვერტირებული წყარო ძირითადი მნიშვნელობის ცვლადის ინიციალიზაცია, რომელშიც ჩაიწერება შემდეგ შედეგი
			string result = string.Empty;
			for(int i=0; i < source.Length; i++)
			{
				switch (source[i])
				{
					// Grigolia ფონტისთვის
					case 'А': 
						result += "ა";
						break;
					case 'Б': 
						result += "ბ";
						break;
					case 'В': 
						result += "გ";
						break;
					case 'Г': 
						result += "დ";
						break;
					case 'Д': 
						result += "ე";
						break;
					// 'Е' maps to a different letter here than it does in GeomegasoftToUnicode.
					// Each table stands on its own, so a character's meaning depends on the font
					// chosen in the combo.
					case 'Е': 
						result += "ვ";
						break;
					case 'Ж': 
						result += "ზ";
						break;
					case 'И': 
						result += "თ";
						break;
					case 'Й': 
						result += "ი";
						break;
					case 'К': 
						result += "კ";
						break;
					case 'Л': 
						result += "ლ";
						break;
					case 'М': 
						result += "მ";
						break;
					case 'Н': 
						result += "ნ";
						break;
					case 'П': 
						result += "ო";
						break;
					case 'Р': 
						result += "პ";
						break;
					case 'С': 
						result += "ჟ";
						break;
					case 'Т': 
						result += "რ";
						break;
					case 'У': 
						result += "ს";
						break;
					case 'Ф': 
						result += "ტ";
						break;
					case 'Ц': 
						result += "უ";
						break;
					case 'Ч': 
						result += "ფ";
						break;
					case 'Ш': 
						result += "ქ";
						break;
					case 'Щ': 
						result += "ღ";
						break;
					case 'Ъ': 
						result += "ყ";
						break;
					case 'Ы': 
						result += "შ";
						break;
					case 'Ь': 
						result += "ჩ";
						break;
					case 'Э': 
						result += "ც";
						break;
					case 'Ю': 
						result += "ძ";
						break;
					case 'Я': 
						result += "წ";
						break;
					case 'а': 
						result += "ჭ";
						break;
					case 'б': 
						result += "ხ";
						break;
					case 'г': 
						result += "ჯ";
						break;
					default:
						result += source[i];
						break;
				
				}//switch
			}//for
			
			return result;
		}//GrigoliaToUnicode
		
		/// <summary>
		/// SuperFinToUnicode წარმოადგენს ფუნქციას, რომელიც აკეთებს კონვერტაციას
		/// SuperFin-ის ფონტიდან უნიკოდ ფორმატზე
		/// </summary>
		/// <param name="source">წყაროს სტრინგი SuperFin ფონტით</param>
		/// <param name="row_index">სტრიქონების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <param name="column_index">სვეტების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <returns>string-ის სახით წარმოადგენს უნიკოდ ფონტზე გადაყვანილ შედეგს ქართულად</returns>
		private string SuperFinToUnicode(string source, int row_index, int column_index)
		{
			// კონვერტირებული წყარო ძირითადი მნიშვნელობის ცვლადის ინიციალიზაცია, რომელშიც ჩაიწერება შემდეგ შედეგი
			string result = string.Empty;
			for(int i=0; i < source.Length; i++)
			{
				switch (source[i])
				{
					// SuperFin ფონტისთვის
					case 'À': 
						result += "ა";
						break;
					case 'Á': 
						result += "ბ";
						break;
					case 'Â': 
						result += "გ";
						break;
					case 'Ã': 
						result += "დ";
						break;
					case 'Ä': 
						result += "ე";
						break;
					case 'Å': 
						result += "ვ";
						break;
					case 'Æ': 
						result += "ზ";
						break;
					case 'È': 
						result += "თ";
						break;
					case 'É': 
						result += "ი";
						break;
					case 'Ê': 
						result += "კ";
						break;
					case 'Ë': 
						result += "ლ";
						break;
					case 'Ì': 
						result += "მ";
						break;
					case 'Í': 
						result += "ნ";
						break;
					case 'Ï': 
						result += "ო";
						break;
					case 'Ð': 
						result += "პ";
						break;
					case 'Ñ': 
						result += "ჟ";
						break;
					case 'Ò': 
						result += "რ";
						break;
					case 'Ó': 
						result += "ს";
						break;
					case 'Ô': 
						result += "ტ";
						break;
					case 'Ö': 
						result += "უ";
						break;
					case '×': 
						result += "ფ";
						break;
					case 'Ø': 
						result += "ქ";
						break;
					case 'Ù': 
						result += "ღ";
						break;
					case 'Ú': 
						result += "ყ";
						break;
					case 'Û': 
						result += "შ";
						break;
					case 'Ü': 
						result += "ჩ";
						break;
					case 'Ý': 
						result += "ც";
						break;
					case 'Þ': 
						result += "ძ";
						break;
					case 'ß': 
						result += "წ";
						break;
					case 'à': 
						result += "ჭ";
						break;
					case 'á': 
						result += "ხ";
						break;
					case 'ã': 
						result += "ჯ";
						break;
					case 'ä': 
						result += "ჰ";
						break;
					default:
						result += source[i];
						break;
				
				}//switch
			}//for
			
			return result;
		}//SuperFinToUnicode
		
		/// <summary>
		/// InfoBugalteriaToUnicode წარმოადგენს ფუნქციას, რომელიც აკეთებს კონვერტაციას
		/// InfoBugalteria-ის ფონტიდან უნიკოდ ფორმატზე
		/// </summary>
		/// <param name="source">წყაროს სტრინგი InfoBugalteria ფონტით</param>
		/// <param name="row_index">სტრიქონების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <param name="column_index">სვეტების ცვლადი კონვერტაციის პროცესისთვის</param>
		/// <returns>string-ის სახით წარმოადგენს უნიკოდ ფონტზე გადაყვანილ შედეგს ქართულად</returns>
		private string InfoBugalteriaToUnicode(string source, int row_index, int column_index)
		{
			// კონვერტირებული წყარო ძირითადი მნიშვნელობის ცვლადის ინიციალიზაცია, რომელშიც ჩაიწერება შემდეგ შედეგი
			string result = string.Empty;
			for(int i=0; i < source.Length; i++)
			{
				switch (source[i])
				{
					// InfoBugalteria ფონტისთვის
					case '‹': 
						result += "ა";
						break;
					case 'Œ': 
						result += "ბ";
						break;
					case '•': 
						result += "გ";
						break;
					case '–': 
						result += "დ";
						break;
					case '—': 
						result += "ე";
						break;
					case '˜': 
						result += "ვ";
						break;
					case 'š': 
						result += "ზ";
						break;
					case '›': 
						result += "თ";
						break;
					case 'œ': 
						result += "ი";
						break;
					case 'Ÿ': 
						result += "კ";
						break;
					case '¡': 
						result += "ლ";
						break;
					case '¢': 
						result += "მ";
						break;
					case '£': 
						result += "ნ";
						break;
					case '¤': 
						result += "ო";
						break;
					case '¥': 
						result += "პ";
						break;
					case '¦': 
						result += "ჟ";
						break;
					case 'ª': 
						result += "რ";
						break;
					case '«': 
						result += "ს";
						break;
					case '¬': 
						result += "ტ";
						break;
					// Soft hyphen, U+00AD, is written as an escape because it is invisible in
					// source. It maps to a letter in this table.
					case '\xAD': 
						result += "უ";
						break;
					case '¯': 
						result += "ფ";
						break;
					case '°': 
						result += "ქ";
						break;
					case '±': 
						result += "ღ";
						break;
					case '²': 
						result += "ყ";
						break;
					case '³': 
						result += "შ";
						break;
					case '´': 
						result += "ჩ";
						break;
					case 'µ': 
						result += "ც";
						break;
					case 'º': 
						result += "ძ";
						break;
					case '»': 
						result += "წ";
						break;
					case '¼': 
						result += "ჭ";
						break;
					case '½': 
						result += "ხ";
						break;
					case '¾': 
						result += "ჯ";
						break;
					case '¿': 
						result += "ჰ";
						break;
					default:
						result += source[i];
						break;
				
				}//switch
			}//for
			
			return result;
		}//InfoBugalteriaToUnicode

		/// <summary>
		/// Split წარმოადგენს ფუნქციას, რომელიც ყოფს სტრინგს
		/// ინტერვალებში რიცხვების ამოსაღებად.
		/// პირველი ნაწილი 8 ან მეტი რიცხვს შეიცავს, ხოლო მეორე ნაწილი კი 5-7 რიცხვს შეიცავს შორის
		/// </summary>
		/// <param name="ar">შედეგის სია, რომელშიც ჩაიწერება ორი ნაწილი</param>
		/// <param name="str">ორიგინალი სტრინგი წარმოადგენს წყაროს, რომელსაც ვყოფთ ინტერვალებში შიდა არსებული რიცხვები ამოსაღებად</param>
		private void Split(ArrayList ar, string str)
		{
			// ar is reused across rows by the caller, so it is emptied first. Otherwise the values
			// from the previous row would shift the indexes.
			ar.Clear();
			// Splitting on single spaces only, so two spaces in a row give empty elements. Those
			// elements fail the regex and are ignored.
			string[] elements = str.Split(' ');
			ArrayList arr = new ArrayList();
			foreach(string el in elements)
			{
				arr.Add(el);
			}
			string num = string.Empty;
			string num1 = string.Empty;

			// Each token is tested against a whole-string number pattern with an optional decimal
			// part. A later match overwrites an earlier one, so the last qualifying token of each
			// size wins.
			for(int i=0; i<=arr.Count-1; i++)
			{
				// The length includes the dot of a decimal. For "Bank 12345678 54321", num becomes
				// "12345678" and num1 becomes "54321".
				if (System.Text.RegularExpressions.Regex.IsMatch(arr[i].ToString(), @"^\d+(\.\d+)?$") && arr[i].ToString().Length >= 8)
				{
					num = arr[i].ToString();
				}
				else if (System.Text.RegularExpressions.Regex.IsMatch(arr[i].ToString(), @"^\d+(\.\d+)?$") && arr[i].ToString().Length < 8 && arr[i].ToString().Length > 4)
				{
					// Tokens of 5 to 7 characters go here. Numbers of 4 characters or fewer are
					// not extracted at all.
					num1 = arr[i].ToString();
				}
			}
			// ar always ends up with exactly two entries, index 0 for the long number and index 1
			// for the medium one. Either entry is an empty string when nothing matched, so callers
			// can index ar[0] and ar[1] safely.
			ar.Add(num);
			ar.Add(num1);
		}
		
		/// <summary>
		/// OperationSplitAndConvert წარმოადგენს კონვერტაცია-დაყოფის ფუნქციებს ერთ მეთოდში,
		/// რომელიც მომხმარებელს საშუალებას აძლევს გადაიყვანოს და დაერიოს ნომრებად წყარო ფაილი
		/// </summary>
		private void OperationSplitAndConvert()
		{
			// One list is shared by all rows. Split clears it on every call, so ar[0] and ar[1]
			// always belong to the current row.
			ArrayList ar = new ArrayList();
			//ვორკბუქების დაბლოკვა ოპერაციის დროს
			workbookView1.GetLock();	
			workbookView2.GetLock();

			//წყაროს ვორკბუქის ვორკშიფები
			SpreadsheetGear.IWorksheets worksheets = workbookView1.ActiveWorkbook.Worksheets;

			//შედეგის ვორკბუქის ვორკშიფები
			SpreadsheetGear.IWorksheets myworksheets = workbookView2.ActiveWorkbook.Worksheets;

			//შედეგის ვორკბუქის დიაპაზონის ცვლადი
			SpreadsheetGear.IRange myrange;

			//წყაროს ვორკბუქის დიაპაზონის ცვლადი და დაყოფის შედეგის დიაპაზონები
			SpreadsheetGear.IRange range;
			SpreadsheetGear.IRange range1;
			SpreadsheetGear.IRange range2;

			// სვეტების ცვლადი
			int column_index=0;

			// სვეტების მსვლელობა, სანამ ცარიელ უჯრას არ შეხვდება
			for(;;)
			{	
				// The end of the columns is detected on row 0, as in OperationConvert. A column whose
				// first row is empty stops the whole scan, even if later columns hold data.
				range = worksheets[0].Range[0,column_index];
				if (range.Cells.Value==null)
				{
					// The locks taken at the start are released here, on the only path that leaves
					// the loop.
					workbookView1.ReleaseLock(); // ოპერაციების წარბლოკვა პროგრამის შემდეგი გაშვებისთვის
					workbookView2.ReleaseLock();
					return;
				}
				
				//სტრიქონების მსვლელობა
				int row_index = 0;
				for(;;)
				{	
					// Rows are read from 0 downward until the first empty cell. Anything below a
					// gap in a column is not converted.
					range = worksheets[0].Range[row_index, column_index];

					// თუ უჯრის მნიშვნელობა ნულოვანი ხდება, მაშინ გამოდის შიდა ლუპიდან ახალ სვეტზე გადასასვლელად
					if (range.Cells.Value==null)
					{
						break;
					}
					
					// Converted text is written two columns to the right of its source column.
					// This keeps output columns 0 and 1 free for the numbers split out of source
					// column 0.
					myrange = myworksheets[0].Range[row_index, column_index+2];
					
					// The format is copied before the value is set. A "General" cell becomes text
					// ("@") first, so the converted string is stored as typed and not parsed as a
					// number.
					CorrectFormat(range,ref myrange);
					// This path always uses the Oris table, whatever font is selected. It is
					// reached only for the "Oris Spliter" entry.
					myrange.Cells.Value = OrisToUnicode(range.Cells.Value.ToString(), row_index, column_index);
					
					// Only the first source column is split into numbers. The split reads the
					// already converted text, and digits pass through the Oris table unchanged.
					if(column_index==0)
					{
						range2 = myworksheets[0].Range[row_index,column_index];
						range1 = myworksheets[0].Range[row_index,column_index+1];

						// For "Bank 12345678 54321", column 0 gets "12345678" and column 1 gets
						// "54321". Missing numbers are written as empty strings.
						Split(ar,myrange.Cells.Value.ToString());
						range2.Cells.Value = ar[0].ToString();
						range1.Cells.Value = ar[1].ToString();
						
					}
					row_index++;
				}
				column_index++;
			}			

		}//OperationSplitAndConvert

		/// <summary>
		/// CorrectFormat წარმოადგენს გაფორმების შემსწავლელ ფუნქციას, რომ სწორად შეასწოროს ფორმატი
		/// მისაღები ფაილისთვის საბოლოო ეტაპზე წერისას
		/// </summary>
		/// <param name="fromRange">წყაროს დიაპაზონი - resource, source range</param>
		/// <param name="toRange">საბოლოოი დიაპაზონი - destination, final range</param>
		private void CorrectFormat(SpreadsheetGear.IRange fromRange, ref SpreadsheetGear.IRange toRange)
		{
			// A "General" source cell is turned into text format "@" in the result. Otherwise the
			// converted string could be re-read as a number or date, and a value such as "00123"
			// would lose its leading zeros. Any other format is copied as it is.
			toRange.NumberFormat = fromRange.NumberFormat;
			if(fromRange.NumberFormat=="General")
				toRange.NumberFormat = "@";
		}//CorrectFormat

		/// <summary>
		/// OperationConvert წარმოადგენს კონვერტაცია ფუნქციას, რომელშიც
		/// სტრიქონები გადადის მისაღებ ფორმატზე, კონვერტდება.
		/// </summary>
		private void OperationConvert()
		{
			//ვორკბუქების დაბლოკვა ოპერაციის დროს
			workbookView1.GetLock();	
			workbookView2.GetLock();

			SpreadsheetGear.IWorksheets worksheets  = workbookView1.ActiveWorkbook.Worksheets;
			SpreadsheetGear.IWorksheets myworksheets = workbookView2.ActiveWorkbook.Worksheets;
			SpreadsheetGear.IRange range;
			SpreadsheetGear.IRange myrange;

			//переменные для количества строк и индекса текущей строки
			int row_array_number = 0;
			int row_index = 0;

			// The row count comes from column 0 only, up to its first empty cell. Rows below that
			// are never visited in any column, even if other columns go further down.
			for(;;)
			{
				range = worksheets[0].Range[row_index,0];
				
				if(range.Cells.Value==null)
				{
					break;
				}
				row_array_number++;
				row_index++;
				
			}
			
			int column_index=0;

			for(;;)
			{	
				// Columns are processed left to right until row 0 is empty, so the first row works
				// as a header that marks which columns exist.
				range = worksheets[0].Range[0,column_index];
				if (range.Cells.Value==null) 
				{
					//раблокировка книжек в случае выхода из процесса - выхода из цикла
					workbookView1.ReleaseLock(); 
					// The locks are released only once the empty header cell ends the scan.
					workbookView2.ReleaseLock();
					return;
				}
				
				for(int i=0; i<row_array_number ; i++)
				{
					range = worksheets[0].Range[i,column_index];
					// Empty cells inside the counted rows are skipped, so gaps in columns other
					// than 0 do not stop the column.
					if(range.Cells.Value!=null)
					{
						// The result is written to the same row and column as the source cell,
						// unlike the split path, which shifts by two.
						myrange = myworksheets[0].Range[i,column_index];
						// Each case number must match the order of the items added to
						// toolComboFont in InitializeComponent. Index 3 ("Oris Spliter") has no
						// case here, because strButtonConvert_Click sends it to
						// OperationSplitAndConvert instead.
						switch (toolComboFont.SelectedIndex)
						{
							case 0: // geomegasoft
								CorrectFormat(range,ref myrange);
								myrange.Cells.Value = GeomegasoftToUnicode(range.Cells.Value.ToString(), i, column_index);
								break;
							case 1: // oris
								CorrectFormat(range,ref myrange);
								myrange.Cells.Value = OrisToUnicode(range.Cells.Value.ToString(),i, column_index);
								break;
							case 2: // sarishvili
								CorrectFormat(range,ref myrange);
								myrange.Cells.Value = SarishviliToUnicode(range.Cells.Value.ToString(), i, column_index);
								break;
							case 4: // pontolac
								CorrectFormat(range, ref myrange);
								myrange.Cells.Value = PontolacToUnicode(range.Cells.Value.ToString(), i, column_index);
								break;
							case 5: // acadnusx
								CorrectFormat(range,ref myrange);
								myrange.Cells.Value = AcadnusxToUnicode(range.Cells.Value.ToString(), i, column_index);
								break;
							case 6: // grigolia
								CorrectFormat(range,ref myrange);
								myrange.Cells.Value = GrigoliaToUnicode(range.Cells.Value.ToString(), i, column_index);
								break;
							case 7: // superfin
								CorrectFormat(range,ref myrange);
								myrange.Cells.Value = SuperFinToUnicode(range.Cells.Value.ToString(), i, column_index);
								break;
							case 8: // info_bugalteria
								CorrectFormat(range,ref myrange);
								myrange.Cells.Value = InfoBugalteriaToUnicode(range.Cells.Value.ToString(), i, column_index);
								break;
							default:
								// This fallback copies the text without converting it and without
								// copying the number format.
								myrange.Cells.Value = range.Cells.Value.ToString();
								break;
								
						}
					}//if (range.Cells.Value != null)
					
				}//for
				//full read one column, go to next one
				column_index++;
			}

		}//OperationConvert()

		/// <summary>
		/// OnSave წარმოადგენს შესანახი ფუნქციის ფანჯრის გამოძახება ფუნქცია,
		/// რომელიც მომხმარებელს აძლევს უფლებას შეინახოთ კონვერტაციის შედეგი საჭირო ადგილას
		/// </summary>
		private void OnSave()
		{
			SaveFileDialog sfd_ = new SaveFileDialog();
			sfd_.Title = "Save File As...";
			// The only save format is the binary .xls format, matching FileFormat.Excel8 below,
			// even when the source was opened as .xlsx.
			sfd_.Filter = "Excel 2003 Files|*.xls";

			if (DialogResult.OK == sfd_.ShowDialog()) //если файл выбран то
			{
				// The workbook is locked while it is written, as in the convert operations. A failed
				// write is shown to the user, and the lock is released either way.
				workbookView2.GetLock();
				try
				{
					workbookView2.ActiveWorkbook.SaveAs(sfd_.FileName, SpreadsheetGear.FileFormat.Excel8);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "შენახვა:", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					workbookView2.ReleaseLock();
				}
			}

		}
		
		/// <summary>
		/// OnClear წარმოადგენს ფუნქციას, რომელიც მომხმარებელს საშუალებას აძლევს ცხრილების გასუფთავება
		/// ერთდროულად მოახდინოს წყარო და მისაღები ფაილების ცხრილებიდან
		/// </summary>
		private void OnClear()
		{
			// Any exception during clearing is swallowed, so clearing never shows an error. If one
			// grid fails, the remaining steps in the block are skipped.
			try
			{
				workbookView1.GetLock();
				// Only the active worksheet of each workbook is cleared, and other sheets keep
				// their content. Cells.Clear removes formats as well as values.
				workbookView1.ActiveWorkbook.ActiveWorksheet.Cells.Clear();
				workbookView1.ReleaseLock();

				workbookView2.GetLock();
				workbookView2.ActiveWorkbook.ActiveWorksheet.Cells.Clear();
				workbookView2.ReleaseLock();

			}
			catch{ }
		}//OnClear

		/// <summary>
		/// strButtonOpen_Click წარმოადგენს ფუნქციას, რომელიც მისცემს მომხმარებელს საშუალებას
		/// გახსნას ფანჯარა, სადაც შეეძლოს მას აირჩიოს XLS, XLSX ფაილები
		/// კონვერტაციის წყარო ფაილად
		/// </summary>
		/// <param name="sender">state-ის შესწავლა მოცემული ფუნქციის გამოძახების მომენტისთვის</param>
		/// <param name="e">ღილაკის აღება</param>
		private void strButtonOpen_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd_ = new OpenFileDialog();
			ofd_.Filter = "Excel 2003 Files (*.xls)|*.xls|Excel 2007-2010 Files (*.xlsx)|*.xlsx";
			
			if (DialogResult.OK == ofd_.ShowDialog()) //если файл выбран то
			{
				// Both grids are cleared before the new workbook replaces the source view, so
				// results from an earlier file do not stay in the result grid.
				OnClear();
				// The path is kept in a field, but the workbook below is loaded from it straight
				// away, so the field is not needed again for this load.
				m_SourcePath = ofd_.FileName;
				// The current culture is passed so that numbers and dates in the file are read
				// with the user's regional settings.
				SpreadsheetGear.IWorkbook workbook = SpreadsheetGear.Factory.GetWorkbook(m_SourcePath, System.Globalization.CultureInfo.CurrentCulture);
				workbookView1.ActiveWorkbook = workbook;
				// Save and Convert stay disabled until a file has been opened. The constructor
				// disables them, and only this branch turns them back on.
				strButtonSave.Enabled = true;
				strButtonConvert.Enabled = true;
			}

		}//strButtonOpen_Click

		/// <summary>
		/// strButtonSave_Click წარმოადგენს ფუნქციას, რომელსაც შეუძლია ოპერატორს მისცეს საშუალება
		/// მოახდინოს შედეგის შენახვა შენახვის ფანჯრის საშუალებით
		/// </summary>
		/// <param name="sender">state-ის შესწავლა მოცემული ფუნქციის გამოძახების მომენტისთვის</param>
		/// <param name="e">ღილაკის აღება</param>
		private void strButtonSave_Click(object sender, EventArgs e)
		{
			//Сохраняем конвертируемый файл
			OnSave();
		}//strButtonSave_Click

		/// <summary>
		/// strButtonConvert_Click წარმოადგენს ფუნქციას, რომელიც იწყებს კონვერტაციას.
		/// არსებობს ორი სახის ოპერაცია:
		/// 1) არჩეული ფონტიდან ტექსტური ველების უბრალო კონვერტაცია
		/// 2) კონვერტაცია დაყოფით - Oris ფონტიდან კონვერტაცია და
		/// პირველი სვეტიდან ნომრების ცალკე სვეტებში გამოყოფა
		/// </summary>
		/// <param name="sender">state-ის შესწავლა მოცემული ფუნქციის გამოძახების მომენტისთვის</param>
		/// <param name="e">ღილაკის აღება</param>
		private void strButtonConvert_Click(object sender, EventArgs e)
		{
			//Если индекс комбо 3 (Oris и сплитер), то только в этом случае можно выполнить автоконверт и авторазбивку
			if (toolComboFont.SelectedIndex==3)
			{
				// The success message appears only if the operation finishes without throwing;
				// otherwise the error is shown.
				try
				{
					// Index 3 is the only entry that runs the split-and-convert path. Every other
					// index goes through OperationConvert's switch.
					OperationSplitAndConvert();					
					MessageBox.Show("კონვერტაცია დაყოფით წარმატებით დასრულდა","კონვერტაცია:",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message,"კონვერტაცია:",MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
			}
			else OperationConvert();

		}//strButtonConvert_Click

		/// <summary>
		/// btnClear_Click წარმოადგენს ფუნქციას, რომელშიც კლიკის დროს შეგვიძლია
		/// ცხრილები გავწმინდოთ შიგთავისგან, ანუ
		/// OnClear() ფუნქციის გამოძახება
		/// </summary>
		/// <param name="sender">state-ის შესწავლა მოცემული ფუნქციის გამოძახების მომენტისთვის</param>
		/// <param name="e">ღილაკის აღება</param>
		private void btnClear_Click(object sender, EventArgs e)
		{
			// ცხრილების გასუფთავება
			OnClear();
		}//btnClear_Click

	} //class ConvertToUnicode
} //namespace Excel_to_Excel
