// Stand-ins for the maker's libraries PPL_CorvusImageViewer (photos) and PPL_ExcelHelper (which
// drives Excel, a program of its own), and for MigraDoc's Document, the return type of
// ReportTemplate.GetReport. None can be had here.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Text;
using PPL_Lib;

namespace PPL_CorvusImageViewer
{
    public class CorvusImageData
    {
        private const int cOrientationTag = 0x0112;
        public string cImagePath = string.Empty;
        private int cOrientation = 1;

        /// <summary>
        /// Reads the photo's EXIF orientation. Its bytes come in the file's own byte order.
        /// </summary>
        public void LoadCalibrationPoints()
        {
            using (Bitmap lImage = CorvusBitmap.FromFile(cImagePath))
            {
                if (Array.IndexOf(lImage.PropertyIdList, cOrientationTag) < 0) return;
                byte[] v = lImage.GetPropertyItem(cOrientationTag).Value;
                cOrientation = Math.Max(v[0], v[1]);
            }
        }

        /// <summary>
        /// The clockwise turn, in degrees, that shows the photo upright.
        /// </summary>
        public double GetRotation()
        {
            switch (cOrientation)
            {
                case 3: return 180;
                case 6: return 90;
                case 8: return 270;
                default: return 0;
            }
        }
    }

    public static class CorvusBitmap
    {
        public static Bitmap FromFile(string pPath)
        {
            return new Bitmap(pPath);
        }
    }
}

namespace PPL_ExcelHelper
{
    public class ExcelHelper
    {
        public ExcelHelper(PPLMain pPPLMain) { }

        /// <summary>
        /// Writes a blank workbook where the file is missing, then hands the file to the desktop's
        /// opener (Excel, where it is installed).
        /// </summary>
        public void EditOrCreate(string pPath)
        {
            if (!File.Exists(pPath))
            {
                const string lMain = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
                const string lRel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
                const string lPkg = "http://schemas.openxmlformats.org/package/2006/relationships";
                using (ZipArchive lZip = ZipFile.Open(pPath, ZipArchiveMode.Create))
                {
                    Part(lZip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                        + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                    Part(lZip, "_rels/.rels", "<Relationships xmlns=\"" + lPkg + "\"><Relationship Id=\"rId1\" Type=\"" + lRel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                    Part(lZip, "xl/workbook.xml", "<workbook xmlns=\"" + lMain + "\" xmlns:r=\"" + lRel + "\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                    Part(lZip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + lPkg + "\"><Relationship Id=\"rId1\" Type=\"" + lRel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                    Part(lZip, "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"" + lMain + "\"><sheetData/></worksheet>");
                }
            }
            // Mono hands no document to the desktop's opener by itself: xdg-open is called there.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Process.Start("xdg-open", "\"" + pPath + "\"");
            }
            else
            {
                Process.Start(pPath);
            }
        }

        private static void Part(ZipArchive pZip, string pName, string pXml)
        {
            using (StreamWriter w = new StreamWriter(pZip.CreateEntry(pName).Open(), new UTF8Encoding(false)))
            {
                w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + pXml);
            }
        }
    }
}

namespace MigraDoc.DocumentObjectModel
{
    public class Document { }
}
