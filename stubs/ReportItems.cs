// Stand-in for the host's reporting data (part of PPL_Lib, which can't be had here): a fixed schema
// of three tables in the data set "PPL" and an object whose public properties are the report
// parameters. The CRC is computed from that schema alone.
using System.Data;
using System.IO;
using System.Text;

namespace PPL_Lib
{
    public class ReportParameters
    {
        public string PoleName { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string LoadCase { get; set; } = string.Empty;
        public double PoleLength { get; set; }
        public int LoadCaseCount { get; set; }
        public bool IsWoodPole { get; set; }
    }

    public class ReportItems
    {
        public int cCRC;
        public DataSet cDataSet = new DataSet("PPL");
        public ReportParameters cReportParameters = new ReportParameters();

        public ReportItems(PoleLoadInfo pLoadInfo, PPLMain pPPLMain, string pFileName)
        {
            DataTable lPole = cDataSet.Tables.Add("Pole");
            lPole.Columns.Add("Name");
            lPole.Columns.Add("Species");
            lPole.Columns.Add("Class");
            lPole.Columns.Add("LengthInFeet", typeof(double));
            DataTable lCases = cDataSet.Tables.Add("LoadCases");
            lCases.Columns.Add("Name");
            lCases.Columns.Add("Environment");
            lCases.Columns.Add("Capacity", typeof(double));
            DataTable lPhotos = cDataSet.Tables.Add("Photos");
            lPhotos.Columns.Add("ImagePath");

            cReportParameters.FileName = pFileName;
            if (pLoadInfo != null)
            {
                PPLPole p = pLoadInfo.cPole;
                lPole.Rows.Add(p.cName, p.cSpecies, p.cClass, p.cLengthInFeet);
                foreach (PPLLoadCase lCase in p.cLoadCases)
                {
                    lCases.Rows.Add(lCase.cName, lCase.cEnvironment, lCase.cCapacity);
                }
                foreach (PPLPole.PoleImageSet.PoleImage lImage in p.cImages.cImages)
                {
                    lPhotos.Rows.Add("file:///" + lImage.cReportingImagePath.Replace(@"\", @"/"));
                }
                cReportParameters.PoleName = p.cName;
                cReportParameters.LoadCase = (pLoadInfo.cLAC == null) ? string.Empty : pLoadInfo.cLAC.cName;
                cReportParameters.PoleLength = p.cLengthInFeet;
                cReportParameters.LoadCaseCount = p.cLoadCases.Count;
                cReportParameters.IsWoodPole = p is PPLWoodPole;
            }

            StringBuilder lSchema = new StringBuilder();
            foreach (DataTable lTable in cDataSet.Tables)
            {
                foreach (DataColumn lColumn in lTable.Columns)
                {
                    lSchema.Append(lTable.TableName + "." + lColumn.ColumnName + ":" + lColumn.DataType + ";");
                }
            }
            foreach (var lProperty in cReportParameters.GetType().GetProperties())
            {
                lSchema.Append(lProperty.Name + ":" + lProperty.PropertyType + ";");
            }
            foreach (char c in lSchema.ToString())
            {
                cCRC = cCRC * 31 + c;
            }
        }

        /// <summary>
        /// Writes the tokens that an Excel template may hold: one a line, each parameter, then each
        /// column as Table.Column.
        /// </summary>
        public void BuildReportingTokensList(TextWriter pWriter)
        {
            foreach (var lProperty in cReportParameters.GetType().GetProperties())
            {
                pWriter.WriteLine("[" + lProperty.Name + "]");
            }
            foreach (DataTable lTable in cDataSet.Tables)
            {
                foreach (DataColumn lColumn in lTable.Columns)
                {
                    pWriter.WriteLine("[" + lTable.TableName + "." + lColumn.ColumnName + "]");
                }
            }
        }
    }
}
