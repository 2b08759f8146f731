/*
 * Shows report templates (RDLC files) for the currently loaded pole in a ReportViewer and keeps
 * those templates matched to the data the program can supply. The constructor fills the report
 * list from the user and application report folders and builds a ReportItems snapshot for the
 * loaded pole. CreateReport then reads the chosen template, writes the images it references to the
 * temp folder, binds every DataTable of the snapshot, passes the parameters and refreshes the
 * viewer. Template writing (new skeletons and UpdateRDLC) uses the same snapshot, so the tables
 * and parameters it declares match what CreateReport supplies. Settings such as the reports
 * folder, editor path, default report and schema checksum live in the current user's registry.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using PPL_Lib;
using Microsoft.Win32;
using Microsoft.Reporting.WinForms;
using PPL_CorvusImageViewer;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using PPL_ExcelHelper;
namespace LegacyReportsViewer
{
    public partial class LegacyReportsViewerForm : Form
    {
        /// <summary>
        /// Appended directly to a base folder path, so its leading and trailing backslashes supply
        /// both separators.
        /// </summary>
        private const string cReportsPath = @"\GalrovikPPL\Reports\";
        /// <summary>
        /// Static, so the duplicate-name warning in BuildReportsList appears at most once per
        /// process, across every instance of the form and every rebuild of the list.
        /// </summary>
        private static bool cWarnDuplicates = true;
        private PPLMain cPPLMain;
        /// <summary>
        /// Data and parameter snapshot for a pole. It is null until a pole has been loaded, and the
        /// template-writing tools do nothing while it is null.
        /// </summary>
        private ReportItems cCurrentReportItems;
        /// <summary>
        /// The PoleLoadInfo the snapshot was built from. CreateReport compares it by reference to
        /// detect that another pole has been loaded.
        /// </summary>
        private PoleLoadInfo cReportItemsPoleLoadInfo;
        /// <summary>
        /// Set by the caller. When true, Load selects the report saved as default, which also
        /// renders it.
        /// </summary>
        private bool cLoadDefaultReport;
        /// <summary>
        /// List supplied by PrintReportToStream. CreateStream appends one new stream to it for each
        /// page the image renderer produces.
        /// </summary>
        private List<Stream> cStreamCollection;
        /// <summary>
        /// Cleared when CreateReport starts and set by the viewer's RenderingComplete event, so
        /// callers can poll RenderingComplete after starting a report.
        /// </summary>
        private bool cRenderingComplete;

        /// <summary>
        /// Maps a report name (the file name without extension) to the template's full path. Each
        /// key is also an item of reportComboBox, and a lookup by a missing name throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> cReportDefinitions = new Dictionary<string, string>();

        public LegacyReportsViewerForm(PPLMain pPPLMain, bool pLoadDefaultReport)
        {
            this.cLoadDefaultReport = pLoadDefaultReport;
            cPPLMain = pPPLMain;
            InitializeComponent();

            // When Excel reporting is off, the Excel separator and both Excel items are hidden and
            // also disabled.
            if (!PPLMain.gAllowExcelReports)
            {
                toolStripMenuItem5.Visible = false;
                editOrCreateExcelTemplateToolStripMenuItem.Visible = false;
                listExcelTokensToolStripMenuItem.Visible = false;
                toolStripMenuItem5.Enabled = false;
                editOrCreateExcelTemplateToolStripMenuItem.Enabled = false;
                listExcelTokensToolStripMenuItem.Enabled = false;
            }
            // The list offers 20 to 150 in steps of 10, while toolStripComboZoom_TextChanged also
            // accepts typed values up to 200.
            toolStripComboZoom.Items.Add("20");
            toolStripComboZoom.Items.Add("30");
            toolStripComboZoom.Items.Add("40");
            toolStripComboZoom.Items.Add("50");
            toolStripComboZoom.Items.Add("60");
            toolStripComboZoom.Items.Add("70");
            toolStripComboZoom.Items.Add("80");
            toolStripComboZoom.Items.Add("90");
            toolStripComboZoom.Items.Add("100");
            toolStripComboZoom.Items.Add("110");
            toolStripComboZoom.Items.Add("120");
            toolStripComboZoom.Items.Add("130");
            toolStripComboZoom.Items.Add("140");
            toolStripComboZoom.Items.Add("150");
            // The list is filled before any report items exist, so the combo box is ready when
            // Load selects a default report.
            BuildReportsList();

            // Report items are built here only when a pole is loaded; otherwise CreateReport
            // builds them on first use.
            if (cPPLMain.CurrentPoleLoadInfo != null)
            {
                BuildReportItems();
            }
        }

        /// <summary>
        /// Builds the snapshot for the current pole and records which PoleLoadInfo it came from.
        /// Does nothing without a pole.
        /// </summary>
        private void BuildReportItems()
        {
            if (cPPLMain.CurrentPoleLoadInfo != null)
            {
                // The name passed to ReportItems is the file name of the loaded pole path, e.g. a
                // path ending in \Poles\P12.dat gives "P12.dat". If GetFileName throws, the full
                // path is kept.
                string lRep = cPPLMain.ReportingLoadedPolePath;
                try
                {
                    lRep = Path.GetFileName(lRep);
                }
                catch 
                { 
                }

                cCurrentReportItems = new ReportItems(cPPLMain.CurrentPoleLoadInfo, cPPLMain, lRep);
                cReportItemsPoleLoadInfo = cPPLMain.CurrentPoleLoadInfo;
            }
        }

        /// <summary>
        /// Runs when the form loads. It lays out the viewer, warns when no templates were found,
        /// rewrites the templates after a schema change and, when asked, selects the default
        /// report.
        /// </summary>
        private void PPLReportsForm_Load(object sender, EventArgs e)
        {
            // Calling the resize handler directly places the viewer below the tool strip before
            // anything is rendered.
            PPLReportsForm_SizeChanged(this, new EventArgs());
            // cReportDefinitions was filled by BuildReportsList in the constructor. An empty
            // dictionary means that neither report folder held an .rdlc file or could be read.
            if (cReportDefinitions.Count < 1)
            {
                PPLMessageBox.Show("No report definitions were found.  Please check your installation.", "No Reports.");
            }

            // A ReportItems built without a pole is used only to read the current schema CRC. When
            // it differs from the CRC stored in the registry and a pole is loaded (its report items
            // supply the schema), all templates are rewritten and the new CRC is saved. An absent
            // value reads as 0.
            ReportItems rep = new ReportItems(null, cPPLMain, "CRC");
            int lCRC = rep.cCRC;
            string subkeyname = PPLMain.cRegistryBase + "Reporting";
            string fieldname = "SchemaCRC";
            // A missing key is created here, so the reopen below always finds a key.
            RegistryKey k = Registry.CurrentUser.OpenSubKey(subkeyname);
            if (k == null)
            { k = Registry.CurrentUser.CreateSubKey(subkeyname); }
            int def = 0;
            // The first handle is closed and the key opened again; the value is read from this
            // read-only handle.
            k.Close();
            k = Registry.CurrentUser.OpenSubKey(subkeyname);
            // GetValue returns the boxed default 0 when the value is absent. The round trip
            // through ToString and Convert.ToInt32 also accepts a value stored as text, such as
            // "12345".
            int olcrc = System.Convert.ToInt32(k.GetValue(fieldname,def).ToString());
            k.Close();
            // Templates are rewritten only when report items exist, and the CRC is stored only
            // after that rewrite. A schema change seen without a pole is therefore handled on a
            // later Load.
            if ((olcrc != lCRC) && (cCurrentReportItems != null))
            {
                UpdateAllRDLC();
                k = Registry.CurrentUser.CreateSubKey(subkeyname);
                k.SetValue(fieldname,lCRC);
                k.Close();
            }

            // Local reports need these flags to show images referenced by URL, as the chart
            // parameters are.
            this.reportViewer1.LocalReport.EnableExternalImages = true;
            this.reportViewer1.LocalReport.EnableHyperlinks = true;

            // Refreshes with whatever report is set. Any failure, such as no report path being set
            // yet, is ignored.
            try
            {
                this.reportViewer1.RefreshReport();
            }
            catch
            {
            }

            // Setting SelectedIndex raises comboBox_SelectedIndexChanged, which renders the chosen
            // report.
            if (cLoadDefaultReport)
            {
                try
                {
                    subkeyname = PPLMain.cRegistryBase + "Reporting";
                    fieldname = "DefaultReportName";
                    k = Registry.CurrentUser.OpenSubKey(subkeyname);
                    if (k != null)
                    {
                        object defvalue = k.GetValue(fieldname);
                        if (defvalue != null)
                        {
                            string defname = defvalue.ToString();
                            // IndexOf returns -1 when the saved name is no longer in the list.
                            // That value clears the selection, so nothing is rendered.
                            reportComboBox.SelectedIndex = reportComboBox.Items.IndexOf(defname);
                            k.Close();
                        }
                        else
                        {
                            // With no saved default the first report is chosen. If the list is
                            // empty the assignment throws, the catch below tries once more, and
                            // the second failure is ignored.
                            reportComboBox.SelectedIndex = 0;
                        }
                    }
                }
                catch
                {
                    try
                    {
                        reportComboBox.SelectedIndex = 0;
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Returns the folder for user templates: the ReportsPath registry value when present, else
        /// the common user app data folder plus cReportsPath. When the Reporting key is absent, the
        /// default is returned without creating the key.
        /// </summary>
        private string UserReportsPath()
        {
            string defpath = cPPLMain.GetFolderPath(PPLMain.PPLFolder.UserCommonAppData) + cReportsPath;
            string subkeyname = PPLMain.cRegistryBase + "Reporting";
            string fieldname = "ReportsPath";
            RegistryKey k = Registry.CurrentUser.OpenSubKey(subkeyname);
            if (k == null)
            { return defpath; }
            else
            {
                return k.GetValue(fieldname, defpath).ToString();
            }
        }
        /// <summary>
        /// Maps Excel template names (file names without extension) to full paths. The user folder
        /// is searched first, so a user file hides an application file of the same name. An
        /// unreadable folder is skipped, and the duplicate warning appears at most once per call.
        /// </summary>
        public Dictionary<string,string> GetAvailableExcelReports()
        {
            bool once = true;
            Dictionary<string,string> ret  = new Dictionary<string,string>();
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    string reportspath = string.Empty;
                    if (i == 0)
                    { reportspath = UserReportsPath(); }
                    else
                    { reportspath = cPPLMain.GetFolderPath(PPLMain.PPLFolder.ApplicationData) + cReportsPath; }
                    string ext = "XLSX";
                    // The extension test ignores case, so "Costs.xlsx" and "COSTS.XLSX" both
                    // match.
                    string[] files = Array.FindAll(Directory.GetFiles(reportspath), f => f.EndsWith("." + ext, StringComparison.OrdinalIgnoreCase));
                    foreach (string file in files)
                    {
                        string rname = Path.GetFileNameWithoutExtension(file);
                        if (!ret.ContainsKey(rname))
                        {
                            ret.Add(rname, file);
                        }
                        else if (once)
                        {
                            once = false;
                            PPLMessageBox.Show("Duplicate report name: \"" + rname + "\".  The user or XLSX version is not available.", "Duplicate");
                        }
                    }
                }
                catch
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// Clears and refills both cReportDefinitions and the combo box from the two report
        /// folders. The user folder is read first, so a user template hides an application template
        /// of the same name.
        /// </summary>
        private void BuildReportsList()
        {
            cReportDefinitions.Clear();
            this.reportComboBox.Items.Clear();
            // i == 0 reads the user folder and i == 1 the application folder. A failure in one
            // folder, such as a missing directory, skips the rest of that folder only.
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    string reportspath = string.Empty;
                    if (i == 0)
                    { reportspath = UserReportsPath(); }
                    else
                    { reportspath = cPPLMain.GetFolderPath(PPLMain.PPLFolder.ApplicationData) + cReportsPath; }
                    // The dialogs write *.rdlc: the extension matches in any case, also where file patterns
                    // are case-sensitive.
                    string[] files = Array.FindAll(Directory.GetFiles(reportspath), f => f.EndsWith(".RDLC", StringComparison.OrdinalIgnoreCase));
                    foreach (string file in files)
                    {
                        string rname = Path.GetFileNameWithoutExtension(file);
                        // The first file seen for a name wins; later ones are left out of both the
                        // dictionary and the combo box.
                        if (!cReportDefinitions.ContainsKey(rname))
                        {
                            this.cReportDefinitions.Add(rname, file);
                            this.reportComboBox.Items.Add(rname);
                        }
                        else if (cWarnDuplicates)
                        {
                            cWarnDuplicates = false;
                            PPLMessageBox.Show("Duplicate report name: \"" + rname + "\".  The user or XLSX version is not available.", "Duplicate");
                        }
                    }
                }
                catch
                {
                }
            }
            
        }
        /// <summary>
        /// Prints the report to a stream.
        /// </summary>
        /// <param name="pReport">The name of a defined report</param>
        /// <param name="pStreams">The list that receives the rendered streams</param>
        public void PrintReportToStream(string pReport,ref List<System.IO.Stream> pStreams)
        {
            // Stored first, so that CreateStream, which the renderer calls inside Export, appends
            // each page's stream to the caller's list.
            this.cStreamCollection = pStreams;
            // Without a loaded pole nothing is rendered and pStreams is left unchanged.
            if (cPPLMain.CurrentPoleLoadInfo == null) return;
            // An undefined report name throws KeyNotFoundException here, before anything is
            // rendered.
            string repDef = cReportDefinitions[pReport];
            // The name argument is the combo box text; only the template path found for pReport
            // decides what is rendered.
            CreateReport(cPPLMain.CurrentPoleLoadInfo, this.reportComboBox.Text, repDef);
            Export(reportViewer1.LocalReport);            
        }

        /// <summary>
        /// Returns the report viewer control.
        /// </summary>
        public ReportViewer ReportViewerControl
        {
            get { return this.reportViewer1; }
        }

        /// <summary>
        /// Prints the report to a PDF file.
        /// </summary>
        /// <param name="pReport">The name of a defined report</param>
        /// <param name="pPathToOutputPDF">Path to write the PDF output</param>
        public void PrintReportToFile(string pReport, string pPathToOutputPDF)
        {
            // Returns without writing anything when no pole is loaded. A report name not in
            // cReportDefinitions throws KeyNotFoundException.
            if (cPPLMain.CurrentPoleLoadInfo == null) return;
            string repDef = cReportDefinitions[pReport];
            CreateReport(cPPLMain.CurrentPoleLoadInfo, this.reportComboBox.Text, repDef);
            Warning[] lWarnings;
            string[] lStreamids;
            string lmt, lenc, lext;
            // Null device info leaves the page size and margins to the template.
            byte[] bytes = this.reportViewer1.LocalReport.Render("PDF", null, out lmt, out lenc, out lext, out lStreamids, out lWarnings);
            // FileMode.Create overwrites an existing file at that path.
            using (FileStream fs = new FileStream(pPathToOutputPDF, FileMode.Create))
            {
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
                fs.Dispose();
            }
        }

        // Routine to provide to the report renderer, in order to
        //    save an image for each page of the report.
        private Stream CreateStream(string name, string fileNameExtension, Encoding encoding,
           string mimeType, bool willSeek)
        {
            // From here on the memory stream belongs to the caller's list; nothing in this form
            // disposes it.
            Stream stream = new MemoryStream();
            this.cStreamCollection.Add(stream);
            return stream;
        }

        // Export the given report as an EMF (Enhanced Metafile) file.
        private void Export(LocalReport report)
        {
            // The device info sets landscape letter pages, 11 by 8.5 inches, with quarter-inch
            // margins.
            string reportSize = "<DeviceInfo>" +
            "  <OutputFormat>EMF</OutputFormat>" + "  <PageWidth>11in</PageWidth>" +
            "  <PageHeight>8.5in</PageHeight>" + "  <MarginTop>0.25in</MarginTop>" +
            "  <MarginLeft>0.25in</MarginLeft>" + "  <MarginRight>0.25in</MarginRight>" +
            "  <MarginBottom>0.25in</MarginBottom>" + "</DeviceInfo>";
            Warning[] warnings;
            // The "Image" renderer calls CreateStream once per page, so each page arrives as a
            // separate EMF stream.
            report.Render("Image", reportSize, CreateStream, out warnings);
        }
        /// <summary>
        /// Fills the client area below the tool strip with the viewer, leaving a one-pixel gap.
        /// With a 997×659 client area and a 25-pixel strip, the viewer sits at top 26 with height
        /// 633.
        /// </summary>
        private void PPLReportsForm_SizeChanged(Object sender, EventArgs e)
        {
            System.Drawing.Rectangle r = this.ClientRectangle;
            r.Y += toolStrip1.Height + 1;
            r.Height -= toolStrip1.Height + 1;
            this.reportViewer1.Left = r.X;
            this.reportViewer1.Top = r.Y;
            this.reportViewer1.Height = r.Height;
            this.reportViewer1.Width = r.Width;
        }

        /// <summary>
        /// Renders the selected report, but only when a pole and at least one load case exist. The
        /// index check skips -1, which is the value after the selection is cleared.
        /// </summary>
        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cPPLMain.GetPole() == null) return;
            if (cPPLMain.toolStripComboBoxActiveLoadCase.Items.Count < 1) return;
            if ((reportComboBox.SelectedIndex > -1) &&
                (reportComboBox.SelectedIndex < this.reportComboBox.Items.Count))
            {
                // The combo text is always a key of cReportDefinitions, because BuildReportsList
                // fills both together.
                string repDef = cReportDefinitions[reportComboBox.Text];
                this.fileDropDownButton.Visible = true;
                this.toolStripLabel3.Visible = true;
                this.toolStripComboZoom.Visible = true;

                this.reportViewer1.Visible = true;
                CreateReport(cPPLMain.CurrentPoleLoadInfo, this.reportComboBox.Text, repDef);
            }
        }


        /// <summary>
        /// Replaces pImagePath with a 600×600 JPEG showing pMessage in dark red italic text,
        /// centred horizontally on x = 300 with its top at y = 300. A picture that could not be
        /// prepared then shows the reason in the report. All errors are swallowed.
        /// </summary>
        private void ErrorImage(string pImagePath, string pMessage)
        {
            try
            {
                PPLMain.FileDelete(pImagePath);
            }
            catch
            {
            }

            try
            {
                using (Bitmap err = new Bitmap(600, 600, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(err))
                    {
                        g.FillRectangle(Brushes.WhiteSmoke, 0, 0, 600, 600);
                        StringFormat sf = new StringFormat();
                        sf.Alignment = StringAlignment.Center;
                        System.Drawing.Font lFont = new System.Drawing.Font("arial", 18, FontStyle.Italic);
                        g.DrawString(pMessage, lFont, Brushes.DarkRed, 300, 300, sf);
                        lFont.Dispose();
                        sf.Dispose();

                        try
                        {
                            PPLMain.FileDelete(pImagePath);
                        }
                        catch
                        {
                        }

                        err.Save(pImagePath, ImageFormat.Jpeg);
                        g.Dispose();
                    }
                    err.Dispose();
                }
                // Forces a collection and waits for pending finalizers before returning.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Interactive form of the call: not silent, with the template-update offer enabled.
        /// </summary>
        public void CreateReport(PoleLoadInfo pPoleLoadInfo, string pReportName, string pRDLpath)
        {
            CreateReport(pPoleLoadInfo, pReportName, pRDLpath, false, true);
        }
        /// <summary>
        /// Renders pRDLpath in the viewer. The template is first scanned for the images and charts
        /// it uses, those images are written to disk, then the data tables and parameters are
        /// bound. A rendering error is reported in a message box. pSilent skips showing the 3D view
        /// and the retry after a template update; pAutoCorrect controls whether that update is
        /// offered.
        /// </summary>
        public void CreateReport(PoleLoadInfo pPoleLoadInfo, string pReportName, string pRDLpath, bool pSilent,bool pAutoCorrect=true)
        {
            cRenderingComplete = false;
            // Chart keys named in the template: the text between "Parameters!Chart_" and ".Value"
            // on each line, e.g. "=Parameters!Chart_SideView.Value" gives "SideView".
            System.Collections.Specialized.StringCollection lRequiredChartKeys = new System.Collections.Specialized.StringCollection();
            bool lFoundRequiredCapacityMeter = false;
            bool lFoundImagePath = false;
            string str;

            try
            {

            // Any failure while reading, including an unreadable file, ends the scan with whatever
            // was found so far, and rendering continues.
            using (StreamReader lreadRDLC = new StreamReader(pRDLpath))
            {
                str = lreadRDLC.ReadLine(); 
                while (str != null)
                {
                    if (str.Contains("Parameters!Chart_CapacityMeter"))
                    {
                        lFoundRequiredCapacityMeter = true;
                    }
                    if (str.Contains("Fields!ImagePath"))
                    {
                        lFoundImagePath = true;
                    }
                    // Only the first reference on a line is recorded. On a line where ".Value"
                    // does not follow, Substring throws and the catch below ends the scan.
                    if (str.Contains("Parameters!Chart_"))
                    {
                        str = str.Substring(str.IndexOf("Parameters!Chart_") + "Parameters!Chart_".Length);
                        str = str.Substring(0, str.IndexOf(".Value"));
                        lRequiredChartKeys.Add(str);
                    }
                    str = lreadRDLC.ReadLine();
                }
                lreadRDLC.Close();
            }

            }
            catch
            { }
            try
            {
            // Pole images are prepared only when the template has an ImagePath field. Each image
            // with both a source path and a reporting path is scaled, rotated and saved as JPEG to
            // the reporting path.
            if (lFoundImagePath)
            {
           // Images come from pPoleLoadInfo, while the data tables below come from the current
           // pole in cPPLMain.
           foreach (PPLPole.PoleImageSet.PoleImage poleImage in pPoleLoadInfo.cPole.cImages.cImages)
           {
                if ((poleImage.cImagePath != string.Empty) && (poleImage.cReportingImagePath != string.Empty))
                {
                    try
                    {
                        // The old reporting image is removed first, so a failed attempt does not
                        // leave the previous picture in place. The copy or ErrorImage below fills
                        // the path instead.
                        PPLMain.FileDelete(poleImage.cReportingImagePath);
                    }
                    catch { }
                    try
                    {
                        CorvusImageData lImageData = new CorvusImageData();
                        lImageData.cImagePath = poleImage.cImagePath;
                        lImageData.LoadCalibrationPoints();
                        // The calibration data gives the rotation in degrees. Only 90, 180 and 270
                        // turn the image; any other value leaves it as it is.
                        int lrotation = (int)lImageData.GetRotation();

                        try
                        {
                            using (Bitmap lBitmap = CorvusBitmap.FromFile(poleImage.cImagePath))
                        {
                                int lw = lBitmap.Width;
                                int lh = lBitmap.Height;
                                // The longer side is scaled to 640 pixels, and small images are
                                // enlarged too. 3200×2400 becomes 640×480 (scale 0.2), and 320×240
                                // also becomes 640×480 (scale 2.0).
                                double lscale = 640.0 / Math.Max(lw, lh);
                                lw = (int)(lw * lscale);
                                lh = (int)(lh * lscale);
                            
                                using (Bitmap lScaled = new Bitmap(lw, lh))
                                {
                                    using (Graphics lg = Graphics.FromImage(lScaled))
                                    {
                                        lg.DrawImage(lBitmap, 0, 0, lw, lh);
                                    }
                           
                                    // Rotation is applied after scaling, so a 640×480 image turned
                                    // by 90 degrees is saved as 480×640.
                                    switch (lrotation)
                                    {
                                        case 90:
                                            lScaled.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                            lScaled.Save(poleImage.cReportingImagePath, ImageFormat.Jpeg);
                                                break;
                                        case 180:
                                                lScaled.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                                lScaled.Save(poleImage.cReportingImagePath, ImageFormat.Jpeg);
                                                break;
                                        case 270:
                                                lScaled.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                                lScaled.Save(poleImage.cReportingImagePath, ImageFormat.Jpeg);
                                                break;
                                        default:
                                                lScaled.RotateFlip(RotateFlipType.RotateNoneFlipNone);
                                                lScaled.Save(poleImage.cReportingImagePath, ImageFormat.Jpeg);
                                                break;
                                        }
                                    lScaled.Dispose();
                                }
                                lBitmap.Dispose();
                            }
                            GC.Collect();
                        GC.WaitForPendingFinalizers();
                        }
                        catch
                        {
                            // If decoding, scaling or saving fails, the untouched source file is
                            // copied over the reporting path. If that copy fails too, ErrorImage
                            // writes a picture of the error message.
                            try
                            {
                                System.IO.File.Copy(poleImage.cImagePath, poleImage.cReportingImagePath, true);
                            }
                            catch (Exception ex)
                            {
                                ErrorImage(poleImage.cReportingImagePath, ex.Message);
                            }
                        }

                    }
                    catch
                    {
                        // Failures before any drawing, such as reading the calibration points,
                        // fall back the same way.
                        try
                        {
                            System.IO.File.Copy(poleImage.cImagePath, poleImage.cReportingImagePath, true);
                        }
                        catch (Exception ex)
                        {
                            ErrorImage(poleImage.cReportingImagePath, ex.Message);
                        }
                    }
                }

           }

            }
            }
            catch
            { }
            // Reset returns the viewer to its default state, so the image and hyperlink flags are
            // set again and the data sources are cleared before the new report is bound.
            this.reportViewer1.Reset();
            this.reportViewer1.LocalReport.EnableExternalImages = true;
            this.reportViewer1.LocalReport.EnableHyperlinks = true;

            this.reportViewer1.LocalReport.DataSources.Clear();

                // Report items are rebuilt only when the loaded pole changed since they were built or
                // none exist yet. They are always built from cPPLMain.CurrentPoleLoadInfo, whatever
                // pPoleLoadInfo is.
                if ((cReportItemsPoleLoadInfo != cPPLMain.CurrentPoleLoadInfo)
                    || (cCurrentReportItems == null))
                {
                    string lRep = cPPLMain.ReportingLoadedPolePath;
                    try
                    {
                        lRep = Path.GetFileName(lRep);
                    }
                    catch 
                    { }

                    cCurrentReportItems = new ReportItems(cPPLMain.CurrentPoleLoadInfo, cPPLMain, lRep);
                    cReportItemsPoleLoadInfo = cPPLMain.CurrentPoleLoadInfo;
                }

            // Each table of the snapshot is bound under its own name. The template's DataSet names
            // find their data through these table names, which are the names
            // WriteDataSetDefinitions writes.
            foreach (DataTable lTable in cCurrentReportItems.cDataSet.Tables)
            {
                string DSName = lTable.TableName;
                Microsoft.Reporting.WinForms.ReportDataSource lReportDataSource = new Microsoft.Reporting.WinForms.ReportDataSource(DSName, lTable);
                this.reportViewer1.LocalReport.DataSources.Add(lReportDataSource);
            }



            this.reportViewer1.LocalReport.ReportPath = pRDLpath;

            this.reportViewer1.LocalReport.EnableExternalImages = true;
            this.reportViewer1.LocalReport.EnableHyperlinks = true;

            List<ReportParameter> pList = new List<ReportParameter>();
           
            // Every public instance property of cReportParameters becomes a parameter with the
            // property's name and its ToString value, so each property needs a non-null value. The
            // template must declare each name; WriteParameterDefinitions does.
            System.Reflection.PropertyInfo[] lprops = cCurrentReportItems.cReportParameters.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.SetProperty);
            foreach (var lp in lprops)
            {
                string pname = lp.Name;
                object pvalue = lp.GetValue(cCurrentReportItems.cReportParameters, null);
                ReportParameter lrp = new ReportParameter(pname, pvalue.ToString());
                pList.Add(lrp);
            }


            // The meter image is written only when the template uses it, but
            // WriteParameterDefinitions always declares Chart_CapacityMeter.
            if (lFoundRequiredCapacityMeter)
            {
                string pname = "Chart_CapacityMeter";
                string pvalue = Path.GetTempPath() + "OCalc_CapacityMeter.png";
                cPPLMain.cCapReport.SaveMeterImage(pvalue);
                ReportParameter lrp = new ReportParameter(pname, "file:///" + pvalue.Replace(@"\", @"/").Trim());
                pList.Add(lrp);
            }
            // A parameter is added for every chart type, so every declared Chart_ parameter has a
            // value. The chart image itself is drawn only for keys found in the template.
            foreach (PPLChartsForm.CHART_TYPE val in Enum.GetValues(typeof(PPLChartsForm.CHART_TYPE)))
            {
                // The key is the enum name with spaces and commas turned into underscores, the
                // same rule WriteParameterDefinitions uses.
                string tvs = val.ToString().Trim().Replace(' ', '_').Replace(',', '_');
                string pvaluepath = Path.GetTempPath() + "OCalc_" + tvs + ".png";
                
                string pname = "Chart_" + tvs;
                ReportParameter lrp = new ReportParameter(pname, "file:///" + pvaluepath.Replace(@"\", @"/").Trim());
                pList.Add(lrp);
                if (lRequiredChartKeys.Contains(tvs))
                {
                    // The chart is drawn for the load case selected in the main window, using the
                    // current pole's environment.
                    using (PPLChartsForm frm = new PPLChartsForm(cPPLMain.GetPole(), cPPLMain.CurrentPoleLoadInfo, cPPLMain.toolStripComboBoxActiveLoadCase.SelectedIndex, cPPLMain, false))
                    {
                        using (Image img = frm.GetChartAsImage(cPPLMain.CurrentPoleLoadInfo.cLAC.cEnvironment, val))
                        {
                            try
                            {
                                PPLMain.FileDelete(pvaluepath);
                            }
                            catch { }
                            try
                            {
                                // A failed save is ignored. The report then finds no file at that
                                // path, because the old one was deleted above.
                                img.Save(pvaluepath, ImageFormat.Png);
                            }
                            catch { }
                        }
                    }
                }

            }
            // The side view and overview are not chart types, so they are handled separately under
            // fixed keys.
            string tvs1 = "SideView";
            string pvaluepath1 = Path.GetTempPath() + "OCalc_" + tvs1 + ".png";
            string pname1 = "Chart_" + tvs1;
            ReportParameter lrp1 = new ReportParameter(pname1, "file:///" + pvaluepath1.Replace(@"\", @"/").Trim());
            pList.Add(lrp1);
            if (lRequiredChartKeys.Contains(tvs1))
            {
                using (PoleSideView lview = new PoleSideView())
                {
                    lview.cPPLMain = cPPLMain;

                    // The side view is fitted into a 240×480 frame and drawn to a bitmap of the
                    // same size.
                    RectangleF r = new RectangleF(0, 0, 240, 480);
                    lview.SceneToRender = cPPLMain.cCurrentGroundlineElement;
                    lview.ZoomToFitRect(r);
                    using (Bitmap img = new Bitmap((int)r.Width, (int)r.Height))
                    {

                        using (Graphics g = Graphics.FromImage(img))
                        {

                            lview.DrawAll(r, g, false);

                            try
                            {
                                PPLMain.FileDelete(pvaluepath1);
                            }
                            catch { }

                            try
                            {
                                img.Save(pvaluepath1, ImageFormat.Png);
                            }
                            catch { }
                        }
                    }
                }

            }

            string tvs2 = "Overview";
            string pvaluepath2 = Path.GetTempPath() + "OCalc_" + tvs2 + ".png";
            string pname2 = "Chart_" + tvs2;
            ReportParameter lrp2 = new ReportParameter(pname2, "file:///" + pvaluepath2.Replace(@"\", @"/").Trim());
            pList.Add(lrp2);
            if (lRequiredChartKeys.Contains(tvs2))
            {
                try
                {
                    PPLMain.FileDelete(pvaluepath2);
                }
                catch { }
                try
                {
                    // Unless silent, the 3D view is shown and pending messages are processed so it
                    // is on screen before it is saved at 480×480. The reports form is then shown
                    // again.
                    if (!pSilent)
                    {
                        cPPLMain.c3DView.Show();
                        Application.DoEvents();
                    }
                    cPPLMain.c3DView.SaveToFile(pvaluepath2, string.Empty,new Size(480,480));
                    if (!pSilent)
                    {
                        cPPLMain.cReports.Show();
                        Application.DoEvents();
                    }
                }
                catch { }
            }

            // Changes the process's current directory to the temp folder, so relative paths
            // resolved during rendering start there.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            try
            {
                // SetParameters throws when a parameter name is not declared in the template; the
                // catch below then offers to rewrite the templates.
                this.reportViewer1.LocalReport.SetParameters(pList.ToArray());
                this.reportViewer1.LocalReport.GetDefaultPageSettings();
                this.reportViewer1.RefreshReport();
            }
            catch(Exception ex)
            {
                // The message lists the outer exception and then each inner one, separated by
                // blank lines.
                string error = "Reporting error:\n\n" + ex.Message;
                Exception ex1 = ex.InnerException;
                while (ex1 != null)
                {
                    error += "\n\n" + ex1.Message;
                    ex1 = ex1.InnerException;
                }
                // A ReportViewerException with an inner exception is treated as a template that no
                // longer matches the schema. With pAutoCorrect set, the user is asked about
                // updating instead of being shown the error text.
                if ((ex is ReportViewerException) && (ex.InnerException != null) && (pAutoCorrect))
                {
                    string msg = "There was a problem displaying the selected report.  This can happen if you have updated your version of O-Calc® Pro and you are trying to use an existing legacy report.  \r\n\r\n"
                        + "O-Calc® Pro can try to fix this for you by updating the report templates.  \r\n\r\n"
                        + "If you update the templates and still have this problem please contact your I.T. department or O-Calc® Pro support.\r\n\r\n" + "Would you like to try and update the report templates now?\r\n";
                    if (PPLMessageBox.Show(msg, "Report Templates",MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // When silent, nothing is updated even after Yes. Otherwise all templates
                        // are rewritten and the same report is rendered again; the retry passes
                        // pAutoCorrect as true, so a repeated failure asks again.
                        if (!pSilent)
                        {
                            updateReportTemplatesToolStripMenuItem_Click(this, new EventArgs());
                            CreateReport(pPoleLoadInfo, pReportName, pRDLpath, false, true);
                        }
                    }
                    return;
                }
                PPLMessageBox.Show(error, "Reporting");
                return;
            }
            reportViewer1.ZoomPercent = 100;
        }

        /// <summary>
        /// Writes a DataSets block with one DataSet per table of the snapshot and one Field per
        /// column, typed by its .NET type name such as System.Double. Every query names the data
        /// source PPL and has an empty command.
        /// </summary>
        private void WriteDataSetDefinitions(StreamWriter sw)
        {
            sw.WriteLine("  <DataSets>");
            foreach (DataTable lTable in cCurrentReportItems.cDataSet.Tables)
            {
                sw.WriteLine("    <DataSet Name=\"" + lTable.TableName + "\">");
                sw.WriteLine("      <Fields>");
                foreach (DataColumn column in lTable.Columns)
                {
                    sw.WriteLine("              <Field Name=\"" + column.ColumnName + "\">");
                    sw.WriteLine("                <DataField>" + column.ColumnName + "</DataField>");
                    sw.WriteLine("          <rd:TypeName>" + column.DataType.ToString() + "</rd:TypeName>");
                    sw.WriteLine("        </Field>");
                }
                sw.WriteLine("      </Fields>");
                sw.WriteLine("      <Query>");
                sw.WriteLine("        <DataSourceName>PPL</DataSourceName>");
                sw.WriteLine("        <CommandText />");
                sw.WriteLine("        <rd:UseGenericDesigner>true</rd:UseGenericDesigner>");
                sw.WriteLine("      </Query>");
                sw.WriteLine("    </DataSet>");
            }
            sw.WriteLine("  </DataSets>");
        }

        /// <summary>
        /// Writes one ReportParameter whose default is val. Double and float are declared Float,
        /// int and short Integer, and anything else String, with a bool written as "True" or
        /// "False". For example, a double 2.5 gives DataType Float and a value of 2.5 formatted by
        /// the current culture. The value is XML-escaped.
        /// </summary>
        private void WriteParameterDefinition(StreamWriter sw, string name, Object val)
        {
            string val_type = "String";
            if ((val is double) || (val is float))
            {
                val_type = "Float";
            }
            else if ((val is int) || (val is short))
            {
                val_type = "Integer";
            }
            else if (val is bool)
            {
                val = val.ToString();
            }

            sw.WriteLine("    <ReportParameter Name=\"" + name + "\">");
            sw.WriteLine("      <DataType>" + val_type + "</DataType>");
            sw.WriteLine("      <AllowBlank>true</AllowBlank>");
            sw.WriteLine("      <DefaultValue>");
            sw.WriteLine("        <Values>");
            sw.WriteLine("          <Value>" + PPLGridModel.Attribute.XML_Escape(val.ToString()) + "</Value>");
            sw.WriteLine("        </Values>");
            sw.WriteLine("      </DefaultValue>");
            sw.WriteLine("      <Prompt>" + name + "</Prompt>");
            sw.WriteLine("    </ReportParameter>");
        }

        /// <summary>
        /// Writes the ReportParameters block. First come all properties of cReportParameters in
        /// name order, then the Chart_ parameters for each chart type plus SideView, Overview and
        /// CapacityMeter, also sorted. These are the names CreateReport sets, so a template
        /// rewritten here declares every parameter it is given.
        /// </summary>
        private void WriteParameterDefinitions(StreamWriter sw)
        {
            sw.WriteLine("  <ReportParameters>");

            //store them alphabetically
            SortedList<string, System.Reflection.PropertyInfo> SortedParams = new SortedList<string, System.Reflection.PropertyInfo>();
            foreach (var ld in cCurrentReportItems.cReportParameters.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance |System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.SetProperty))
            {
                SortedParams.Add(ld.Name, ld);
            }

            foreach (KeyValuePair<string, System.Reflection.PropertyInfo> item in SortedParams)
            {
                string name = item.Key;
                object val = item.Value.GetValue(cCurrentReportItems.cReportParameters, null);
                WriteParameterDefinition(sw, name, val);
            }

            List<string> keys = new List<string>();
            foreach (var chart_type in Enum.GetValues(typeof(PPLChartsForm.CHART_TYPE)))
            {
                string tvs = chart_type.ToString().Trim().Replace(' ', '_').Replace(',', '_');
                keys.Add(tvs);
            }
            keys.Add("SideView");
            keys.Add("Overview");
            keys.Add("CapacityMeter");

            keys.Sort();
            foreach (string name in keys)
            {
                // Each default value is the same file URL that CreateReport passes for that key.
                string val_path = Path.GetTempPath() + "OCalc_" + name + ".png";
                string val_name = "Chart_" + name;
                string val = "file:///" + val_path.Replace(@"\", @"/").Trim();
                WriteParameterDefinition(sw, val_name, val);

            }

            sw.WriteLine("  </ReportParameters>");
        }
        

        private void editOrCreateExcelTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditOrCreateExcelTemplate();
        }

        /// <summary>
        /// Lets the user pick an existing .xlsx in the user reports folder, or type a new name
        /// there since CheckFileExists is off, and passes the path to ExcelHelper.EditOrCreate.
        /// Errors are shown in a message box, not thrown.
        /// </summary>
        public void EditOrCreateExcelTemplate()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Excel Report Template (.xlsx)|*.xlsx";
            ofd.Title = "Create or Edit Excel Report Template";
            ofd.InitialDirectory = UserReportsPath();
            ofd.CheckFileExists = false;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                string foutpath = ofd.FileName;
                try
                {
                    ExcelHelper xlh = new ExcelHelper(cPPLMain);
                    xlh.EditOrCreate(foutpath);
                }
                catch (Exception ex)
                {
                    PPLMessageBox.Show("Error accessing Excel:" + ex.Message);
                }
            }
        }

        private void listExcelTokensToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ListExcelTokens();
        }

        /// <summary>
        /// Writes the reporting tokens of the current snapshot to ExcelTokens.txt in the temp
        /// folder, replacing any earlier copy, and opens the file through the shell. Does nothing
        /// without report items.
        /// </summary>
        public void ListExcelTokens()
        {
            if (this.cCurrentReportItems == null) return;
            string outfile = Path.GetTempPath() + "ExcelTokens.txt";
            try
            {
                System.IO.File.Delete(outfile);
            }
            catch
            {
            }
            using (StreamWriter lwrite = new StreamWriter(outfile))
            {
                this.cCurrentReportItems.BuildReportingTokensList(lwrite);
                lwrite.Close();
            }
            System.Diagnostics.Process.Start(outfile);
        }

        /// <summary>
        /// Saves a new template with an empty report body and the data sets and parameters of the
        /// current snapshot. It then opens the template in the configured editor and rebuilds the
        /// report list so the new report appears in the combo box.
        /// </summary>
        private void newReportTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Report Definition (.rdlc)|*.rdlc";
            sfd.Title = "Create Report";
            sfd.InitialDirectory = UserReportsPath();
            // The skeleton is written from the report items, so a pole must be loaded.
            if ((sfd.ShowDialog() == DialogResult.OK) && (cCurrentReportItems != null))
            {
                string filepath = sfd.FileName;
                try
                {
                    PPLMain.FileDelete(filepath);
                }
                catch { }
                using (StreamWriter sw = new StreamWriter(filepath))
                {
                    sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    // The skeleton uses the 2005 report definition namespace, an 8.5 by 11 inch
                    // interactive size and quarter-inch margins.
                    sw.WriteLine("<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\"" + " xmlns:rd=\"http://schemas.microsoft.com/SQLServer/reporting/reportdesigner\">");

                    sw.WriteLine("  <DataSources>");
                    sw.WriteLine("    <DataSource Name=\"" + cCurrentReportItems.cDataSet.DataSetName + "\">");
                    sw.WriteLine("      <ConnectionProperties>");
                    sw.WriteLine("        <DataProvider>SQL</DataProvider>");
                    sw.WriteLine("        <ConnectString />");
                    sw.WriteLine("      </ConnectionProperties>");
                    sw.WriteLine("    </DataSource>");
                    sw.WriteLine("  </DataSources>");
                    sw.WriteLine("  <InteractiveHeight>11in</InteractiveHeight>");
                    sw.WriteLine("  <rd:DrawGrid>true</rd:DrawGrid>");
                    sw.WriteLine("  <InteractiveWidth>8.5in</InteractiveWidth>");
                    sw.WriteLine("  <rd:SnapToGrid>true</rd:SnapToGrid>");
                    sw.WriteLine("  <RightMargin>0.25in</RightMargin>");
                    sw.WriteLine("  <LeftMargin>0.25in</LeftMargin>");
                    sw.WriteLine("  <BottomMargin>0.25in</BottomMargin>");
                    sw.WriteLine("  <TopMargin>0.25in</TopMargin>");

                    WriteDataSetDefinitions(sw);
                    WriteParameterDefinitions(sw);

                    sw.WriteLine("  <Width>8in</Width>");
                    sw.WriteLine("  <Body>");
                    sw.WriteLine("    <Height>10.5in</Height>");
                    sw.WriteLine("    <Style>");
                    sw.WriteLine("      <BackgroundColor>White</BackgroundColor>");
                    sw.WriteLine("    </Style>");
                    sw.WriteLine("  </Body>");
                    sw.WriteLine("  <Language>en-US</Language>");
                    sw.WriteLine("</Report>");
                }
                EditRDLC(filepath);
                BuildReportsList();
            }
        }

        /// <summary>
        /// Returns the editor executable stored under the Reporting key, or an empty string when
        /// the key or value is absent.
        /// </summary>
        public string GetRDLCEditorPath()
        {
            //CurrentUser
            string subkeyname = PPLMain.cRegistryBase + "Reporting";
            string fieldname = "RDLCEditor";
            RegistryKey k = Registry.CurrentUser.OpenSubKey(subkeyname);
            if (k == null)
            { return string.Empty; }
            return k.GetValue(fieldname, string.Empty).ToString();
        }
        /// <summary>
        /// Asks for a template and stores the chosen folder under ReportDefs as Last. It rewrites
        /// the template's data sets and parameters for the current schema and then opens it in the
        /// editor. Without report items nothing is rewritten or opened, but the folder is still
        /// saved.
        /// </summary>
        private void editReportTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.Filter = "Report Definition (.rdlc)|*.rdlc";
                    ofd.Title = "Edit Report Definition";

                    string subkeyname = PPLMain.cRegistryBase + "ReportDefs";
                    string fieldname = "Last";
                    RegistryKey k = Registry.CurrentUser.OpenSubKey(subkeyname);
                    if (k == null)
                    { k = Registry.CurrentUser.CreateSubKey(subkeyname); }
                    string def = this.UserReportsPath();
                    // The dialog starts in the last folder used, or in the user reports folder the
                    // first time.
                    ofd.InitialDirectory = k.GetValue(fieldname, def).ToString();


                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        k = Registry.CurrentUser.CreateSubKey(subkeyname);
                        k.SetValue(fieldname, Path.GetDirectoryName(ofd.FileName));
                        if (cCurrentReportItems != null)
                        {
                            UpdateRDLC(ofd.FileName);
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            EditRDLC(ofd.FileName);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                PPLMessageBox.Show("There was an error in the report edit process. \r\nMake sure you are not attempting to edit the \r\ncurrently displayed report and try again.\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Starts the configured editor with the template path in quotes. With no editor configured
        /// the file name is empty, Start throws, and the message tells the user to choose one.
        /// </summary>
        private void EditRDLC(string pFilePath)
        {
            try
            {
                System.Diagnostics.Process lProc = new System.Diagnostics.Process();
                lProc.StartInfo.UseShellExecute = true;
                lProc.StartInfo.FileName = this.GetRDLCEditorPath();
                lProc.StartInfo.Arguments = "\"" + pFilePath + "\"";
                lProc.Start();
            }
            catch (Exception ex)
            {
                PPLMessageBox.Show("Error opening .RDLC file : " + ex.Message + "\n\nInstall an RDLC editor then select it from the \"Options\" menu of the \"Reports\" form.", "Error");
            }
        }

        /// <summary>
        /// Rewrites one template for the current schema. Lines are copied to temp.rdlc in the temp
        /// folder, the DataSets and ReportParameters blocks are replaced by freshly generated ones,
        /// and the result replaces the original. Everything else, including the report body, is
        /// kept unchanged.
        /// </summary>
        public void UpdateRDLC(string pFilePath)
        {
            string str;
            string reppath = Path.GetTempPath() + "temp.rdlc";
            try
            {
                PPLMain.FileDelete(reppath);
            }
            catch
            {
            }
            using (StreamWriter lwriteRDLC = new StreamWriter(reppath))
            {
                using (StreamReader lreadRDLC = new StreamReader(pFilePath))
                {
                    str = lreadRDLC.ReadLine();
                    while (str != null)
                    {
                        // A block is recognised only when its opening tag stands alone on a line,
                        // in any case. The lines up to the matching closing tag, which must also
                        // stand alone, are skipped, and the closing tag is not copied because the
                        // generated block writes its own.
                        if (str.Trim().ToUpper() == "<DATASETS>")
                        {
                            while (str.Trim().ToUpper() != "</DATASETS>")
                            {
                                str = lreadRDLC.ReadLine();
                            }
                            WriteDataSetDefinitions(lwriteRDLC);
                        }
                        else if (str.Trim().ToUpper() == "<REPORTPARAMETERS>")
                        {
                            while (str.Trim().ToUpper() != "</REPORTPARAMETERS>")
                            {
                                str = lreadRDLC.ReadLine();
                            }
                            WriteParameterDefinitions(lwriteRDLC);
                        }
                        else
                        {
                            lwriteRDLC.WriteLine(str);
                        }
                        str = lreadRDLC.ReadLine();
                    }
                    lreadRDLC.Close();
                    lwriteRDLC.Close();
                }
            }
            // The original is deleted and the temp file moved into its place. If either step fails
            // the error is ignored, and the rewritten copy stays in temp.rdlc.
            try
            {
                PPLMain.FileDelete(pFilePath);
                System.IO.File.Move(reppath, pFilePath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the chosen executable as the RDLC editor under the Reporting key, creating the
        /// key when needed.
        /// </summary>
        private void rDLCEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "RDLC Editor (.exe)|*.exe";
                ofd.Title = "Report Definition Editor";
                string def = cPPLMain.GetFolderPath(PPLMain.PPLFolder.CommonFileLibrary);
                ofd.InitialDirectory = def;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    string subkeyname = PPLMain.cRegistryBase + "Reporting";
                    string fieldname = "RDLCEditor";

                    RegistryKey k = Registry.CurrentUser.CreateSubKey(subkeyname);
                    k.SetValue(fieldname, ofd.FileName);
                    PPLMessageBox.Show("RDLC Editor set to : " + ofd.FileName, "Editor Set");
                }
            }
        }

        /// <summary>
        /// In demo mode the print is cancelled and a message is shown instead.
        /// </summary>
        private void reportViewer1_Print(object sender, CancelEventArgs e)
        {
            if (PPLMain.cDemoPreventReportPrint)
            {
                e.Cancel = true;
                PPLMessageBox.Show("O-Calc® Pro cannot print reports in demonstration mode.","Demo");
            }
        }

        /// <summary>
        /// The same demo rule applies to exports from the viewer.
        /// </summary>
        private void reportViewer1_ReportExport(object sender, ReportExportEventArgs e)
        {
            if (PPLMain.cDemoPreventReportPrint)
            {
                e.Cancel = true;
                PPLMessageBox.Show("O-Calc® Pro cannot export reports in demonstration mode.", "Demo");
            }
        }

        private void updateReportTemplatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateAllRDLC();
            PPLMessageBox.Show("All reports updated to current schema.", "Updated");
        }

        /// <summary>
        /// Rewrites every .rdlc in the user folder and then in the application folder with
        /// UpdateRDLC. It needs report items, since the new blocks are generated from them. A
        /// failure stops only the rest of that folder.
        /// </summary>
        public void UpdateAllRDLC()
        {
            if (this.cCurrentReportItems == null) return;
            string ext = "RDLC";
            try
            {
                string reportspath = UserReportsPath();
                string[] files = Array.FindAll(Directory.GetFiles(reportspath), f => f.EndsWith("." + ext, StringComparison.OrdinalIgnoreCase));
                foreach (string file in files)
                {
                    UpdateRDLC(file);
                }
            }
            catch
            {
            }
            try
            {
                string reportspath = cPPLMain.GetFolderPath(PPLMain.PPLFolder.ApplicationData) + cReportsPath;
                string[] files = Array.FindAll(Directory.GetFiles(reportspath), f => f.EndsWith("." + ext, StringComparison.OrdinalIgnoreCase));
                foreach (string file in files)
                {
                    UpdateRDLC(file);
                }
            }
            catch
            {
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Applies a typed or chosen zoom. Text that is not an integer, and values outside 20 to
        /// 200, are ignored: "75" gives 75%, while "250" or "abc" leave the zoom unchanged.
        /// </summary>
        private void toolStripComboZoom_TextChanged(object sender, EventArgs e)
        {
            int zoom = 100;
            try
            {
                zoom = System.Convert.ToInt32(this.toolStripComboZoom.Text);
            }
            catch
            {
                return;
            }
            if (zoom < 20) return;
            if (zoom > 200) return;
            reportViewer1.ZoomPercent = zoom;
        }

        /// <summary>
        /// Keeps the zoom box matched when the viewer changes its zoom. Setting the text re-enters
        /// the handler above with the same value.
        /// </summary>
        private void reportViewer1_ZoomChange(object sender, ZoomChangeEventArgs e)
        {
            toolStripComboZoom.Text = reportViewer1.ZoomPercent.ToString();
        }

        /// <summary>
        /// Renders the currently loaded report to PoleReport.pdf in the temp folder, overwriting
        /// any earlier copy, and returns that path.
        /// </summary>
        private string ExportReport()
        {
            Microsoft.Reporting.WinForms.Warning[] warnings;
            string[] streamIds;
            string mimeType;
            string encoding;
            string filenameExtension;
            byte[] bytes = reportViewer1.LocalReport.Render("PDF", null, out mimeType, out encoding, out filenameExtension, out streamIds, out warnings);
            string path = Path.Combine(Path.GetTempPath(), "PoleReport.pdf");
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                fs.Write(bytes, 0, bytes.Length);
            }
            return path;
        }

        /// <summary>
        /// In demo mode nothing is exported. Otherwise the PDF is written and its path is given to
        /// the e-mail dialog as its primary file.
        /// </summary>
        private void emailThisReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (PPLMain.cDemoPreventPoleMail)
            {
                PPLMessageBox.Show("O-Calc® Pro cannot transmit a report in demonstration mode.", "Demo");
                return;
            }

            string lpath = ExportReport();
            using (PPLEmailPoleForm frm = new PPLEmailPoleForm(PPLEmailPoleForm.MODE.EMAIL_REPORT, string.Empty))
            {
                frm.cPrimaryFilePath = lpath;
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// True once the viewer has finished rendering the report started by the last CreateReport
        /// call.
        /// </summary>
        public bool RenderingComplete
        {
            get
            {
                return cRenderingComplete;
            }
        }

        /// <summary>
        /// The e-mail, print and page setup items start disabled and are enabled by the first
        /// completed render, unless demo mode forbids printing. Nothing in this form disables them
        /// again.
        /// </summary>
        private void reportViewer1_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            cRenderingComplete = true;
            if (!PPLMain.cDemoPreventReportPrint)
            {
                emailThisReportToolStripMenuItem.Enabled = true;
                printToolStripMenuItem.Enabled = true;
                pageSetupToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// Saves the form's location through PersistFormLocation when the form closes.
        /// </summary>
        private void PPLReportsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            PersistFormLocation r = new PersistFormLocation(this);
            r.SaveFormLocation();
        }

        private void rebuildReportsListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BuildReportsList();
        }

        private void pageSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            reportViewer1.PageSetupDialog();
        }

        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            reportViewer1.PrintDialog();
        }

        /// <summary>
        /// Saves the selected report name as DefaultReportName, which Load reads when the form is
        /// opened with pLoadDefaultReport. With nothing selected, SelectedItem is null, the
        /// exception is swallowed and nothing is saved.
        /// </summary>
        private void setCurrentReportAsDefaultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                string subkeyname = PPLMain.cRegistryBase + "Reporting";
                string fieldname = "DefaultReportName";
                RegistryKey k = Registry.CurrentUser.CreateSubKey(subkeyname);
                k.SetValue(fieldname, this.reportComboBox.SelectedItem.ToString());
                k.Close();
            }
            catch
            {
            }
        }
    }
}
