/*
 * Tests drive the legacy report viewer form and the Report entry point through their public
 * members, and reach private menu items and fields by reflection. Each test gets a fresh host with
 * the sample pole loaded, its own registry branch and its own report folder; the constructor sets
 * these up and Dispose removes them. Answer runs an action while a WinForms timer answers the
 * modal dialogs it opens with scripted actions, in order. Every dialog seen is recorded in cShown,
 * so tests check a message by its position in that list, file dialogs included.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LegacyReportsViewer;
using Microsoft.Reporting.WinForms;
using Microsoft.Win32;
using OCalcProReporting;
using PPL_Lib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit creates a new instance for each test, so the constructor and Dispose run around every
/// test.
/// </summary>
public class ViewerTests : IDisposable
{
    /// <summary>
    /// Tests look here for the files the viewer writes, such as the OCalc_ images, PoleReport.pdf
    /// and ExcelTokens.txt.
    /// </summary>
    private static readonly string cTemp = Path.GetTempPath();
    /// <summary>
    /// Ends with a slash because file names are appended with + rather than Path.Combine.
    /// </summary>
    private static readonly string cInstalled = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GalrovikPPL/Reports/");
    /// <summary>
    /// A template with empty data sets and parameters but a real body; tests use it to see whether
    /// a template is rewritten, since an updated copy gains the Photos data set and the parameters
    /// but keeps the Body line.
    /// </summary>
    private const string cStale = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\" xmlns:rd=\"http://schemas.microsoft.com/SQLServer/reporting/reportdesigner\">\n"
        + "  <DataSets>\n  </DataSets>\n  <ReportParameters>\n  </ReportParameters>\n  <Body><Height>1in</Height></Body>\n</Report>\n";
    /// <summary>
    /// Unique per test and set as the user's ReportsPath; Dispose deletes it with everything the
    /// test wrote into it.
    /// </summary>
    private readonly string cUserFolder = Path.Combine(cTemp, "ViewerTests" + Guid.NewGuid().ToString("N"));
    private readonly PPLMain cMain = new PPLMain();
    /// <summary>
    /// Every form a test opens, so Dispose can close them and none is left open into the next test.
    /// </summary>
    private readonly List<Form> cForms = new List<Form>();
    // The caption and text of each dialog that a test answered, in turn.
    private readonly List<string> cShown = new List<string>();

    /// <summary>
    /// The demonstration and Excel flags are static, and several tests change them, so they are set
    /// again here before every test.
    /// </summary>
    public ViewerTests()
    {
        // A new branch per test keeps the viewer's stored settings, such as the default report and
        // editor path, from leaking between tests.
        PPLMain.cRegistryBase = @"Software\GalrovikPPLTests\" + Guid.NewGuid().ToString("N") + @"\";
        PPLMain.cDemoPreventReportPrint = true;
        PPLMain.cDemoPreventPoleMail = true;
        PPLMain.gAllowExcelReports = false;
        Directory.CreateDirectory(cUserFolder);
        SetValue("Reporting", "ReportsPath", cUserFolder + "/");
        // Tests rely on this pole's name being "Sample Pole 1".
        cMain.LoadPole(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SamplePole.xml"));
    }

    /// <summary>
    /// Forms are disposed before their folder is deleted; DeleteSubKeyTree with false does not
    /// throw when the key is absent and removes every test's branch.
    /// </summary>
    public void Dispose()
    {
        cForms.ForEach(f => f.Dispose());
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\GalrovikPPLTests", false);
        Directory.Delete(cUserFolder, true);
    }

    /// <summary>
    /// A loaded wood pole applies, a bare PPLPole, a lattice structure or a filtered report does
    /// not, and the members that would build a document throw.
    /// </summary>
    [Fact]
    public void Report_applies_to_single_wood_poles_unless_filtered_and_builds_no_document()
    {
        Report r = new Report();
        Assert.Equal(REPORT_TYPE.STANDALONE, r.Type);
        Assert.Equal("Legacy Report Viewer", r.ToString());
        Assert.True(r.IsApplicable(cMain, cMain.GetPole()));
        Assert.False(r.IsApplicable(cMain, new PPLPole()));
        Assert.True(r.IsApplicableForType(PPLMain.POLE_TYPE.WOOD));
        Assert.False(r.IsApplicableForType(PPLMain.POLE_TYPE.STEEL));
        cMain.GetPole().cStructure = "Lattice";
        Assert.False(r.IsApplicable(cMain, cMain.GetPole()));
        r.Filtered = true;
        Assert.False(r.IsApplicable(cMain, new PPLWoodPole()));
        Assert.False(r.IsApplicableForType(PPLMain.POLE_TYPE.WOOD));
        Assert.Throws<NotImplementedException>(() => r.GetReport());
        Assert.Throws<NotImplementedException>(() => r.AddPole(cMain.GetPole(), "P"));
        Assert.Throws<NotImplementedException>(() => r.CreateReport(cMain, new List<FileInfo>()));
    }

    [Fact]
    public void ShowReport_reopens_the_viewer_where_it_was_closed()
    {
        Report r = new Report();
        Rectangle lPlace = new Rectangle(40, 50, 700, 500), lReopened = Rectangle.Empty;
        // Both calls use the same Report, so the second opening shows whether the bounds set
        // before the first close were kept.
        Answer(() => r.ShowReport(cMain, cMain.GetPole()), d => { d.Bounds = lPlace; d.Close(); });
        Answer(() => r.ShowReport(cMain, cMain.GetPole()), d => { lReopened = d.Bounds; d.Close(); });
        Assert.Equal(lPlace, lReopened);
    }

    [Fact]
    public void The_list_takes_user_templates_first_in_any_case_and_warns_once_of_a_duplicate()
    {
        // One copy shares the installed template's name and one has an upper-case extension, so
        // both the override and the case handling are exercised.
        foreach (string lName in new[] { "PoleSummary.rdlc", "Lower.rdlc", "Upper.RDLC" })
        {
            File.Copy(cInstalled + "PoleSummary.rdlc", Path.Combine(cUserFolder, lName));
        }
        LegacyReportsViewerForm f = Open(false, Press("OK"));
        Dictionary<string, string> lDefinitions = Field<Dictionary<string, string>>(f, "cReportDefinitions");
        Assert.Equal(new[] { "Lower", "PoleSummary", "Upper" }, lDefinitions.Keys.OrderBy(k => k));
        Assert.StartsWith(cUserFolder, lDefinitions["PoleSummary"]);
        Assert.Contains("Duplicate report name: \"PoleSummary\"", cShown[0]);
        // Answer is given no answers here, so any dialog during the rebuild fails the test; this
        // checks that the duplicate is not reported again.
        Answer(() => Item(f, "rebuildReportsListToolStripMenuItem").PerformClick());
    }

    [Fact]
    public void With_no_template_anywhere_the_viewer_says_so()
    {
        string lInstalled = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GalrovikPPL");
        // The whole installed folder is moved away so that no template can be found; finally moves
        // it back even when an assertion fails, as later tests need it.
        Directory.Move(lInstalled, lInstalled + ".away");
        try
        {
            Open(true, Press("OK"));
            Assert.Contains("No report definitions were found.", cShown[0]);
        }
        finally
        {
            Directory.Move(lInstalled + ".away", lInstalled);
        }
    }

    [Fact]
    public void Opening_renders_the_first_report_with_its_data_parameters_and_the_images_it_names()
    {
        // Old chart and photo files are deleted first so that the existence checks below only see
        // what this opening writes.
        foreach (string lFile in Directory.GetFiles(cTemp, "OCalc_*"))
        {
            File.Delete(lFile);
        }
        // The added template names the Chart_Overview parameter, so an Overview chart image is
        // expected only because some template refers to it.
        File.WriteAllText(Path.Combine(cUserFolder, "Overview.rdlc"),
            File.ReadAllText(cInstalled + "PoleSummary.rdlc").Replace("  </Body>", "    <Value>=Parameters!Chart_Overview.Value</Value>\n  </Body>"));
        LegacyReportsViewerForm f = Open(true);
        Assert.True(f.RenderingComplete);
        Assert.Equal(new[] { "Pole", "LoadCases", "Photos" }, f.ReportViewerControl.LocalReport.DataSources.Select(d => d.Name));
        Assert.Contains("PoleName = Sample Pole 1", Listing(f));
        Assert.Contains("LoadCase = NESC Heavy", Listing(f));
        // Photos reach the report as file URIs into the temp folder, and the written copy of the
        // sample photo is expected at 640 by 480.
        Assert.Contains("ImagePath = file:///" + cTemp + "OCalc_Photo0.jpg", Listing(f));
        using (Image lPhoto = Image.FromFile(cTemp + "OCalc_Photo0.jpg"))
        {
            Assert.Equal(new Size(640, 480), lPhoto.Size);
        }
        foreach (string lChart in new[] { "SideView", "Stress", "CapacityMeter", "Overview" })
        {
            Assert.True(File.Exists(cTemp + "OCalc_" + lChart + ".png"), lChart);
        }
        // No template refers to a Moment chart, so no image is expected for it.
        Assert.False(File.Exists(cTemp + "OCalc_Moment.png"));
        Assert.Equal("100", Item(f, "toolStripComboZoom").Text);
    }

    [Fact]
    public void A_photo_that_cannot_be_scaled_is_copied_and_one_that_cannot_be_copied_becomes_an_error_picture()
    {
        List<PPLPole.PoleImageSet.PoleImage> lImages = cMain.GetPole().cImages.cImages;
        // The first photo becomes a text file with a jpg name, which cannot be read as an image
        // and is expected to be copied byte for byte.
        lImages[0].cImagePath = Path.Combine(cUserFolder, "NotAPhoto.jpg");
        File.WriteAllText(lImages[0].cImagePath, "not a photo");
        // The second photo's source does not exist, so a 600 by 600 error picture is expected at
        // its reporting path.
        lImages.Add(new PPLPole.PoleImageSet.PoleImage { cImagePath = Path.Combine(cUserFolder, "Missing.jpg"), cReportingImagePath = cTemp + "OCalc_Photo1.jpg" });
        Open(true);
        Assert.Equal("not a photo", File.ReadAllText(cTemp + "OCalc_Photo0.jpg"));
        using (Image lError = Image.FromFile(cTemp + "OCalc_Photo1.jpg"))
        {
            Assert.Equal(new Size(600, 600), lError.Size);
        }
    }

    [Fact]
    public void A_template_that_no_longer_fits_brings_the_offer_to_update_it_and_other_errors_are_shown()
    {
        string lPath = Path.Combine(cUserFolder, "Old.rdlc");
        File.WriteAllText(lPath, cStale);
        // The stored CRC matches the current schema, so no automatic update runs and the stale
        // template fails when rendered, which brings the offer instead.
        SetValue("Reporting", "SchemaCRC", new ReportItems(null, cMain, "CRC").cCRC);
        LegacyReportsViewerForm f = Open(true, Press("No"));
        Assert.Contains("Would you like to try and update the report templates now?", cShown[0]);
        Assert.Equal(cStale, File.ReadAllText(lPath));
        // cShown[1] is the repeated offer, answered Yes; cShown[2] is the notice that follows.
        Answer(() => f.CreateReport(cMain.CurrentPoleLoadInfo, "Old", lPath), Press("Yes"), Press("OK"));
        Assert.Contains("All reports updated to current schema.", cShown[2]);
        Assert.True(f.RenderingComplete);
        Assert.Contains("Report: Old", Listing(f));
        // A path that does not exist gives an error dialog naming the file instead of an
        // exception.
        Answer(() => f.CreateReport(cMain.CurrentPoleLoadInfo, "Gone", Path.Combine(cUserFolder, "Gone.rdlc"), true, false), Press("OK"));
        Assert.Contains("Reporting error:", cShown[3]);
        Assert.Contains("Gone.rdlc", cShown[3]);
    }

    [Fact]
    public void A_schema_change_brings_every_template_up_to_date_once_and_the_menu_does_it_on_demand()
    {
        string lPath = Path.Combine(cUserFolder, "Old.rdlc");
        File.WriteAllText(lPath, cStale);
        // A CRC that cannot match the current one marks the schema as changed.
        SetValue("Reporting", "SchemaCRC", 1);
        // With no pole loaded the templates are left as they are.
        Open(new PPLMain(), false);
        Assert.Equal(cStale, File.ReadAllText(lPath));
        // With the pole loaded the template is rewritten and the current CRC stored, so the next
        // check below finds nothing to do.
        Open(false);
        string lUpdated = File.ReadAllText(lPath);
        Assert.Contains("<DataSet Name=\"Photos\">", lUpdated);
        Assert.Contains("<ReportParameter Name=\"Chart_SideView\">", lUpdated);
        Assert.Contains("<Body><Height>1in</Height></Body>", lUpdated);
        Assert.Equal(new ReportItems(null, cMain, "CRC").cCRC, GetValue("Reporting", "SchemaCRC"));
        File.WriteAllText(lPath, cStale);
        // The CRC now matches, so opening again leaves the stale text alone until the menu item
        // asks for an update.
        LegacyReportsViewerForm f = Open(false);
        Assert.Equal(cStale, File.ReadAllText(lPath));
        Answer(() => Item(f, "updateReportTemplatesToolStripMenuItem").PerformClick(), Press("OK"));
        Assert.Contains("All reports updated to current schema.", cShown[0]);
        Assert.Contains("<ReportParameter Name=\"PoleName\">", File.ReadAllText(lPath));
    }

    [Fact]
    public void The_zoom_box_takes_20_to_200_and_shows_the_viewers_zoom()
    {
        LegacyReportsViewerForm f = Open(true);
        ToolStripItem lZoom = Item(f, "toolStripComboZoom");
        // 200 is accepted, while 201, 19 and text are rejected, so the zoom stays at 200.
        foreach (string lText in new[] { "200", "201", "19", "abc" })
        {
            lZoom.Text = lText;
        }
        Assert.Equal(200, f.ReportViewerControl.ZoomPercent);
        lZoom.Text = "20";
        Assert.Equal(20, f.ReportViewerControl.ZoomPercent);
        // The link works both ways: setting the viewer's zoom updates the box text.
        f.ReportViewerControl.ZoomPercent = 75;
        Assert.Equal("75", lZoom.Text);
    }

    [Fact]
    public void Print_page_setup_and_export_are_refused_in_demonstration_mode_and_offered_outside_it()
    {
        LegacyReportsViewerForm f = Open(true);
        Assert.False(Item(f, "printToolStripMenuItem").Enabled);
        // The viewer's own print dialog is refused too and returns Cancel after a message.
        Answer(() => Assert.Equal(DialogResult.Cancel, f.ReportViewerControl.PrintDialog()), Press("OK"));
        Assert.Contains("cannot print reports in demonstration mode", cShown[0]);
        // The first button of the viewer's own tool strip leads to the export refusal.
        Answer(() => AllControls(f.ReportViewerControl).OfType<ToolStrip>().First().Items[0].PerformClick(), Press("OK"));
        Assert.Contains("cannot export reports in demonstration mode", cShown[1]);

        // The next test's constructor sets this flag again.
        PPLMain.cDemoPreventReportPrint = false;
        f = Open(true);
        Assert.True(Item(f, "pageSetupToolStripMenuItem").Enabled);
        Answer(() => Item(f, "printToolStripMenuItem").PerformClick(), Press("Cancel"));
        // cShown[2] is the print dialog itself, cancelled so that nothing is printed.
        Assert.StartsWith("Print", cShown[2]);
        Answer(() => Item(f, "pageSetupToolStripMenuItem").PerformClick(), d => d.Close());
    }

    [Fact]
    public void E_mail_sends_a_pdf_of_the_report_to_the_hosts_form_outside_demonstration_mode()
    {
        PPLMain.cDemoPreventReportPrint = false;
        LegacyReportsViewerForm f = Open(true);
        // Printing is allowed but mail is still blocked, so the mail flag alone decides the
        // refusal.
        Answer(() => Item(f, "emailThisReportToolStripMenuItem").PerformClick(), Press("OK"));
        Assert.Contains("cannot transmit a report in demonstration mode", cShown[0]);

        PPLMain.cDemoPreventPoleMail = false;
        string lAttached = null;
        // The mail form is the dialog that opens, and its primary file path is read before it is
        // closed.
        Answer(() => Item(f, "emailThisReportToolStripMenuItem").PerformClick(), d => { lAttached = ((PPLEmailPoleForm)d).cPrimaryFilePath; d.Close(); });
        Assert.Equal(Path.Combine(cTemp, "PoleReport.pdf"), lAttached);
        // The PDF is read as text, so the checks rely on the pole name appearing uncompressed in
        // it.
        Assert.StartsWith("%PDF", File.ReadAllText(lAttached));
        Assert.Contains("PoleName = Sample Pole 1", File.ReadAllText(lAttached));
    }

    [Fact]
    public void The_default_report_is_shown_on_reopening()
    {
        File.Copy(cInstalled + "PoleSummary.rdlc", Path.Combine(cUserFolder, "A.rdlc"));
        File.Copy(cInstalled + "PoleSummary.rdlc", Path.Combine(cUserFolder, "B.rdlc"));
        LegacyReportsViewerForm f = Open(true);
        ToolStripComboBox lReports = (ToolStripComboBox)Item(f, "reportComboBox");
        Assert.Equal(0, lReports.SelectedIndex);
        lReports.SelectedItem = "B";
        // The default is stored in the registry branch, so a newly opened form reads it back.
        Item(f, "setCurrentReportAsDefaultToolStripMenuItem").PerformClick();
        Assert.Equal("B", ((ToolStripComboBox)Item(Open(true), "reportComboBox")).Text);
        SetValue("Reporting", "DefaultReportName", "Gone");
        // A default naming a missing template leaves nothing selected rather than falling back to
        // the first item.
        Assert.Equal(-1, ((ToolStripComboBox)Item(Open(true), "reportComboBox")).SelectedIndex);
    }

    [Fact]
    public void A_new_template_has_every_parameter_typed_opens_in_the_editor_and_is_listed_at_once()
    {
        string lArguments = Path.Combine(cUserFolder, "editor.txt");
        SetValue("Reporting", "RDLCEditor", Editor(lArguments));
        string lNew = Path.Combine(cUserFolder, "New1.rdlc");
        // With no pole loaded no template file is written.
        Answer(() => Item(Open(new PPLMain(), false), "newReportTemplateToolStripMenuItem").PerformClick(), Choose(lNew));
        Assert.False(File.Exists(lNew));
        LegacyReportsViewerForm f = Open(false);
        Answer(() => Item(f, "newReportTemplateToolStripMenuItem").PerformClick(), Choose(lNew));
        string lTemplate = File.ReadAllText(lNew).Replace("\r\n", "\n");
        Assert.Contains("\"PoleLength\">\n      <DataType>Float</DataType>", lTemplate);
        Assert.Contains("\"LoadCaseCount\">\n      <DataType>Integer</DataType>", lTemplate);
        // IsWoodPole is typed String and holds True, while numbers get Float or Integer.
        Assert.Contains("\"IsWoodPole\">\n      <DataType>String</DataType>", lTemplate);
        Assert.Contains("<Value>True</Value>", lTemplate);
        foreach (string lChart in new[] { "CapacityMeter", "Overview", "SideView", "Stress" })
        {
            Assert.Contains("<ReportParameter Name=\"Chart_" + lChart + "\">", lTemplate);
        }
        Assert.Contains("New1", ((ToolStripComboBox)Item(f, "reportComboBox")).Items.Cast<string>());
        // The editor runs as a separate process, so its output file is waited for.
        Assert.Equal(lNew, WaitForText(lArguments));
    }

    [Fact]
    public void Editing_starts_in_the_last_folder_brings_the_template_up_to_date_and_needs_an_editor()
    {
        string lOther = Directory.CreateDirectory(Path.Combine(cUserFolder, "Other")).FullName;
        string lPath = Path.Combine(lOther, "Old.rdlc");
        File.WriteAllText(lPath, cStale);
        LegacyReportsViewerForm f = Open(false);
        // cShown[0] is the file dialog, so the request to choose an editor is cShown[1]; the
        // template is still brought up to date without an editor.
        Answer(() => Item(f, "editReportTemplateToolStripMenuItem").PerformClick(), Choose(lPath), Press("OK"));
        Assert.Contains("<ReportParameter Name=\"PoleName\">", File.ReadAllText(lPath));
        Assert.Contains("select it from the \"Options\" menu", cShown[1]);

        string lArguments = Path.Combine(cUserFolder, "editor.txt");
        SetValue("Reporting", "RDLCEditor", Editor(lArguments));
        string lStart = null;
        Answer(() => Item(f, "editReportTemplateToolStripMenuItem").PerformClick(),
            d => { lStart = AllControls(d).First(c => c.GetType().Name == "DirComboBox").Text; Choose(lPath)(d); });
        Assert.Equal("Other", lStart);
        Assert.Equal(lPath, WaitForText(lArguments));
    }

    [Fact]
    public void Options_choose_the_editor_and_rebuild_the_list_and_exit_closes()
    {
        string lEditor = Editor(Path.Combine(cUserFolder, "editor.txt"));
        LegacyReportsViewerForm f = Open(false);
        // The file dialog is cShown[0] and the confirmation naming the editor is cShown[1].
        Answer(() => Item(f, "rDLCEditorToolStripMenuItem").PerformClick(), Choose(lEditor), Press("OK"));
        Assert.Contains("RDLC Editor set to : " + lEditor, cShown[1]);
        Assert.Equal(lEditor, f.GetRDLCEditorPath());
        File.Copy(cInstalled + "PoleSummary.rdlc", Path.Combine(cUserFolder, "Later.rdlc"));
        // No answers are given, so rebuilding must show no dialog while it picks up the new file.
        Item(f, "rebuildReportsListToolStripMenuItem").PerformClick();
        Assert.Contains("Later", ((ToolStripComboBox)Item(f, "reportComboBox")).Items.Cast<string>());
        Item(f, "exitToolStripMenuItem").PerformClick();
        Assert.True(f.IsDisposed);
    }

    [Fact]
    public void The_Excel_items_show_only_where_the_host_allows_Excel_reports()
    {
        // The three Excel menu items that the host flag turns on.
        string[] lItems = { "toolStripMenuItem5", "editOrCreateExcelTemplateToolStripMenuItem", "listExcelTokensToolStripMenuItem" };
        LegacyReportsViewerForm f = Open(false);
        Assert.All(lItems, i => Assert.False(Item(f, i).Enabled));
        PPLMain.gAllowExcelReports = true;
        f = Open(false);
        Assert.All(lItems, i => Assert.True(Item(f, i).Enabled));
    }

    [Fact]
    public void Excel_templates_are_created_listed_user_first_and_their_tokens_written()
    {
        PPLMain.gAllowExcelReports = true;
        LegacyReportsViewerForm f = Open(false);
        string lBook = Path.Combine(cUserFolder, "Costs.xlsx");
        Answer(() => f.EditOrCreateExcelTemplate(), Choose(lBook));
        using (ZipArchive lZip = ZipFile.OpenRead(lBook))
        {
            Assert.NotNull(lZip.GetEntry("xl/worksheets/sheet1.xml"));
        }
        // The two file dialogs take cShown[0] and cShown[1], so the error comes third.
        Answer(() => f.EditOrCreateExcelTemplate(), Choose(Path.Combine(cUserFolder, "Gone", "Book.xlsx")), Press("OK"));
        Assert.Contains("Error accessing Excel:", cShown[2]);

        // A user file with an upper-case extension and two same-named installed files test case
        // handling and user-first order together.
        File.WriteAllText(Path.Combine(cUserFolder, "Poles.XLSX"), string.Empty);
        File.WriteAllText(cInstalled + "Costs.xlsx", string.Empty);
        File.WriteAllText(cInstalled + "Poles.xlsx", string.Empty);
        try
        {
            Dictionary<string, string> lReports = null;
            Answer(() => lReports = f.GetAvailableExcelReports(), Press("OK"));
            Assert.Equal(new[] { "Costs", "Poles" }, lReports.Keys.OrderBy(k => k));
            Assert.All(lReports.Values, p => Assert.StartsWith(cUserFolder, p));
            Assert.Contains("Duplicate report name:", cShown[3]);
        }
        finally
        {
            // These files sit in the shared installed folder, so they are deleted even if an
            // assertion fails.
            File.Delete(cInstalled + "Costs.xlsx");
            File.Delete(cInstalled + "Poles.xlsx");
        }

        try
        {
            Answer(() => f.ListExcelTokens());
        }
        catch (Win32Exception)
        {
            // Mono hands no document to the desktop's opener; the list is written before.
        }
        string[] lTokens = File.ReadAllLines(cTemp + "ExcelTokens.txt");
        Assert.Contains("[PoleName]", lTokens);
        Assert.Contains("[Photos.ImagePath]", lTokens);
        // Called outside Answer and the catch, so with no pole loaded it must return without a
        // dialog or exception.
        Open(new PPLMain(), false).ListExcelTokens();
    }

    [Fact]
    public void PrintReportToFile_writes_a_pdf_of_the_named_report_for_the_loaded_pole()
    {
        // The form is built but never shown; the PDF is written from its named report.
        LegacyReportsViewerForm f = new LegacyReportsViewerForm(cMain, false);
        cForms.Add(f);
        string lPdf = Path.Combine(cUserFolder, "Report.pdf");
        Answer(() => f.PrintReportToFile("PoleSummary", lPdf));
        Assert.Contains("PoleName = Sample Pole 1", File.ReadAllText(lPdf));
        Assert.Throws<KeyNotFoundException>(() => f.PrintReportToFile("Unknown", lPdf));
        string lOther = Path.Combine(cUserFolder, "Other.xml");
        File.WriteAllText(lOther, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SamplePole.xml")).Replace("Sample Pole 1", "Sample Pole 2"));
        // Loading another pole into the same host changes the next PDF, so each call reads the
        // host's current pole.
        cMain.LoadPole(lOther);
        Answer(() => f.PrintReportToFile("PoleSummary", lPdf));
        Assert.Contains("PoleName = Sample Pole 2", File.ReadAllText(lPdf));

        LegacyReportsViewerForm lNoPole = new LegacyReportsViewerForm(new PPLMain(), false);
        cForms.Add(lNoPole);
        Answer(() => lNoPole.PrintReportToFile("PoleSummary", lPdf + "2"));
        // With no pole loaded nothing is written.
        Assert.False(File.Exists(lPdf + "2"));
    }

    [Fact]
    public void PrintReportToStream_adds_a_new_stream_a_page_to_the_callers_list()
    {
        LegacyReportsViewerForm f = new LegacyReportsViewerForm(cMain, false);
        cForms.Add(f);
        MemoryStream lMine = new MemoryStream();
        // The caller's own stream stays first and untouched; the report adds its page after it.
        List<Stream> lStreams = new List<Stream> { lMine };
        Answer(() => f.PrintReportToStream("PoleSummary", ref lStreams));
        Assert.Equal(2, lStreams.Count);
        Assert.Equal(0, lMine.Length);
        // The added stream begins with the PNG signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, ((MemoryStream)lStreams[1]).ToArray().Take(4));
    }

    private LegacyReportsViewerForm Open(bool pLoadDefaultReport, params Action<Form>[] pAnswers)
    {
        return Open(cMain, pLoadDefaultReport, pAnswers);
    }

    /// <summary>
    /// The form is created and shown inside Answer because opening it may raise dialogs, which
    /// pAnswers then handle; it is tracked for disposal.
    /// </summary>
    private LegacyReportsViewerForm Open(PPLMain pMain, bool pLoadDefaultReport, params Action<Form>[] pAnswers)
    {
        LegacyReportsViewerForm f = null;
        Answer(() =>
        {
            f = new LegacyReportsViewerForm(pMain, pLoadDefaultReport);
            cForms.Add(f);
            f.Show();
        }, pAnswers);
        return f;
    }

    /// <summary>
    /// Runs pAction, answering each dialog that it opens with the next of pAnswers. A dialog beyond
    /// them, or one left open for five seconds, is closed and fails the test: no test waits on one.
    /// </summary>
    private void Answer(Action pAction, params Action<Form>[] pAnswers)
    {
        Queue<Action<Form>> lAnswers = new Queue<Action<Form>>(pAnswers);
        HashSet<Form> lSeen = new HashSet<Form>();
        string lUnexpected = null;
        int lWaits = 0;
        // A WinForms timer fires on the UI thread, and the modal loop that pAction enters while a
        // dialog is open keeps dispatching its ticks.
        using (System.Windows.Forms.Timer lTimer = new System.Windows.Forms.Timer { Interval = 50 })
        {
            lTimer.Tick += delegate
            {
                // The last visible modal form is taken as the dialog on top.
                Form lDialog = Application.OpenForms.Cast<Form>().LastOrDefault(d => d.Modal && d.Visible);
                if (lDialog == null) return;
                // A dialog is recorded and answered only on the tick it is first seen.
                if (lSeen.Add(lDialog))
                {
                    cShown.Add(lDialog.Text + ": " + string.Join(" ", AllControls(lDialog).OfType<Label>().Select(l => l.Text)));
                    if (lAnswers.Count > 0)
                    {
                        lAnswers.Dequeue()(lDialog);
                        return;
                    }
                }
                else if (++lWaits < 100)
                {
                    return;
                }
                // A dialog with no answer left is closed so that pAction can return and the test
                // fail with its caption.
                lUnexpected = lDialog.Text;
                lDialog.Close();
            };
            lTimer.Start();
            pAction();
        }
        Assert.True(lUnexpected == null, "Unanswered: " + lUnexpected + "\n" + string.Join("\n", cShown));
        // Every scripted answer must have been used.
        Assert.Empty(lAnswers);
    }

    private static Action<Form> Press(string pButton)
    {
        // Clicks the first button whose text matches exactly.
        return d => AllControls(d).OfType<Button>().First(b => b.Text == pButton).PerformClick();
    }

    // Types a path into a file dialog and presses Open or Save.
    private static Action<Form> Choose(string pPath)
    {
        return d =>
        {
            // The file name box is the first control whose type is exactly ComboBox with the
            // DropDown style.
            AllControls(d).First(c => (c.GetType() == typeof(ComboBox)) && (((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)).Text = pPath;
            AllControls(d).OfType<Button>().First(b => (b.Text == "Open") || (b.Text == "Save")).PerformClick();
        };
    }

    private static IEnumerable<Control> AllControls(Control pControl)
    {
        // Walks depth first, each control before its children.
        return pControl.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
    }

    private static T Field<T>(Form pForm, string pName)
    {
        // Reads a private instance field of the viewer form; a wrong name leaves GetField with
        // null, so the call fails.
        return (T)typeof(LegacyReportsViewerForm).GetField(pName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pForm);
    }

    private static ToolStripItem Item(Form pForm, string pName)
    {
        return Field<ToolStripItem>(pForm, pName);
    }

    private static string Listing(LegacyReportsViewerForm pForm)
    {
        // The first text box in the viewer holds the rendered report as "Name = value" lines that
        // tests search.
        return AllControls(pForm.ReportViewerControl).OfType<TextBox>().First().Text;
    }

    // An RDLC editor for a try: a script that writes its argument to pArguments.
    private string Editor(string pArguments)
    {
        string lEditor = Path.Combine(cUserFolder, "editor");
        // A /bin/sh script that writes its first argument to pArguments; it sits in the user
        // folder and goes with it.
        File.WriteAllText(lEditor, "#!/bin/sh\necho \"$1\" > \"" + pArguments + "\"\n");
        // Waits so that the script is executable before it is returned.
        System.Diagnostics.Process.Start("chmod", "+x " + lEditor).WaitForExit();
        return lEditor;
    }

    private static string WaitForText(string pPath)
    {
        // Waits up to 100 times 50 ms for the file; if it is still missing, ReadAllText throws and
        // the test fails.
        for (int i = 0; (i < 100) && !File.Exists(pPath); i++)
        {
            Thread.Sleep(50);
        }
        // Trim removes the newline that echo adds.
        return File.ReadAllText(pPath).Trim();
    }

    private static void SetValue(string pKey, string pName, object pValue)
    {
        // CreateSubKey opens the key or creates it under this test's branch.
        using (RegistryKey k = Registry.CurrentUser.CreateSubKey(PPLMain.cRegistryBase + pKey))
        {
            k.SetValue(pName, pValue);
        }
    }

    private static object GetValue(string pKey, string pName)
    {
        using (RegistryKey k = Registry.CurrentUser.OpenSubKey(PPLMain.cRegistryBase + pKey))
        {
            return k.GetValue(pName);
        }
    }
}
