/*
 * Settings dialog for the unit and the output choice. On Load it copies Program.regSettings into
 * the unit combo and the three radio buttons and keeps itself topmost for about a third of a
 * second. OK copies the controls back into Program.regSettings, creating it if absent, calls Write
 * and closes, while Cancel closes without saving. Activate starts a licence manager from the
 * GalviVel folder, and the About links open through the shell. ForeWnd exposes the current
 * foreground window as an IWin32Window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace eDocPluginXML
{
    /// <summary>
    /// Handle calls GetForegroundWindow on every read, so it gives whichever window is in front at
    /// that moment, not at construction.
    /// </summary>
    class ForeWnd : IWin32Window
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
        public IntPtr Handle
        {
            get { return GetForegroundWindow(); }
        }

    }
    //CONFIGURATION WINDOW
    public class eDocPluginXMLConfig : System.Windows.Forms.Form  
    {
        private IContainer components;

        private PictureBox pbIcon;
        private LinkLabel lkMay;
        private LinkLabel lkAt;
        private Label label15;
        private Label lAppNameV;
        private Button btClose;
        private Button btActivate;
        private TabControl tabSettings;
        private TabPage tabOptions;
        private TabPage tabAbout;
        /// <summary>
        /// The item order must match the numeric values of UnitInfo, because Load and OK cast
        /// between SelectedIndex and UnitInfo in both directions.
        /// </summary>
        private ComboBox cbUnit;
        private Label label1;
        private Button btOK;
        private GroupBox gbGenerate;
        private RadioButton rbAll;
        private RadioButton rbTxt;
        private RadioButton rbXML;

        //DISPOSE MEMORY
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(eDocPluginXMLConfig));
            this.pbIcon = new System.Windows.Forms.PictureBox();
            this.lkMay = new System.Windows.Forms.LinkLabel();
            this.lkAt = new System.Windows.Forms.LinkLabel();
            this.label15 = new System.Windows.Forms.Label();
            this.lAppNameV = new System.Windows.Forms.Label();
            this.btClose = new System.Windows.Forms.Button();
            this.btActivate = new System.Windows.Forms.Button();
            this.tabSettings = new System.Windows.Forms.TabControl();
            this.tabOptions = new System.Windows.Forms.TabPage();
            this.cbUnit = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabAbout = new System.Windows.Forms.TabPage();
            this.btOK = new System.Windows.Forms.Button();
            this.gbGenerate = new System.Windows.Forms.GroupBox();
            this.rbXML = new System.Windows.Forms.RadioButton();
            this.rbTxt = new System.Windows.Forms.RadioButton();
            this.rbAll = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
            this.tabSettings.SuspendLayout();
            this.tabOptions.SuspendLayout();
            this.tabAbout.SuspendLayout();
            this.gbGenerate.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbIcon
            // 
            this.pbIcon.ErrorImage = null;
            this.pbIcon.Image = global::eDocPluginXML.Properties.Resources.logo_edoc;
            this.pbIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pbIcon.Location = new System.Drawing.Point(7, 7);
            this.pbIcon.Margin = new System.Windows.Forms.Padding(4);
            this.pbIcon.Name = "pbIcon";
            this.pbIcon.Size = new System.Drawing.Size(100, 98);
            this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbIcon.TabIndex = 14;
            this.pbIcon.TabStop = false;
            // 
            // lkMay
            // 
            this.lkMay.AutoSize = true;
            this.lkMay.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lkMay.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lkMay.Location = new System.Drawing.Point(370, 74);
            this.lkMay.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lkMay.Name = "lkMay";
            this.lkMay.Size = new System.Drawing.Size(137, 24);
            this.lkMay.TabIndex = 3;
            this.lkMay.TabStop = true;
            this.lkMay.Text = "www.vendor.example";
            this.lkMay.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkMay_LinkClicked);
            // 
            // lkAt
            // 
            this.lkAt.AutoSize = true;
            this.lkAt.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lkAt.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lkAt.Location = new System.Drawing.Point(126, 40);
            this.lkAt.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lkAt.Name = "lkAt";
            this.lkAt.Size = new System.Drawing.Size(155, 24);
            this.lkAt.TabIndex = 1;
            this.lkAt.TabStop = true;
            this.lkAt.Text = "www.product.example";
            this.lkAt.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkAt_LinkClicked);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.label15.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label15.Location = new System.Drawing.Point(126, 76);
            this.label15.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(225, 20);
            this.label15.TabIndex = 2;
            this.label15.Text = "(c) by Example Software";
            // 
            // lAppNameV
            // 
            this.lAppNameV.AutoSize = true;
            this.lAppNameV.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.lAppNameV.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lAppNameV.Location = new System.Drawing.Point(126, 7);
            this.lAppNameV.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lAppNameV.Name = "lAppNameV";
            this.lAppNameV.Size = new System.Drawing.Size(224, 20);
            this.lAppNameV.TabIndex = 0;
            this.lAppNameV.Text = "eDocPrintPro Plugin XML";
            // 
            // btClose
            // 
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btClose.Location = new System.Drawing.Point(452, 284);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(85, 26);
            this.btClose.TabIndex = 3;
            this.btClose.Text = "Cancel";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // btActivate
            // 
            this.btActivate.Location = new System.Drawing.Point(12, 284);
            this.btActivate.Name = "btActivate";
            this.btActivate.Size = new System.Drawing.Size(85, 26);
            this.btActivate.TabIndex = 1;
            this.btActivate.Text = "Activate...";
            this.btActivate.UseVisualStyleBackColor = true;
            this.btActivate.Click += new System.EventHandler(this.btActivate_Click);
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this.tabOptions);
            this.tabSettings.Controls.Add(this.tabAbout);
            this.tabSettings.Location = new System.Drawing.Point(12, 12);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.SelectedIndex = 0;
            this.tabSettings.Size = new System.Drawing.Size(524, 266);
            this.tabSettings.TabIndex = 0;
            // 
            // tabOptions
            // 
            this.tabOptions.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.tabOptions.Controls.Add(this.gbGenerate);
            this.tabOptions.Controls.Add(this.cbUnit);
            this.tabOptions.Controls.Add(this.label1);
            this.tabOptions.Location = new System.Drawing.Point(4, 25);
            this.tabOptions.Name = "tabOptions";
            this.tabOptions.Padding = new System.Windows.Forms.Padding(3);
            this.tabOptions.Size = new System.Drawing.Size(516, 237);
            this.tabOptions.TabIndex = 0;
            this.tabOptions.Text = "Settings";
            // 
            // cbUnit
            // 
            this.cbUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUnit.FormattingEnabled = true;
            this.cbUnit.Items.AddRange(new object[] {
            "mm - Millimeter",
            "Inch",
            "Points"});
            this.cbUnit.Location = new System.Drawing.Point(138, 19);
            this.cbUnit.Name = "cbUnit";
            this.cbUnit.Size = new System.Drawing.Size(163, 24);
            this.cbUnit.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(111, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Unit information:";
            // 
            // tabAbout
            // 
            this.tabAbout.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.tabAbout.Controls.Add(this.pbIcon);
            this.tabAbout.Controls.Add(this.lAppNameV);
            this.tabAbout.Controls.Add(this.label15);
            this.tabAbout.Controls.Add(this.lkAt);
            this.tabAbout.Controls.Add(this.lkMay);
            this.tabAbout.Location = new System.Drawing.Point(4, 25);
            this.tabAbout.Name = "tabAbout";
            this.tabAbout.Padding = new System.Windows.Forms.Padding(3);
            this.tabAbout.Size = new System.Drawing.Size(516, 120);
            this.tabAbout.TabIndex = 1;
            this.tabAbout.Text = "About";
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(351, 284);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(85, 26);
            this.btOK.TabIndex = 2;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // gbGenerate
            // 
            this.gbGenerate.Controls.Add(this.rbAll);
            this.gbGenerate.Controls.Add(this.rbTxt);
            this.gbGenerate.Controls.Add(this.rbXML);
            this.gbGenerate.Location = new System.Drawing.Point(24, 63);
            this.gbGenerate.Name = "gbGenerate";
            this.gbGenerate.Size = new System.Drawing.Size(467, 154);
            this.gbGenerate.TabIndex = 2;
            this.gbGenerate.TabStop = false;
            this.gbGenerate.Text = "Generate";
            // 
            // rbXML
            // 
            this.rbXML.AutoSize = true;
            this.rbXML.Location = new System.Drawing.Point(25, 35);
            this.rbXML.Name = "rbXML";
            this.rbXML.Size = new System.Drawing.Size(87, 21);
            this.rbXML.TabIndex = 0;
            this.rbXML.TabStop = true;
            this.rbXML.Text = "XML only";
            this.rbXML.UseVisualStyleBackColor = true;
            // 
            // rbTxt
            // 
            this.rbTxt.AutoSize = true;
            this.rbTxt.Location = new System.Drawing.Point(25, 75);
            this.rbTxt.Name = "rbTxt";
            this.rbTxt.Size = new System.Drawing.Size(86, 21);
            this.rbTxt.TabIndex = 1;
            this.rbTxt.TabStop = true;
            this.rbTxt.Text = "TXT only";
            this.rbTxt.UseVisualStyleBackColor = true;
            // 
            // rbAll
            // 
            this.rbAll.AutoSize = true;
            this.rbAll.Location = new System.Drawing.Point(25, 115);
            this.rbAll.Name = "rbAll";
            this.rbAll.Size = new System.Drawing.Size(116, 21);
            this.rbAll.TabIndex = 2;
            this.rbAll.TabStop = true;
            this.rbAll.Text = "XML and TXT";
            this.rbAll.UseVisualStyleBackColor = true;
            // 
            // eDocPluginXMLConfig
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btClose;
            this.ClientSize = new System.Drawing.Size(549, 322);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.tabSettings);
            this.Controls.Add(this.btActivate);
            this.Controls.Add(this.btClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "eDocPluginXMLConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "eDoc Plugin XML";
            this.Load += new System.EventHandler(this.eDocPluginXMLConfig_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
            this.tabSettings.ResumeLayout(false);
            this.tabOptions.ResumeLayout(false);
            this.tabOptions.PerformLayout();
            this.tabAbout.ResumeLayout(false);
            this.tabAbout.PerformLayout();
            this.gbGenerate.ResumeLayout(false);
            this.gbGenerate.PerformLayout();
            this.ResumeLayout(false);

        }

        public eDocPluginXMLConfig()
        {
            InitializeComponent();
        }

        private void lkAt_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("http://" + lkAt.Text);
        }

        private void lkMay_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("http://" + lkMay.Text);
        }
        private static string GetGalviVel()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            string maydir = Path.Combine(folder, "GalviVel");
            return maydir;
        }
        private void btActivate_Click(object sender, System.EventArgs e)
        {
            // The licence manager is looked for only as LicMan.exe in the GalviVel folder under
            // Common Program Files. If it is not there, a message is shown and nothing is started.
            String maydir = GetGalviVel();
            String lmfilename = maydir + @"\LicMan.exe";

            if (!File.Exists(lmfilename))
            {
                String sText = Properties.Resources.LicManMissing;
                MessageBox.Show(this.Parent, sText);
                return;
            }
            Process.Start(lmfilename);
        }
        public static string GetVersion()
        {
            try
            {
                return Assembly.GetEntryAssembly().GetName().Version.ToString(3);
            }
            catch
            {
                return "";
            }
        }
        private void eDocPluginXMLConfig_Load(object sender, System.EventArgs e)
        {
            string s = GetVersion();
            if (s != "")
                lAppNameV.Text += " (v" + s + ")";

            if (Program.regSettings != null)
            {
                try
                {
                    // A stored value with no matching item throws; the exception is swallowed, and
                    // the check below then selects the first item.
                    cbUnit.SelectedIndex = (int)Program.regSettings.unitInfo;
                }
                catch { }
                if (cbUnit.SelectedIndex < 0)
                    cbUnit.SelectedIndex = 0;
                // If generatedCase matches none of the three, no radio button is checked, and OK
                // then falls back to XML.
                if (Program.regSettings.generatedCase == GeneratedCase.XML)
                    rbXML.Checked = true;
                if (Program.regSettings.generatedCase == GeneratedCase.TXT)
                    rbTxt.Checked = true;
                if (Program.regSettings.generatedCase == GeneratedCase.XML_TXT)
                    rbAll.Checked = true;
            }

            // The WinForms timer ticks on the UI thread, so its handler may clear TopMost
            // directly, bringing the dialog to the front once without pinning it there.
            TopMost = true;
            Timer topTimer = new Timer();
            topTimer.Interval = 333;
            topTimer.Tick += new EventHandler(topTimer_Tick);
            topTimer.Start();

        }
            			// This now needs to be called when the window has finished loading
			private void topTimer_Tick(object sender, EventArgs e)
			{
				// Timer runs once and stops...
				Timer s = (Timer) sender;
				s.Stop();
				s.Dispose();

				TopMost = false;
			}

        private void btClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        private void btOK_Click(object sender, System.EventArgs e)
        {
            if (Program.regSettings == null)
                Program.regSettings = new RegSettings();
            if (Program.regSettings != null)
            {
                // Relies on the same combo order as Load; the fallback to XML below covers the
                // case where no radio button is checked.
                Program.regSettings.unitInfo = (UnitInfo)cbUnit.SelectedIndex;
                if (rbXML.Checked)
                    Program.regSettings.generatedCase = GeneratedCase.XML;
                else if (rbTxt.Checked)
                    Program.regSettings.generatedCase = GeneratedCase.TXT;
                else if (rbAll.Checked)
                    Program.regSettings.generatedCase = GeneratedCase.XML_TXT;
                else
                    Program.regSettings.generatedCase = GeneratedCase.XML;
                // Settings are persisted only here; Cancel closes without calling Write, so its
                // changes are lost.
                Program.regSettings.Write();
            }
            Close();
        }

    }


}
