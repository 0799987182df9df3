/*
 * Starts the external update installer that sits beside the running executable, named by the
 * UpdateExecutable setting, handing it the download URL from AppState.PrinterInfo and this
 * executable's path. InstallUpdate returns true once the process has started; otherwise it logs
 * the error and returns false, or rethrows when throwErr is set. The path fields are computed once
 * from the entry assembly when the class is first used.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SELVILOR.Printer
{
    internal static class UpdateHelper
    {
        public static string InstallerFileName { get { return SELVILOR.Printer.Properties.Settings.Default.UpdateExecutable; } }
        public static string ExePath = Assembly.GetEntryAssembly().Location;
        public static string ExeDir = Path.GetDirectoryName(ExePath);
        public static string ExeFileName = Path.GetFileNameWithoutExtension(ExePath);
        public static string TempFolder = Path.GetTempPath();

        public static bool InstallUpdate(bool throwErr = false)
        {
            try
            {
                var psi = CreateProcessStartInfo();
                var p = LaunchInstaller(psi);
                if (Process.GetProcessById(p.Id) == null)
                    throw new Exception("Updater failed to start.");
                return true;
            }
            catch (Exception ex)
            {
                if (throwErr)
                    throw;
                AppState.Debug_WriteLine("Error Installing Update: " + ex.Message);
                return false;
            }
        }

        private static ProcessStartInfo CreateProcessStartInfo()
        {
            var args = CreateProcessStartInfoArgs();
            return new ProcessStartInfo(Path.Combine(ExeDir, InstallerFileName), args);
        }

        private static string CreateProcessStartInfoArgs()
        {
            // Double quotes in the URL become %22 so they cannot close the quoted argument early,
            // and a null URL becomes an empty one; for example a"b gives -s "a%22b".
            string p1 = "-s \"" + (AppState.PrinterInfo.Update_DownloadUrl ?? "").Replace("\"", "%22") + "\"";
            string p2 = "-t \"" + Assembly.GetEntryAssembly().Location + "\"";
            string p3 = "-r";
            return string.Join(" ", new string[] { p1, p2, p3 });
        }

        private static Process LaunchInstaller(ProcessStartInfo startInfo)
        {
            // Starts the file directly with no console window; UseShellExecute must be false for
            // CreateNoWindow to take effect.
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            return Process.Start(startInfo);
        }

    }
}
