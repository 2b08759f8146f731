// Stand-ins for the host's renderers (part of PPL_Lib, which can't be had here): the charts, the
// side view, the 3D overview and the capacity meter. Each draws a plain picture from the pole's data.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PPL_Lib
{
    public class PPLChartsForm : Form
    {
        public enum CHART_TYPE { Stress, Moment, Deflection }
        private PPLPole cPole;

        public PPLChartsForm(PPLPole pPole, PoleLoadInfo pLoadInfo, int pLoadCaseIndex, PPLMain pPPLMain, bool pShow)
        {
            cPole = pPole;
        }

        /// <summary>
        /// A bar a load case, its height the load case's capacity in percent.
        /// </summary>
        public Image GetChartAsImage(string pEnvironment, CHART_TYPE pType)
        {
            Bitmap lImage = new Bitmap(480, 320);
            using (Graphics g = Graphics.FromImage(lImage))
            {
                g.Clear(Color.White);
                g.DrawString(pType + " (" + pEnvironment + ")", SystemFonts.DefaultFont, Brushes.Black, 10, 10);
                for (int i = 0; i < cPole.cLoadCases.Count; i++)
                {
                    int lHeight = (int)(2.5 * Math.Min(cPole.cLoadCases[i].cCapacity, 100));
                    g.FillRectangle(Brushes.SteelBlue, 40 + i * 80, 300 - lHeight, 60, lHeight);
                    g.DrawString(cPole.cLoadCases[i].cName, SystemFonts.DefaultFont, Brushes.Black, 40 + i * 80, 302);
                }
            }
            return lImage;
        }
    }

    public class PoleSideView : Control
    {
        public PPLMain cPPLMain;
        public PPLPole SceneToRender;
        private float cScale = 1;

        public void ZoomToFitRect(RectangleF pRect)
        {
            cScale = (float)(pRect.Height * 0.9 / Math.Max(SceneToRender.cLengthInFeet, 1));
        }

        /// <summary>
        /// The pole standing on the groundline, a tenth of it buried.
        /// </summary>
        public void DrawAll(RectangleF pRect, Graphics g, bool pSelection)
        {
            float lLength = (float)SceneToRender.cLengthInFeet * cScale;
            float lGround = pRect.Bottom - lLength / 10;
            g.Clear(Color.White);
            g.FillRectangle(Brushes.SaddleBrown, pRect.Left + pRect.Width / 2 - 6, lGround - lLength * 0.9f, 12, lLength);
            g.DrawLine(Pens.DarkGreen, pRect.Left, lGround, pRect.Right, lGround);
        }
    }

    public class PPL3DView : Form
    {
        private PPLMain cPPLMain;

        public PPL3DView(PPLMain pPPLMain)
        {
            cPPLMain = pPPLMain;
            Text = "3D View";
        }

        public void SaveToFile(string pPath, string pCaption, Size pSize)
        {
            using (Bitmap lImage = new Bitmap(pSize.Width, pSize.Height))
            using (Graphics g = Graphics.FromImage(lImage))
            {
                g.Clear(Color.LightSkyBlue);
                g.FillPolygon(Brushes.OliveDrab, new[] { new Point(0, pSize.Height * 3 / 4), new Point(pSize.Width / 2, pSize.Height / 2), new Point(pSize.Width, pSize.Height * 3 / 4), new Point(pSize.Width / 2, pSize.Height) });
                g.FillRectangle(Brushes.SaddleBrown, pSize.Width / 2 - 5, pSize.Height / 10, 10, pSize.Height * 13 / 20);
                g.DrawString(cPPLMain.GetPole().cName, SystemFonts.DefaultFont, Brushes.Black, 10, 10);
                lImage.Save(pPath, ImageFormat.Png);
            }
        }
    }

    public class CapacityReport
    {
        private PPLMain cPPLMain;

        public CapacityReport(PPLMain pPPLMain)
        {
            cPPLMain = pPPLMain;
        }

        /// <summary>
        /// A bar filled to the active load case's capacity in percent, red above 100.
        /// </summary>
        public void SaveMeterImage(string pPath)
        {
            double lCapacity = cPPLMain.CurrentPoleLoadInfo.cLAC.cCapacity;
            using (Bitmap lImage = new Bitmap(320, 60))
            using (Graphics g = Graphics.FromImage(lImage))
            {
                g.Clear(Color.White);
                g.FillRectangle((lCapacity > 100) ? Brushes.Red : Brushes.ForestGreen, 10, 10, (int)(3 * Math.Min(lCapacity, 100)), 25);
                g.DrawRectangle(Pens.Black, 10, 10, 300, 25);
                g.DrawString(lCapacity + " %", SystemFonts.DefaultFont, Brushes.Black, 10, 40);
                lImage.Save(pPath, ImageFormat.Png);
            }
        }
    }
}
