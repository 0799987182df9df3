/*
 * Compares the running entry assembly's version with the latest version reported in
 * AppState.PrinterInfo, and sets NeedsUpdate when the installed one is older. The static
 * constructor runs Setup once on first use of the class; Setup can be called again later. Ready
 * stays false until a latest version has been read and parsed.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using WF.SDK.Models;
using WF.SDK.Mgt;
using WF.SDK.Common;

namespace SELVILOR.Printer
{
    public static class VersionHelper
    {
        public static bool Ready = false;
        public static bool NeedsUpdate = false;
        public static Version InstalledVersion = null;
        public static Version LatestVersion = null;

        static VersionHelper()
        {
            NeedsUpdate = false;
            VersionHelper.Setup();
        }//end-ctor

        public static void Setup()
        {
            var assemblyName = Assembly.GetEntryAssembly().GetName();
            InstalledVersion = assemblyName.Version;

            // Without a reported version, Setup returns leaving Ready and NeedsUpdate as they
            // were.
            if (AppState.PrinterInfo == null || string.IsNullOrEmpty(AppState.PrinterInfo.LatestVersion)) return;
            // A version string that Version cannot parse makes this constructor throw out of
            // Setup.
            LatestVersion = new Version(AppState.PrinterInfo.LatestVersion);
            //Standard compare
            NeedsUpdate = InstalledVersion.CompareTo(LatestVersion) < 0;
            Ready = true;
        }//end-method Setup
    }//end-class VersionHelper
}//end-namespace WF.Printer
