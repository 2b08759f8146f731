// Stand-in for Microsoft.Reporting.WinForms, the report viewer control and its renderer, which
// can't be had here. It lays out no report: it shows, prints and renders a plain listing of its
// input (the template's name, each parameter with its value, each data source with its rows).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public delegate void ZoomChangedEventHandler(object sender, ZoomChangeEventArgs e);
    public delegate void ExportEventHandler(object sender, ReportExportEventArgs e);
    public delegate void RenderingCompleteEventHandler(object sender, RenderingCompleteEventArgs e);
    public delegate Stream CreateStreamCallback(string name, string extension, Encoding encoding, string mimeType, bool willSeek);

    public class ZoomChangeEventArgs : EventArgs { }
    public class ReportExportEventArgs : CancelEventArgs { }
    public class RenderingCompleteEventArgs : EventArgs { }
    public class Warning { }

    public class ReportViewerException : Exception
    {
        public ReportViewerException(string pMessage, Exception pInner) : base(pMessage, pInner) { }
    }

    public class ReportParameter
    {
        public string Name;
        public string Value;

        public ReportParameter(string pName, string pValue)
        {
            Name = pName;
            Value = pValue;
        }
    }

    public class ReportDataSource
    {
        public string Name;
        public DataTable Value;

        public ReportDataSource(string pName, DataTable pValue)
        {
            Name = pName;
            Value = pValue;
        }
    }

    public class LocalReport
    {
        private const int cLinesPerPage = 50;
        /// <summary>
        /// This stub stores EnableExternalImages and EnableHyperlinks but never reads them. In the
        /// library's LocalReport, they decide whether external images and hyperlinks in the report
        /// are allowed.
        /// </summary>
        public bool EnableExternalImages;
        public bool EnableHyperlinks;
        public string ReportPath;
        public List<ReportDataSource> DataSources = new List<ReportDataSource>();
        private Dictionary<string, string> cParameters = new Dictionary<string, string>();

        /// <summary>
        /// Takes the values of parameters that the template declares; any other is an error.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> pParameters)
        {
            List<string> lDeclared;
            try
            {
                lDeclared = XDocument.Parse(File.ReadAllText(ReportPath)).Descendants()
                    .Where(e => e.Name.LocalName == "ReportParameter").Select(e => (string)e.Attribute("Name")).ToList();
            }
            catch (Exception ex)
            {
                throw new ReportViewerException("The report definition is not valid.", ex);
            }
            foreach (ReportParameter p in pParameters)
            {
                if (!lDeclared.Contains(p.Name))
                {
                    throw new ReportViewerException("An error occurred during local report processing.",
                        new ArgumentException("The report parameter '" + p.Name + "' is not declared in the report definition."));
                }
                cParameters[p.Name] = p.Value;
            }
        }

        /// <summary>
        /// Here GetDefaultPageSettings does nothing and returns nothing. The library's LocalReport
        /// returns the report's default page settings.
        /// </summary>
        public void GetDefaultPageSettings() { }

        public List<List<string>> Pages()
        {
            List<string> l = new List<string> { "Report: " + Path.GetFileNameWithoutExtension(ReportPath.Replace('\\', '/')), "Parameters:" };
            l.AddRange(cParameters.Select(p => "  " + p.Key + " = " + p.Value));
            foreach (ReportDataSource lSource in DataSources)
            {
                l.Add("Data source " + lSource.Name + ":");
                l.AddRange(lSource.Value.Rows.Cast<DataRow>().Select(r =>
                    "  " + string.Join("; ", lSource.Value.Columns.Cast<DataColumn>().Select(c => c.ColumnName + " = " + r[c]))));
            }
            List<List<string>> lPages = new List<List<string>>();
            for (int i = 0; i < l.Count; i += cLinesPerPage)
            {
                lPages.Add(l.Skip(i).Take(cLinesPerPage).ToList());
            }
            return lPages;
        }

        /// <summary>
        /// A PDF of the listing, in Helvetica, one page a 50 lines. Only "PDF" is rendered so.
        /// </summary>
        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding, out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            // This stub ignores format and deviceInfo, so every format gives the same PDF of the
            // listing. The library renders each supported format, such as Excel, Word or Image, in
            // its own way.
            mimeType = "application/pdf";
            encoding = null;
            fileNameExtension = "pdf";
            streams = new string[0];
            warnings = new Warning[0];
            List<string> lObjects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", "", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            List<string> lKids = new List<string>();
            foreach (List<string> lPage in Pages())
            {
                StringBuilder lText = new StringBuilder("BT /F1 10 Tf 14 TL 40 760 Td");
                foreach (string lLine in lPage)
                {
                    lText.Append(" (" + lLine.Replace(@"\", @"\\").Replace("(", @"\(").Replace(")", @"\)") + ") '");
                }
                lText.Append(" ET");
                lObjects.Add("<< /Length " + lText.Length + " >>\nstream\n" + lText + "\nendstream");
                lObjects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents " + lObjects.Count + " 0 R >>");
                lKids.Add(lObjects.Count + " 0 R");
            }
            lObjects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", lKids) + "] /Count " + lKids.Count + " >>";
            StringBuilder lPdf = new StringBuilder("%PDF-1.4\n");
            StringBuilder lXref = new StringBuilder("xref\n0 " + (lObjects.Count + 1) + "\n0000000000 65535 f \n");
            for (int i = 0; i < lObjects.Count; i++)
            {
                lXref.Append(lPdf.Length.ToString("D10") + " 00000 n \n");
                lPdf.Append((i + 1) + " 0 obj\n" + lObjects[i] + "\nendobj\n");
            }
            lPdf.Append(lXref + "trailer\n<< /Size " + (lObjects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + lPdf.Length + "\n%%EOF\n");
            return Encoding.GetEncoding("ISO-8859-1").GetBytes(lPdf.ToString());
        }

        /// <summary>
        /// Each page of the listing as a PNG picture, written into a stream that the callback gives.
        /// </summary>
        public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
        {
            // This stub ignores format and deviceInfo and always writes each page as a PNG. The
            // library renders in the format and with the device info it is given.
            warnings = new Warning[0];
            foreach (List<string> lPage in Pages())
            {
                Stream lStream = createStream("Page", "png", null, "image/png", true);
                using (Bitmap lImage = new Bitmap(1100, 850))
                using (Graphics g = Graphics.FromImage(lImage))
                {
                    g.Clear(Color.White);
                    g.DrawString(string.Join("\n", lPage), SystemFonts.DefaultFont, Brushes.Black, 25, 25);
                    lImage.Save(lStream, ImageFormat.Png);
                }
            }
        }
    }

    public class ReportViewer : UserControl
    {
        private TextBox cListing = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
        private PrintDocument cDocument = new PrintDocument();
        private List<List<string>> cPrintPages;
        private int cPrintedPages;
        private int cZoomPercent = 100;

        public LocalReport LocalReport { get; private set; } = new LocalReport();
        /// <summary>
        /// This stub keeps ShowZoomControl but nothing reads it. In the library's viewer, it shows
        /// or hides the zoom control on the toolbar.
        /// </summary>
        public bool ShowZoomControl { get; set; }
        public event ZoomChangedEventHandler ZoomChange;
        public event ExportEventHandler ReportExport;
        public event RenderingCompleteEventHandler RenderingComplete;
        public event CancelEventHandler Print;

        public ReportViewer()
        {
            ToolStrip lTools = new ToolStrip();
            // This stub's toolbar holds only a PDF export. The library's viewer has its own
            // toolbar with page navigation, zoom, search, print and export to several formats.
            lTools.Items.Add("Export to PDF...", null, delegate { ExportDialog(); });
            Controls.Add(cListing);
            Controls.Add(lTools);
            cDocument.BeginPrint += delegate
            {
                cPrintPages = LocalReport.Pages();
                cPrintedPages = 0;
            };
            cDocument.PrintPage += (s, e) =>
            {
                e.Graphics.DrawString(string.Join("\n", cPrintPages[cPrintedPages]), cListing.Font, Brushes.Black, e.MarginBounds.Location);
                e.HasMorePages = ++cPrintedPages < cPrintPages.Count;
            };
        }

        public int ZoomPercent
        {
            get { return cZoomPercent; }
            set
            {
                if (value == cZoomPercent) return;
                cZoomPercent = value;
                cListing.Font = new Font(FontFamily.GenericMonospace, 9f * value / 100);
                if (ZoomChange != null) ZoomChange(this, new ZoomChangeEventArgs());
            }
        }

        public void Reset()
        {
            LocalReport = new LocalReport();
            cListing.Text = string.Empty;
        }

        public void RefreshReport()
        {
            if (LocalReport.ReportPath == null) return;
            cListing.Text = string.Join(Environment.NewLine, LocalReport.Pages().SelectMany(p => p));
            cListing.Select(0, 0);
            // This stub raises RenderingComplete before RefreshReport returns. The library's
            // viewer processes a local report in the background and raises the event once
            // rendering ends.
            if (RenderingComplete != null) RenderingComplete(this, new RenderingCompleteEventArgs());
        }

        public DialogResult PrintDialog()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (Print != null) Print(this, e);
            if (e.Cancel) return DialogResult.Cancel;
            using (PrintDialog lDialog = new PrintDialog { Document = cDocument })
            {
                DialogResult lResult = lDialog.ShowDialog();
                if (lResult == DialogResult.OK) cDocument.Print();
                return lResult;
            }
        }

        public DialogResult PageSetupDialog()
        {
            using (PageSetupDialog lDialog = new PageSetupDialog { Document = cDocument })
            {
                return lDialog.ShowDialog();
            }
        }

        private void ExportDialog()
        {
            ReportExportEventArgs e = new ReportExportEventArgs();
            if (ReportExport != null) ReportExport(this, e);
            if (e.Cancel || (LocalReport.ReportPath == null)) return;
            using (SaveFileDialog lDialog = new SaveFileDialog { Filter = "PDF (*.pdf)|*.pdf" })
            {
                if (lDialog.ShowDialog() != DialogResult.OK) return;
                string lMime, lEncoding, lExtension;
                string[] lStreams;
                Warning[] lWarnings;
                File.WriteAllBytes(lDialog.FileName, LocalReport.Render("PDF", null, out lMime, out lEncoding, out lExtension, out lStreams, out lWarnings));
            }
        }
    }
}
