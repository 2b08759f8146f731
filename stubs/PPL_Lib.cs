// Stand-in for PPL_Lib, the library of the host program that loads this plug-in, which can't be
// had here. Only the members that the plug-in calls, plus the loading of a pole file (XML, see
// README.md) that the start example needs. The host's licence switches are kept as the host sets
// them without a licence: demonstration mode on, Excel reports not allowed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace PPL_Lib
{
    public enum REPORT_TYPE { STANDALONE }

    public abstract class ReportTemplate
    {
        public bool Filtered { get; set; }
        public abstract REPORT_TYPE Type { get; }
        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract bool IsApplicable(PPLMain pPPLMain, PPLPole pPole);
        public abstract bool IsApplicableForType(PPLMain.POLE_TYPE pType);
        public abstract void CreateReport(PPLMain pPPLMain, List<FileInfo> pSelectedFiles);
        public abstract void AddPole(PPLPole pPole, string pPoleName);
        public abstract MigraDoc.DocumentObjectModel.Document GetReport();
        public abstract void ShowReport(PPLMain pPPLMain, PPLPole pPole);
        public abstract void Reset();

        public bool IsMultipoleOrLatticeStructure(PPLPole pPole)
        {
            return (pPole.cStructure == "Multipole") || (pPole.cStructure == "Lattice");
        }
    }

    public class PPLPole
    {
        public class PoleImageSet
        {
            public class PoleImage
            {
                public string cImagePath = string.Empty;
                public string cReportingImagePath = string.Empty;
            }
            public List<PoleImage> cImages = new List<PoleImage>();
        }
        public string cName = string.Empty;
        public string cSpecies = string.Empty;
        public string cClass = string.Empty;
        public string cStructure = string.Empty;
        public double cLengthInFeet;
        public List<PPLLoadCase> cLoadCases = new List<PPLLoadCase>();
        public PoleImageSet cImages = new PoleImageSet();
    }

    public class PPLWoodPole : PPLPole { }

    public class PPLLoadCase
    {
        public string cName = string.Empty;
        public string cEnvironment = string.Empty;
        public double cCapacity;
    }

    public class PoleLoadInfo
    {
        public PPLPole cPole;
        public PPLLoadCase cLAC;
    }

    public class PPLMain
    {
        public enum POLE_TYPE { WOOD, STEEL }
        public enum PPLFolder { UserCommonAppData, ApplicationData, CommonFileLibrary }

        public static string cRegistryBase = @"Software\GalrovikPPL\";
        // The host's licence grants these; without one they stay so. Only a test's own call changes them.
        public static bool gAllowExcelReports = false;
        public static bool cDemoPreventReportPrint = true;
        public static bool cDemoPreventPoleMail = true;

        public PoleLoadInfo CurrentPoleLoadInfo;
        public string ReportingLoadedPolePath = string.Empty;
        public ToolStripComboBox toolStripComboBoxActiveLoadCase = new ToolStripComboBox();
        public PPLPole cCurrentGroundlineElement;
        public CapacityReport cCapReport;
        public PPL3DView c3DView;
        public Form cReports = new Form { Text = "Reports" };

        public PPLMain()
        {
            cCapReport = new CapacityReport(this);
            c3DView = new PPL3DView(this);
        }

        public static void FileDelete(string pPath)
        {
            if (File.Exists(pPath)) File.Delete(pPath);
        }

        public string GetFolderPath(PPLFolder pFolder)
        {
            switch (pFolder)
            {
                case PPLFolder.ApplicationData: return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
                case PPLFolder.UserCommonAppData: return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                default: return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
        }

        public PPLPole GetPole()
        {
            return (CurrentPoleLoadInfo == null) ? null : CurrentPoleLoadInfo.cPole;
        }

        /// <summary>
        /// Loads a pole file: the pole, its load cases (the first one active) and its photos, whose
        /// reporting copies go to the temp folder.
        /// </summary>
        public void LoadPole(string pPath)
        {
            XmlDocument lDoc = new XmlDocument();
            lDoc.Load(pPath);
            XmlElement lRoot = lDoc.DocumentElement;
            PPLPole lPole = (lRoot.GetAttribute("Type") == POLE_TYPE.WOOD.ToString()) ? new PPLWoodPole() : new PPLPole();
            lPole.cName = lRoot.GetAttribute("Name");
            lPole.cSpecies = lRoot.GetAttribute("Species");
            lPole.cClass = lRoot.GetAttribute("Class");
            lPole.cStructure = lRoot.GetAttribute("Structure");
            lPole.cLengthInFeet = double.Parse(lRoot.GetAttribute("LengthInFeet"), CultureInfo.InvariantCulture);
            toolStripComboBoxActiveLoadCase.Items.Clear();
            foreach (XmlElement lCase in lRoot.GetElementsByTagName("LoadCase"))
            {
                PPLLoadCase lLoadCase = new PPLLoadCase();
                lLoadCase.cName = lCase.GetAttribute("Name");
                lLoadCase.cEnvironment = lCase.GetAttribute("Environment");
                lLoadCase.cCapacity = double.Parse(lCase.GetAttribute("Capacity"), CultureInfo.InvariantCulture);
                lPole.cLoadCases.Add(lLoadCase);
                toolStripComboBoxActiveLoadCase.Items.Add(lLoadCase.cName);
            }
            foreach (XmlElement lPhoto in lRoot.GetElementsByTagName("Photo"))
            {
                PPLPole.PoleImageSet.PoleImage lImage = new PPLPole.PoleImageSet.PoleImage();
                lImage.cImagePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(pPath)), lPhoto.GetAttribute("Path")));
                lImage.cReportingImagePath = Path.GetTempPath() + "OCalc_Photo" + lPole.cImages.cImages.Count + ".jpg";
                lPole.cImages.cImages.Add(lImage);
            }
            CurrentPoleLoadInfo = new PoleLoadInfo();
            CurrentPoleLoadInfo.cPole = lPole;
            if (lPole.cLoadCases.Count > 0)
            {
                toolStripComboBoxActiveLoadCase.SelectedIndex = 0;
                CurrentPoleLoadInfo.cLAC = lPole.cLoadCases[0];
            }
            ReportingLoadedPolePath = Path.GetFullPath(pPath);
            cCurrentGroundlineElement = lPole;
        }

        /// <summary>
        /// Places a tool form where it stood when it last closed (see PersistFormLocation).
        /// </summary>
        public void SetToolFormPosition(Form pForm)
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(PersistFormLocation.KeyName(pForm)))
            {
                if (k == null)
                {
                    pForm.StartPosition = FormStartPosition.CenterScreen;
                    return;
                }
                int[] b = Array.ConvertAll(k.GetValue("Bounds").ToString().Split(','), int.Parse);
                pForm.Bounds = new Rectangle(b[0], b[1], b[2], b[3]);
            }
        }
    }

    public class PersistFormLocation
    {
        private Form cForm;

        public PersistFormLocation(Form pForm)
        {
            cForm = pForm;
        }

        public static string KeyName(Form pForm)
        {
            return PPLMain.cRegistryBase + @"FormLocations\" + pForm.Name;
        }

        public void SaveFormLocation()
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(KeyName(cForm)))
            {
                k.SetValue("Bounds", cForm.Left + "," + cForm.Top + "," + cForm.Width + "," + cForm.Height);
            }
        }
    }

    public class PPLGridModel
    {
        public class Attribute
        {
            public static string XML_Escape(string pText)
            {
                return System.Security.SecurityElement.Escape(pText);
            }
        }
    }

    /// <summary>
    /// The host's message box: a small dialog with the text, and OK or Yes and No.
    /// </summary>
    public class PPLMessageBox : Form
    {
        public static DialogResult Show(string pText)
        {
            return Show(pText, string.Empty);
        }

        public static DialogResult Show(string pText, string pCaption)
        {
            return Show(pText, pCaption, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string pText, string pCaption, MessageBoxButtons pButtons)
        {
            using (PPLMessageBox lBox = new PPLMessageBox())
            {
                lBox.Text = pCaption;
                lBox.Size = new Size(460, 240);
                lBox.StartPosition = FormStartPosition.CenterScreen;
                lBox.Controls.Add(new Label { Text = pText, Dock = DockStyle.Fill, Padding = new Padding(10) });
                FlowLayoutPanel lButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
                DialogResult[] lResults = (pButtons == MessageBoxButtons.YesNo) ? new[] { DialogResult.No, DialogResult.Yes } : new[] { DialogResult.OK };
                foreach (DialogResult lResult in lResults)
                {
                    lButtons.Controls.Add(new Button { Text = lResult.ToString(), DialogResult = lResult });
                }
                lBox.Controls.Add(lButtons);
                return lBox.ShowDialog();
            }
        }
    }

    /// <summary>
    /// The host's e-mail form. Sending mail is the host's part; this form shows what it would send.
    /// </summary>
    public class PPLEmailPoleForm : Form
    {
        public enum MODE { EMAIL_REPORT }
        public string cPrimaryFilePath = string.Empty;

        public PPLEmailPoleForm(MODE pMode, string pPolePath)
        {
            Text = "E-Mail Report";
        }

        protected override void OnLoad(EventArgs e)
        {
            Controls.Add(new Label { Text = "Attachment: " + cPrimaryFilePath, Dock = DockStyle.Fill });
            base.OnLoad(e);
        }
    }
}
