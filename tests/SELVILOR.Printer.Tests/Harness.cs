using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FaxApi;
using SELVILOR.Printer;
using SELVILOR.Printer.Properties;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SELVILOR.Printer.Tests
{
    /// <summary>
    /// What every test stands on: the fax API stand-in in process, the program pointed at it as
    /// Program.Main does, one UI thread with a message loop for the forms, and reflection to reach
    /// their private controls and handlers.
    /// </summary>
    public static class Harness
    {
        public static readonly string SeedData = Path.Combine(
            Path.GetDirectoryName(typeof(FaxApiServer).Assembly.Location), "data.json");

        public static FaxApiServer Api { get; private set; }

        static Harness()
        {
            Api = new FaxApiServer(0, SeedData, Path.Combine(Path.GetTempPath(), "outbox-" + Guid.NewGuid().ToString("N")));
            Api.Start();
            // Mono's settings provider saves every setting not assigned in this process as empty,
            // and a setting first read after that Save reads the empty value (UpdateExecutable
            // would lose its default "Updater.exe"), so every setting is read before the Save.
            foreach (System.Configuration.SettingsProperty property in Settings.Default.Properties)
                _ = Settings.Default[property.Name];
            Settings.Default.APIEndpoint = Api.Endpoint;
            Settings.Default.HideUpdate = false;
            Settings.Default.Save();
            PointAt(Api.Endpoint);
            AppState.Debug = false;
        }

        /// <summary>The same templates Program.Main sets.</summary>
        public static void PointAt(string endpoint)
        {
            string template = endpoint + "/REST/{0}/json";
            WF.SDK.Fax.FaxInterface.RestUrlTemplate = template;
            WF.SDK.Mgt.ContactInterface.RestUrlTemplate = template;
            WF.SDK.Mgt.SecurityInterface.RestUrlTemplate = template;
            WF.SDK.Mgt.ProfileInterface.RestUrlTemplate = template;
            WF.SDK.Mgt.SetupInterface.RestUrlTemplate = template;
            AppState.APIEndpoint = endpoint;
        }

        /// <summary>
        /// A fresh start: the stand-in's seed data and an empty outbox, no open windows, no
        /// documents, empty caches, and AppAuth signed in as the given login through
        /// StartupProcessing.
        /// </summary>
        public static void Reset(string user = "demo", string pass = "demo1234")
        {
            Ui.CloseAll();
            Api.Stop();
            Api = new FaxApiServer(Api.Port, SeedData, Path.Combine(Path.GetTempPath(), "outbox-" + Guid.NewGuid().ToString("N")));
            Api.Start();
            PointAt(Api.Endpoint);
            AppState.AppDocs.Clear();
            AppState.ContactManager.FlushCache();
            AppState.SecurityManager.FlushCache();
            AppState.ProfileManager.FlushCache();
            AppState.AppAuth = new AppAuth() { User = user, Pass = pass };
            if (user != null)
                AppState.AppAuth.StartupProcessing();
        }

        /// <summary>
        /// Opens the main window as Program.Start does. The stand-in holds its answers until the
        /// window is shown: frmMain's startup thread invokes on the window once it has signed in,
        /// which needs the window's handle, and the stand-in answers faster than a real service.
        /// </summary>
        public static frmMain ShowMain()
        {
            var sync = Field<object>(Api, "_sync");
            lock (sync)
                return Ui.Get(() => { var main = new frmMain(); main.Show(); return main; });
        }

        public static T Field<T>(object obj, string name)
        {
            return (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
        }

        public static object Call(object obj, string name, params object[] args)
        {
            var type = obj as Type ?? obj.GetType();
            var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length);
            return method.Invoke(obj is Type ? null : obj, args);
        }

        /// <summary>Polls until the condition holds; false after the timeout.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 30000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                if (condition())
                    return true;
                Thread.Sleep(50);
            }
            return condition();
        }
    }

    /// <summary>
    /// One UI thread with a message loop, as the program's Application.Run gives it. Forms are
    /// created and driven here so that the program's Invoke calls from its worker threads land.
    /// </summary>
    public static class Ui
    {
        static Form host;

        static Ui()
        {
            // The thread must not touch this class's static fields while its type initializer
            // runs here, so the window comes back through a local.
            var ready = new ManualResetEvent(false);
            Form window = null;
            var thread = new Thread(() =>
            {
                window = new Form();
                var handle = window.Handle;
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            host = window;
        }

        public static T Get<T>(Func<T> func)
        {
            return (T)host.Invoke(func);
        }

        public static void Run(Action action)
        {
            host.Invoke(action);
        }

        /// <summary>Queues the action and returns at once: for handlers that open a modal window.</summary>
        public static void Post(Action action)
        {
            host.BeginInvoke(action);
        }

        public static T Open<T>() where T : Form
        {
            return Get(() => Application.OpenForms.OfType<T>().FirstOrDefault());
        }

        /// <summary>Waits for a modal window of the given type and returns it.</summary>
        public static T WaitOpen<T>(int timeoutMs = 30000) where T : Form
        {
            T form = null;
            Harness.WaitFor(() => (form = Open<T>()) != null, timeoutMs);
            return form;
        }

        /// <summary>
        /// Waits for a message box, closes it, and returns its caption and text joined by "|".
        /// Null when none opened.
        /// </summary>
        public static string TakeMessageBox(int timeoutMs = 30000)
        {
            Form box = null;
            Harness.WaitFor(() => (box = Get(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"))) != null, timeoutMs);
            if (box == null)
                return null;
            return Get(() =>
            {
                var text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(box);
                string shown = box.Text + "|" + text;
                box.Close();
                return shown;
            });
        }

        /// <summary>Closes every window the program opened.</summary>
        public static void CloseAll()
        {
            Run(() =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f != host).Reverse().ToList())
                {
                    form.Close();
                    form.Dispose();
                }
            });
        }
    }
}
