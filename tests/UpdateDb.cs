using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using UpdateDbServer;

namespace Tests
{
    // An application folder and an update database folder served by the stand-in, as a starter sees them.
    // The starter's folder is Application.StartupPath, fixed when each part's class is initialised;
    // under the test host that is the SDK's folder, so the tests point it, once, at their own folder.
    public sealed class UpdateDb : IDisposable
    {
        public static readonly string App = Path.Combine(Path.GetTempPath(), "bp_app_" + System.Diagnostics.Process.GetCurrentProcess().Id);
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "bp_db_" + Guid.NewGuid().ToString("N"));
        private readonly TdsServer server;

        static UpdateDb()
        {
            foreach (Type part in new[] { typeof(BP_selfUpdate.SelfUpdate), typeof(FenvaVik.ClientUpdate) })
                part.GetField("Project_FolderFullName", BindingFlags.Public | BindingFlags.Static).SetValue(null, App);
        }

        public UpdateDb(string settings = "")
        {
            if (Directory.Exists(App))
                Directory.Delete(App, true);
            Directory.CreateDirectory(App);
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Folder + ".ini", settings);
            server = new TdsServer(new UpdateDatabase(Folder), 0);
            server.Start();
            Put(App, @"Config\BP_App.config", Config("FOIS_UPDATE"));
        }

        public string Config(string catalog)
        {
            return "<?xml version=\"1.0\"?><configuration><connectionStrings><add name=\"UPDATE\" connectionString=\"Data Source=localhost,"
                   + server.Port + ";Initial Catalog=" + catalog + ";User ID=u;Password=p;Encrypt=false;Pooling=false;ConnectRetryCount=0\" /></connectionStrings></configuration>";
        }

        public static string Put(string root, string name, string text, DateTime? lastWrite = null)
        {
            string path = Path.Combine(root, name.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            File.SetLastWriteTime(path, lastWrite ?? new DateTime(2020, 1, 2, 3, 4, 5));
            return path;
        }

        public static string Read(string root, string name)
        {
            return File.ReadAllText(Path.Combine(root, name.Replace('\\', Path.DirectorySeparatorChar)));
        }

        // closes each message box that the code under test shows, with the given answer, and records its text
        public static string AnswerMessageBoxes(DialogResult answer, Action run)
        {
            string texts = "";
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                    if (form.Modal)
                    {
                        // Mono's message box keeps its text in a private field
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        texts += form.Text + ": " + (text != null ? text.GetValue(form) : "") + "\n";
                        form.DialogResult = answer;
                    }
            };
            timer.Start();
            try { run(); }
            finally { timer.Stop(); }
            return texts;
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(Folder, true);
            File.Delete(Folder + ".ini");
        }
    }
}
