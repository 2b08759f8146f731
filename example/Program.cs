// The host's part, for a try: loads the pole file named on the command line into the stand-in host
// and calls the plug-in's Report as the host does.
using System;
using OCalcProReporting;
using PPL_Lib;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        PPLMain lPPLMain = new PPLMain();
        lPPLMain.LoadPole(args[0]);
        Report lReport = new Report();
        if (!lReport.IsApplicable(lPPLMain, lPPLMain.GetPole()))
        {
            Console.WriteLine("The " + lReport.Name + " does not apply to this pole.");
            return 1;
        }
        lReport.ShowReport(lPPLMain, lPPLMain.GetPole());
        lReport.Reset();
        return 0;
    }
}
