/*
 * Configures the fax SDK's REST endpoints and the TLS protocols, then starts the tray application
 * only in the first running copy, using a named mutex to detect others. Start optionally opens a
 * named-pipe server, upgrades saved user settings once and runs the main form's message loop. When
 * the application exits, the exit handler tears down the pipe server, the mutex and the cached
 * forms.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Configuration;
using SELVILOR.Printer.Properties;
using System.Net;

namespace SELVILOR.Printer
{
    static class Program
    {
        /// <summary>
        /// Only the first running copy creates and owns this named mutex, so createdNew is true
        /// only there. The createdNew field below must have no initializer: static initializers
        /// run in order and one would overwrite the value set here.
        /// </summary>
        private static Mutex mutex = new Mutex(true, "{8F6F0AC4-B9A1-45fd-A8D1-72F0476BDE8A}", out createdNew);
        private static bool createdNew;
        private static string url = ConfigurationManager.AppSettings["APIEndpoint"];
        private static string encoding = ConfigurationManager.AppSettings["APIEncoding"];
        /// <summary>
        /// Returns the configured label lower-cased; it is read from config on every access.
        /// </summary>
        public static string Whitelabel
        {
            get
            {
                return ConfigurationManager.AppSettings.Get("Whitelabel").ToLower();
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // These settings values are used here rather than the two static fields above when
            // building the SDK endpoints.
            string interfaceUrl = AppState.AppSettings.APIEndpoint;
            string apiEncoding = AppState.AppSettings.APIEncoding;
            // Subscribed before the single-instance check, so the cleanup handler is in place
            // whichever branch runs below.
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

            //setup api endpoints
            WF.SDK.Fax.FaxInterface.AppSource = "ApiPrintDriver";
            // Each SDK template is endpoint + "/REST/{0}/" + encoding, so endpoint "E" and
            // encoding "X" give "E/REST/{0}/X", with {0} left for the SDK to fill.
            WF.SDK.Fax.FaxInterface.RestUrlTemplate = interfaceUrl + "/REST/{0}/" + apiEncoding;
            WF.SDK.Mgt.ContactInterface.RestUrlTemplate = interfaceUrl + "/REST/{0}/" + apiEncoding;
            WF.SDK.Mgt.SecurityInterface.RestUrlTemplate = interfaceUrl + "/REST/{0}/" + apiEncoding;
            WF.SDK.Mgt.ProfileInterface.RestUrlTemplate = interfaceUrl + "/REST/{0}/" + apiEncoding;
            WF.SDK.Mgt.SetupInterface.RestUrlTemplate = interfaceUrl + "/REST/{0}/" + apiEncoding;

            // This setting is process-wide and is made before any SDK call opens a connection,
            // allowing only TLS 1.1 and 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            // A later copy sees createdNew false, so the && skips WaitOne and the copy exits. In
            // the first copy the mutex is already owned, so a zero-timeout wait succeeds at once.
            if (createdNew && mutex.WaitOne(TimeSpan.Zero, true))
            {
                Start();
            }
            else
            {
                Application.Exit();
            }
        }

        private static void Start()
        {
            // The pipe server is only created when the configured message type is NamedPipes; the
            // other types start no listener here.
            if (AppState.AppSettings.VPDMessageType == VPDMessageType.NamedPipes)
            {
                PipeServer.CreateServer(null
                    , System.Text.Encoding.Unicode
                    , true
                    , 3
                    );
            }

            // Both calls must come before the first window is created, since
            // SetCompatibleTextRenderingDefault throws once any window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //initialize application
            if (Settings.Default.NewVersion)
            {
                // Upgrade carries previously stored user settings into the current ones. Clearing
                // NewVersion and saving means this runs only while the flag is true.
                Settings.Default.Upgrade();
                Settings.Default.NewVersion = false;
                Settings.Default.Save();
            }

            // main form
            Application.Run(new frmMain());
        }

        /// <summary>
        /// Each cleanup step has its own try/catch, so one failure is logged and the remaining
        /// steps still run. The pipe server goes first, then the mutex, then the forms.
        /// </summary>
        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            try
            {
                PipeServer.DestroyServer();
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine("Exception in Program.Application_ApplicationExit(): " + ex.ToString());
            }
            try
            {
                // Release comes before Dispose, because a disposed mutex can no longer be
                // released.
                mutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine("Exception in Program.Application_ApplicationExit(): " + ex.ToString());
            }
            try
            {
                mutex.Dispose();
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine("Exception in Program.Application_ApplicationExit(): " + ex.ToString());
            }
            try
            {
                AppState.FormInstance_Destroy(FormName.Debug);
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine("Exception in Program.Application_ApplicationExit(): " + ex.ToString());
            }
            try
            {
                AppState.FormInstance_Destroy(FormName.ContactSearch);
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine("Exception in Program.Application_ApplicationExit(): " + ex.ToString());
            }
            try
            {
                AppState.FormInstance_Destroy(FormName.Fax);
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine("Exception in Program.Application_ApplicationExit(): " + ex.ToString());
            }
            try
            {
                AppState.FormInstance_Destroy(FormName.Main);
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine("Exception in Program.Application_ApplicationExit(): " + ex.ToString());
            }
            try
            {
                AppState.FormInstance_Destroy(FormName.Update);
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine("Exception in Program.Application_ApplicationExit(): " + ex.ToString());
            }
        }
    }
}
