/*
 * Exposes a legacy RDLC report viewer as a standalone report: it offers itself only for unfiltered
 * single wood poles, and ShowReport opens a modal viewer form instead of building a document.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using PPL_Lib;
using LegacyReportsViewer;

namespace OCalcProReporting
{
    public class Report : ReportTemplate
    {
        /// <summary>
        /// Set by ShowReport and cleared to null by Reset.
        /// </summary>
        private PPLMain cPPLMain;

        public override REPORT_TYPE  Type { get { return REPORT_TYPE.STANDALONE; } }
        public override string       Name { get { return "Legacy Report Viewer"; } }
        public override string Description
                                          { get { return "Display legacy RDLC reports"; } }

        public override string ToString()
        { return Name;    }

        /// <summary>
        /// True only when unfiltered, not multipole or lattice, and the pole is a PPLWoodPole; a
        /// wood multipole structure is still rejected.
        /// </summary>
        public override bool IsApplicable(PPLMain pPPLMain, PPLPole pPole)
        { if (Filtered == true) return false;

          if (IsMultipoleOrLatticeStructure(pPole) == true) return false;

          return (pPole is PPLWoodPole);
        }

        /// <summary>
        /// The type-level check: only WOOD passes, and only when not filtered.
        /// </summary>
        public override bool IsApplicableForType(PPLMain.POLE_TYPE pType)
        { if (Filtered == true) return false;

          return (pType == PPLMain.POLE_TYPE.WOOD);
        }

        /// <summary>
        /// These batch and document overrides all throw, so callers must use ShowReport for this
        /// report.
        /// </summary>
        public override void CreateReport(PPLMain pPPLMain, List<FileInfo> pSelectedFiles)
        { throw new NotImplementedException("Report is REPORT_TYPE.STANDALONE");
        }

        public override void AddPole(PPLPole   pPole, string pPoleName)
        { throw new NotImplementedException("Report is REPORT_TYPE.STANDALONE");
        }

        public override MigraDoc.DocumentObjectModel.Document GetReport()
        { throw new NotImplementedException("Report is REPORT_TYPE.STANDALONE");
        }

        /***********************************************************************
         * Display the report viewer.  When closed return to calling code.
         **********************************************************************/
        public override void ShowReport(PPLMain pPPLMain, PPLPole pPole)
        { cPPLMain = pPPLMain;

          // The using block disposes the form once the dialog closes.
          using (LegacyReportsViewerForm vFrm = new LegacyReportsViewerForm(cPPLMain, true))
          { cPPLMain.SetToolFormPosition(vFrm);
            // ShowDialog blocks until the user closes the viewer, so ShowReport returns only then.
            vFrm.ShowDialog();

            return;
          }
        }

        public override void Reset()
        { cPPLMain = null;
          return;
        }
    }
}
