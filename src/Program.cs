/*
 * Runs as a command-line plugin: Main reads /KEY=value switches through GetParam and sets the
 * thread culture, then takes one path. /INSTALL writes a plugin ini file into each matching
 * printer's install folder, /REMOVE deletes those files, and /CONFIG shows the settings form, one
 * instance at a time through a named event. Otherwise every name in /FILES is paired with its .xml
 * and .txt targets and processed. ProcessFile loads each PDF with GdPicture and collects page
 * size, coordinate text, image resource names and plain text into PdfPagesToXML, which writes XML,
 * TXT or both as RegSettings selects. RegSettings.Read runs before the config and processing paths
 * because UnitValued and ProcessFile both read regSettings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using eDocPort32;
using GdPicture;
using Microsoft.Win32;
using m1;
using System.Management;


namespace eDocPluginXML
{
    /// <summary>
    /// Static holder for the process-wide settings, the command-line entry point, and registry and
    /// printer helpers.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Shared by the config form and by unit conversion; until Read runs, both enums hold their
        /// 0 values, MM and XML.
        /// </summary>
        public static RegSettings regSettings = new RegSettings();

        /// <summary>
        /// Root registry path under HKEY_CURRENT_USER; the settings values and the Coords subkey
        /// both sit under it.
        /// </summary>
        public static string regPath = @"SOFTWARE\GalviVel\eDocPrintPro\eDocPluginXML";

        /// <summary>
        /// The settings window's single-instance event. It is held here so that it stays open for
        /// the life of the process.
        /// </summary>
        private static EventWaitHandle waitHandle;

        /// <summary>
        /// The single-threaded apartment is required by Windows Forms. Every return statement in
        /// Main returns 0.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string lang = "";
            string[] pdfFiles = null;
            string folder = "";

            IntPtr hWndParent;
            hWndParent = IntPtr.Zero;

            bool boConfig = false;
            bool boInstall = false;
            bool boRemove = false;

            bool isDemo = false;

            // Every argument is tested against every switch. Matching is by case-insensitive
            // prefix, and a later argument overwrites an earlier one for the same switch.
            if (args != null)
                foreach (string arg in args)
                {
                    string sParam;
                    sParam = GetParam(arg, "/CONFIG");
                    if (sParam != null)
                        boConfig = true;

                    sParam = GetParam(arg, "/INSTALL");
                    if (sParam != null)
                        boInstall = true;

                    sParam = GetParam(arg, "/REMOVE");
                    if (sParam != null)
                        boRemove = true;

                    sParam = GetParam(arg, "/HWNDPARENT=");
                    if (sParam != null)
                    {
                        Int32 tmp;
                        // The handle is read as hexadecimal, so "/HWNDPARENT=1A2B" gives 0x1A2B.
                        tmp = int.Parse(sParam, System.Globalization.NumberStyles.HexNumber);
                        hWndParent = (IntPtr)tmp;
                    }

                    sParam = GetParam(arg, "/PRINTER=");
                    if (sParam != null)
                    {
                        GetPrinterAltName(sParam);
                    }

                    sParam = GetParam(arg, "/JOBID=");

                    sParam = GetParam(arg, "/FOLDER=");
                    if (sParam != null)
                    {
                        folder = sParam;
                        // Trailing backslashes are removed so that PairFiles joins the folder and
                        // the file name with exactly one backslash.
                        folder = folder.TrimEnd('\\');
                    }

                    sParam = GetParam(arg, "/NAME=");

                    sParam = GetParam(arg, "/CHAIN=");

                    sParam = GetParam(arg, "/LANG=");
                    if (sParam != null)
                    {
                        lang = sParam;
                    }

                    sParam = GetParam(arg, "/FILES=");
                    if (sParam != null)
                    {
                        // For example, "/FILES=a.pdf|b.pdf" yields two names, each resolved
                        // against the /FOLDER value.
                        pdfFiles = sParam.Split('|');
                    }
                }

            // If the named event can already be opened, a settings window is running and this
            // process exits. Otherwise this process creates the event and keeps it in waitHandle
            // so later /CONFIG launches see it.
            if (boConfig)
            {
                bool exist = false;
                try
                {
                    EventWaitHandle.OpenExisting("eDocPluginXML");
                    exist = true;
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    try
                    {
                        waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, "eDocPluginXML");
                    }
                    catch
                    {
                    }
                }
                catch { }
                if (exist)
                {
                    return 0;
                }
            }

            //INI nyelv beallitasa
            if (lang.ToLower() == "de")
            {
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("de-DE");
            }
            else if (lang.ToLower() == "en")
            {
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
            }
            else
            {
                // Without /LANG, lang follows the first two letters of the UI culture, and the
                // culture itself is left unchanged.
                if (Thread.CurrentThread.CurrentUICulture.Name.Substring(0, 2).ToLower() == "de")
                    lang = "de";
                else
                    lang = "en";
            }

            // Install returns before the registry settings are read, since it needs only the
            // printer list.
            if (boInstall)
            {
                InstallPlugin();
                return 0;
            }

            if (boRemove)
            {
                // If constructing Port throws, it is treated as having no driver, and the process
                // quits silently.
                Port ePort = null;
                try
                {
                    ePort = new Port();
                }
                catch
                {
                }

                if (ePort == null)
                {
                    return 0;
                }

                try
                {
                    short PRN_Count;
                    PRN_Count = ePort.GetPrintersCount();
                    if (PRN_Count == 0)
                        return 0;

                    // Printer indices run from 1 to the count.
                    for (short prnIndex = 1; prnIndex <= PRN_Count; prnIndex++)
                    {
                        string prnName;
                        prnName = ePort.GetPrinterNameFromIndex(prnIndex);

                        bool isMayPrn = IsEDocPrintPro(prnName);
                        if (isMayPrn)
                        {
                            // Deletes only the ini file that InstallPlugin writes for that
                            // printer; a failed delete is reported in a message box and the loop
                            // continues.
                            string iniPath = GetIniPath(ePort, prnName);
                            if (File.Exists(iniPath))
                            {
                                try
                                {
                                    File.Delete(iniPath);
                                }
                                catch (Exception exc)
                                {
                                    MessageBox.Show(exc.Message);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                return 0;
            }

            if (regSettings == null)
                regSettings = new RegSettings();
            // Read must come before the form and before file processing so that stored units and
            // output type are in effect.
            regSettings.Read();

            if (boConfig)
            {
                int left = 0;
                int top = 0;
                GetRegCoords("Settings", ref left, ref top);
                eDocPluginXMLConfig p = new eDocPluginXMLConfig();
                // A saved position of 0,0 (also the value GetRegCoords returns when nothing is
                // saved) means the form opens centered.
                if (left == 0 && top == 0)
                    p.StartPosition = FormStartPosition.CenterScreen;
                else
                {
                    p.StartPosition = FormStartPosition.Manual;
                    p.Left = left;
                    p.Top = top;
                }
                
                Application.Run(p);
                // Application.Run returns only after the form closes, so its final position is
                // what gets saved.
                SaveRegCoords("Settings", p.Left, p.Top);

                return 0;
            }

            if (pdfFiles == null)
                return 0;

            //GDPicture Pro ################
            GdPicture.LicenseManager licenseManager = new GdPicture.LicenseManager();
            // Registers the license before any GdPicturePDF is created.
            licenseManager.RegisterKEY("YOUR-GDPICTURE-LICENSE-KEY");

            List<PairFiles> pair_files = new List<PairFiles>();

            foreach (string s in pdfFiles)
            {
                debugProg("GET PAIR FILES: " + s);

                // The constructor creates the folder if needed and derives the .xml and .txt paths
                // next to the PDF.
                PairFiles p = new PairFiles(folder, s);
                pair_files.Add(p);
            }

            if (pair_files.Count == 0)
                return 0;

            // When Test fails, the writers receive isDemo as true.
            if (!Test())
            {
                isDemo = true;
            }

            ProcessFiles(pair_files, isDemo);
            return 0;
        }

        /// <summary>
        /// Returns true only when V() on the M1 instance converts to the integer 2 or 3. Any
        /// exception, including a failed conversion, gives false.
        /// </summary>
        private static bool Test()
        {
            try
            {
                M1 mm1 = new M1("2PX", 0, 4);
                int i = Convert.ToInt32(mm1.V());
                return (i == 2 || i == 3);
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// converts point to millimeter, inch
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static float UnitValued(float value)
        {
            if (Program.regSettings.unitInfo == UnitInfo.Inch)
            {
                // There are 72 points per inch, so 144 becomes 2.
                return value / 72f;
            }
            else if (Program.regSettings.unitInfo == UnitInfo.MM)
            {
                // 72 points is 1 inch, which is 25.4 mm: 72 × 10 / 72 × 2.54 = 25.4.
                return (float)(value * 10f / 72f * 2.54);
            }

            // Points, and any enum value outside the named ones, pass through unchanged.
            return value;
        }

        /// <summary>
        /// Skips a null pair, a missing file or a failed load without reporting it. Otherwise it
        /// gathers every page's data, releases the PDF, then writes output according to
        /// regSettings.generatedCase.
        /// </summary>
        private static void ProcessFile(PairFiles file, bool isDemo)
        {
            if (file == null)
                return;

            if (!File.Exists(file.PdfFile))
                return;

            GdPicturePDF pdf = new GdPicturePDF();
            GdPictureStatus status = pdf.LoadFromFile(file.PdfFile, true);
            if (status != GdPictureStatus.OK)
            {
                pdf.Dispose();
                return;
            }

            int nb_pages = pdf.GetPageCount();
            // With zero pages the loop is skipped, but the writers still run with an empty page
            // list.
            if (nb_pages == 0)
                pdf.CloseDocument();

            PdfPagesToXML pages_xml = new PdfPagesToXML();
            // The same separator is handed to GetPageTextWithCoords and kept on pages_xml for the
            // later parsing of that text.
            pages_xml.separator = "#$#$#";

            for (int i = 0; i < nb_pages; i++)
            {
                PdfPageInfo pi = new PdfPageInfo();
                // GdPicture pages are numbered from 1, and pi.index keeps that numbering.
                pdf.SelectPage(i + 1);
                pi.index = i + 1;
                pi.Width = pdf.GetPageWidth();
                pi.Height = pdf.GetPageHeight();
                
                string txt = pdf.GetPageTextWithCoords(pages_xml.separator);
                // A null result becomes an empty string, so the text parser sees zero records
                // instead of a null.
                if (txt == null)
                    txt = "";

                pi.textCoords = txt;

                int cnt_imgs = pdf.GetPageImageCount();

                pi.image_count = cnt_imgs;

                // Image resource names are fetched by 0-based index, from 0 to cnt_imgs - 1.
                for (int j = 0; j < cnt_imgs; j++)
                {
                    string res_name = pdf.GetPageImageResName(j);
                    pi.image_resources.Add(res_name);
                }

                
                txt = pdf.GetPageText();
                if (txt == null)
                    txt = "";
                pi.textPage = txt;

                pages_xml.pagesText.Add(pi);
            }
            // Disposed only after every page is gathered; the steps that follow use only the
            // collected strings and numbers.
            pdf.Dispose();

            // Text elements are prepared before either writer runs.
            pages_xml.PrepareTextElements();

            switch (Program.regSettings.generatedCase)
            {
                case GeneratedCase.XML:
                    {
                        pages_xml.WriteToXML(file, isDemo);
                        break;
                    }
                case GeneratedCase.TXT:
                    {
                        pages_xml.WriteToTXT(file, isDemo);
                        break;
                    }
                case GeneratedCase.XML_TXT:
                    {
                        pages_xml.WriteToXML(file, isDemo);
                        pages_xml.WriteToTXT(file, isDemo);
                        break;
                    }
                // An unknown GeneratedCase value writes nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// Processes the pairs one after another in the order given on the command line.
        /// </summary>
        private static void ProcessFiles(List<PairFiles> files, bool isDemo)
        {
            if (files == null)
                return;

            if (files.Count == 0)
                return;

            foreach (PairFiles f in files)
            {
                ProcessFile(f, isDemo);
            }
        }

        /// <summary>
        /// Returns null if arg does not start with param (ignoring case), "" if arg equals the
        /// switch exactly, and otherwise the remainder in its original case with surrounding quotes
        /// removed. For example, "/folder=\"C:\\Out\"" with "/FOLDER=" gives C:\Out. Because
        /// matching is by prefix, "/CONFIGX" also matches "/CONFIG" and returns "X".
        /// </summary>
        private static string GetParam(string arg, string param)
        {
            string tmp = arg.ToUpper();
            if (tmp.Length >= param.Length)
                if (tmp.Substring(0, param.Length) == param)
                    if (tmp.Length == param.Length)
                        return "";
                    else
                        return arg.Substring(param.Length).Trim(new char[] { '\"' });
            return null;
        }

        /// <summary>
        /// Replaces every character that is invalid in a file name with '_', so "A:B" becomes
        /// "A_B"; a name with no such character is returned as it is.
        /// </summary>
        public static string GetPrinterAltName(string printerName)
        {
            string printerAltName = printerName;

            #region Clean Unsupported Characters

            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            int lastIndexOfInvalidChar = printerName.LastIndexOfAny(invalidFileNameChars);
            if (lastIndexOfInvalidChar >= 0)
            {
                foreach (char c in invalidFileNameChars)
                {
                    printerAltName = printerAltName.Replace(c, '_');
                }
            }

            #endregion

            return printerAltName;
        }

        //Telepites - meghivasa paranccsal
        public static void InstallPlugin()
        {
            // A Port that cannot be created is reported as an invalid driver.
            Port ePort = null;
            try
            {
                ePort = new Port();
            }
            catch
            {
            }

            string szMessage;
            
            if(ePort == null)
            {
                szMessage = Properties.Resources.InvalidEDocDriver;
                MessageBox.Show(new ForeWnd(), szMessage, Properties.Resources.pluginTitle);
                return;
            }
            
            short PRN_Count;
            PRN_Count = ePort.GetPrintersCount();
            
            if(PRN_Count == 0)
            {
                szMessage = Properties.Resources.CannotDetect;
                MessageBox.Show(new ForeWnd(), szMessage, Properties.Resources.pluginTitle);
                return;
            }

            List<string> prnList = new List<string>();
            for (short prnIndex = 1; prnIndex <= PRN_Count; prnIndex++)
            {
                string prnName;
                prnName = ePort.GetPrinterNameFromIndex(prnIndex);
                bool isMayPrn = IsEDocPrintPro(prnName);
                // A printer named eDocnpf, in any letter case, is excluded even when its driver
                // matches.
                if(prnName.ToLower() == "eDocnpf".ToLower())
                {
                    isMayPrn = false;
                }

                if (isMayPrn)
                    prnList.Add(prnName);
            }

            // Each matching printer gets an ini file in its install folder, under
            // Plugins\eDocXML.ini, with a [Params] section that points Path at this executable.
            foreach (string prn in prnList)
            {
                List<string> texts = new List<string>();

                string iniPath = GetIniPath(ePort, prn);
                string exePath = Application.ExecutablePath;

                texts.Add("[Params]");

                string description = "Extracts text information from PDF files as XML";
                texts.Add("Description=" + description);
                texts.Add("Type=exe");
                texts.Add("Path=" + exePath);
                texts.Add("Extensions=pdf");
                texts.Add("HasUI=yes");

                // The Plugins directory is created first; any failure to create or write skips
                // that printer without a message.
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(iniPath));
                    File.WriteAllLines(iniPath, texts.ToArray());
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Queries WMI for printers whose name ends with prn, since LIKE '%name' matches any
        /// prefix. It returns true only when one of them has the driver name the code checks for.
        /// Blank names, query errors and no match all return false.
        /// </summary>
        public static bool IsEDocPrintPro(string prn)
        {
            if (prn.Trim().Length == 0)
                return false;
            
            // Backslashes and single quotes are escaped so the name can sit inside the quoted WQL
            // string.
            string printerName = prn.Replace("\\", "\\\\").Replace("'", "\\'");

            string str = string.Format("SELECT * from Win32_Printer WHERE Name LIKE '%{0}'", printerName);
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(str);
                if (searcher != null)
                {
                    ManagementObjectCollection searchCollec = searcher.Get();
                    if (searchCollec != null)
                    {
                        
                        foreach (ManagementObject obj in searchCollec)
                        {
                            foreach (PropertyData data in obj.Properties)
                            {
                                if (data.Name == "DriverName" && data.Value.ToString() == "eDocPrintPro")
                                    return true;
                            }
                        }
                        
                        return false;
                    }
                }
            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Reads pos-{coordName}-X and pos-{coordName}-Y from the Coords subkey; "Settings" reads
        /// pos-Settings-X. A missing key leaves left and top as passed in, and a missing value
        /// gives 0.
        /// </summary>
        public static void GetRegCoords(string coordName, ref int left, ref int top)
        {
            string subKeyPath = regPath + @"\Coords";
            
            try
            {
                using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(subKeyPath))
                {
                    if (subKey != null)
                    {
                        left = (int)subKey.GetValue("pos-" + coordName + "-X", 0);
                        top = (int)subKey.GetValue("pos-" + coordName + "-Y", 0);

                        subKey.Close();
                    }
                }
            }
            catch
            {

            }

            // Negative coordinates are clamped to 0.
            if (left < 0)
                left = 0;
            if (top < 0)
                top = 0;
        }

        /// <summary>
        /// Creates the Coords subkey if needed and stores both values as integers under the same
        /// names GetRegCoords reads. Errors are ignored.
        /// </summary>
        public static void SaveRegCoords(string coordName, int left, int top)
        {
            string subKeyPath = regPath + @"\Coords";

            try
            {
                using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(subKeyPath))
                {
                    if (subKey != null)
                    {
                        subKey.SetValue("pos-" + coordName + "-X", left);
                        subKey.SetValue("pos-" + coordName + "-Y", top);
                        subKey.Close();
                    }
                }

            }
            catch
            {

            }
        }

        public static void debugProg(string fn)
        {
        }

        /// <summary>
        /// For an install folder of C:\Drv\, this returns C:\Drv\Plugins\eDocXML.ini; trimming
        /// first keeps the backslashes from doubling.
        /// </summary>
        private static string GetIniPath(Port ePort, string prnName)
        {
            string path;
            path = ePort.GetInstallFolder(prnName);

            path = path.TrimEnd('\\');
            path += @"\Plugins\eDocXML.ini";

            return path;
        }

        //Nem hasznalt fuggveny
        private static string GetExePath(Port ePort, string prnName)
        {
            string path;
            path = ePort.GetInstallFolder(prnName);

            path = path.TrimEnd('\\');
            path += @"\Plugins\eDocXML";

            // Computing the path also creates the Plugins\eDocXML directory.
            Directory.CreateDirectory(path);

            path += @"\eDocPluginXML.exe";

            return path;
        }
    }

    /// <summary>
    /// Persists the unit and output-type choices as integer registry values under regPath.
    /// </summary>
    public class RegSettings
    {
        public UnitInfo unitInfo;
        public GeneratedCase generatedCase;

        public void Read()
        {
            string subKeyPath = Program.regPath;
            int val = 0;
            try
            {
                using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(subKeyPath))
                {
                    if (subKey != null)
                    {
                        try
                        {
                            // A missing value reads as 0. A value that is not an integer throws on
                            // the cast, is caught, and also leaves 0.
                            val = (int)subKey.GetValue("UnitInfo", 0);
                        }
                        catch
                        {
                        }
                        // The cast is unchecked, so an out-of-range stored number becomes an
                        // unnamed enum value.
                        unitInfo = (UnitInfo)val;

                        val = 0;
                        try
                        {
                            val = (int)subKey.GetValue("GeneratedCase", 0);
                        }
                        catch
                        {
                        }
                        generatedCase = (GeneratedCase)val;

                        subKey.Close();
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Creates the key if needed; errors are ignored, so a failed save does not interrupt the
        /// caller.
        /// </summary>
        public void Write()
        {
            string subKeyPath = Program.regPath;

            try
            {
                using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(subKeyPath))
                {
                    if (subKey != null)
                    {
                        subKey.SetValue("UnitInfo", (int)unitInfo);
                        subKey.SetValue("GeneratedCase", (int)generatedCase);
                        subKey.Close();
                    }
                }
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// Stored by numeric value, so MM=0, Inch=1 and Points=2 must keep their order.
    /// </summary>
    public enum UnitInfo
    {
        MM,
        Inch,
        Points
    }

    /// <summary>
    /// Stored by numeric value: XML=0, TXT=1, XML_TXT=2.
    /// </summary>
    public enum GeneratedCase
    {
        XML,
        TXT,
        XML_TXT
    }

    /// <summary>
    /// Holds a source PDF path and the .xml and .txt output paths derived from it; setting PdfFile
    /// recomputes them.
    /// </summary>
    public class PairFiles
    {
        private string pdfFile = "";

        public string PdfFile
        {
            get
            {
                return pdfFile;
            }
            set
            {
                pdfFile = value;
                SetXMLFile();
            }
        }

        private string xmlFile = "";

        public string XmlFile
        {
            get
            {
                return xmlFile;
            }
            set
            {
                xmlFile = value;
            }
        }

        private string txtFile = "";

        public string TxtFile
        {
            get
            {
                return txtFile;
            }
            set
            {
                txtFile = value;
            }
        }

        public PairFiles()
        {
            pdfFile = "";
            xmlFile = "";
            txtFile = "";
        }

        /// <summary>
        /// Clears xmlFile and rebuilds both outputs only when the PDF exists, so "C:\In\a.pdf"
        /// gives "C:\In\a.xml" and "C:\In\a.txt". On an early return txtFile keeps its earlier
        /// value.
        /// </summary>
        private void SetXMLFile()
        {
            xmlFile = "";
            if (pdfFile == null)
                return;
            if (pdfFile.Length == 0)
                return;

            if (!File.Exists(pdfFile))
                return;

            string folder = Path.GetDirectoryName(pdfFile);
            folder = folder.TrimEnd('\\');
            string tmp = Path.GetFileNameWithoutExtension(pdfFile);

            xmlFile = folder + "\\" + tmp + ".xml";
            txtFile = folder + "\\" + tmp + ".txt";
        }

        /// <summary>
        /// Creates the folder, ignoring any failure, then joins it with the file name and derives
        /// the output paths.
        /// </summary>
        public PairFiles(string folder, string pdfFileName)
        {
            folder = folder.TrimEnd('\\');
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch
            {

            }
            pdfFile = folder + "\\" + pdfFileName;
            SetXMLFile();
        }
    }
}
