using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using FenvaVik;
using Xunit;

namespace Tests
{
    public class ClientUpdateTests
    {
        private static readonly string Fois = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FOIS.EXE"); // the stand-in, version 3.1.0.0
        /// <summary>
        /// New is the same instant as SoftwareVersionDateTime in the version row, and Old is
        /// earlier, so files placed in the application folder are older than the database's files.
        /// </summary>
        private static readonly DateTime Old = new DateTime(2020, 1, 2, 3, 4, 5), New = new DateTime(2026, 11, 30, 8, 0, 0);

        private static UpdateDb Database(string version, bool clear)
        {
            var db = new UpdateDb("[Version]\nSoftwareVersion=" + version + "\nSoftwareVersionDateTime=2026-11-30 08:00:00\nDatabaseVersion=3\nClearBeforeUpdate=" + (clear ? 1 : 0) + "\n");
            File.Copy(Fois, Path.Combine(UpdateDb.App, "FOIS.EXE"));
            File.WriteAllBytes(Path.Combine(db.Folder, "FOIS.EXE"), File.ReadAllBytes(Fois));
            File.AppendAllText(Path.Combine(db.Folder, "FOIS.EXE"), "new build");
            File.SetLastWriteTime(Path.Combine(db.Folder, "FOIS.EXE"), New);
            return db;
        }

        private static string Run()
        {
            // Every message box is answered with Cancel, and the text that was shown comes back,
            // so "" means no box appeared. The progress form is static, so it is closed even when
            // the check throws, which keeps it from reaching the next test; the ?. covers runs
            // that never created it.
            try { return UpdateDb.AnswerMessageBoxes(DialogResult.Cancel, ClientUpdate.Check_clientUpdate); }
            finally { ClientUpdate.updateProgress_Form?.Close(); }
        }

        [Fact]
        public void Update_downloads_missing_and_changed_files_keeps_unchanged_and_user_files()
        {
            using (var db = Database("3.2.0.0", false))
            {
                UpdateDb.Put(db.Folder, @"Lib\Reports.dll", "reports", New);
                UpdateDb.Put(db.Folder, "same.txt", "same", New);
                UpdateDb.Put(db.Folder, "changed.txt", "AAAA", New);
                UpdateDb.Put(db.Folder, "longer.txt", "longer text", New);
                UpdateDb.Put(db.Folder, "settingsPPD.ini", "server settings", New);
                UpdateDb.Put(db.Folder, "debug.pdb", "symbols", New);
                Directory.CreateDirectory(Path.Combine(db.Folder, "Docs"));
                UpdateDb.Put(UpdateDb.App, "same.txt", "same", Old);
                UpdateDb.Put(UpdateDb.App, "changed.txt", "BBBB", Old);
                UpdateDb.Put(UpdateDb.App, "longer.txt", "short", Old);
                UpdateDb.Put(UpdateDb.App, "settingsPPD.ini", "my settings", Old);

                Assert.Equal("", Run());

                Assert.Equal(File.ReadAllBytes(Path.Combine(db.Folder, "FOIS.EXE")), File.ReadAllBytes(Path.Combine(UpdateDb.App, "FOIS.EXE")));
                Assert.Equal("reports", UpdateDb.Read(UpdateDb.App, @"Lib\Reports.dll"));
                // A downloaded file takes the database's write time rather than the time of the
                // download.
                Assert.Equal(New, File.GetLastWriteTime(Path.Combine(UpdateDb.App, "Lib", "Reports.dll")));
                Assert.Equal(Old, File.GetLastWriteTime(Path.Combine(UpdateDb.App, "same.txt")));
                Assert.Equal("AAAA", UpdateDb.Read(UpdateDb.App, "changed.txt"));
                Assert.Equal("longer text", UpdateDb.Read(UpdateDb.App, "longer.txt"));
                Assert.Equal("my settings", UpdateDb.Read(UpdateDb.App, "settingsPPD.ini"));
                Assert.False(File.Exists(Path.Combine(UpdateDb.App, "debug.pdb")));
                // The database's Docs folder holds no files, yet it is still created in the
                // application folder.
                Assert.True(Directory.Exists(Path.Combine(UpdateDb.App, "Docs")));
            }
        }

        [Fact]
        public void Repair_at_the_same_version_restores_only_missing_folders_and_files()
        {
            using (var db = Database("3.1.0.0", false))
            {
                UpdateDb.Put(db.Folder, @"Lib\Reports.dll", "reports", New);
                UpdateDb.Put(db.Folder, "changed.txt", "AAAA", New);
                Directory.CreateDirectory(Path.Combine(db.Folder, "Docs"));
                UpdateDb.Put(UpdateDb.App, "changed.txt", "BBBB", Old);

                // At the same version nothing that exists is compared: FOIS.EXE and changed.txt
                // keep their local content, and only the missing Reports.dll and Docs are created.
                Assert.Equal("", Run());

                Assert.Equal(File.ReadAllBytes(Fois), File.ReadAllBytes(Path.Combine(UpdateDb.App, "FOIS.EXE")));
                Assert.Equal("reports", UpdateDb.Read(UpdateDb.App, @"Lib\Reports.dll"));
                Assert.Equal("BBBB", UpdateDb.Read(UpdateDb.App, "changed.txt"));
                Assert.True(Directory.Exists(Path.Combine(UpdateDb.App, "Docs")));
            }
        }

        // Mono can't change folder ACLs (NOTES.md): the application folder holds no folder that the clearing would delete;
        // Mono lists files with forward slashes, so the kept project and user files stand at the top of the folder
        [Fact]
        public void Clearing_before_update_deletes_other_files_once_per_version_and_keeps_project_and_user_files()
        {
            using (var db = Database("3.2.0.0", true))
            {
                UpdateDb.Put(db.Folder, "new.txt", "new", New);
                UpdateDb.Put(UpdateDb.App, "old.txt", "old");
                UpdateDb.Put(UpdateDb.App, "BP_STARTER.exe", "starter");
                UpdateDb.Put(UpdateDb.App, "settingsPPD.ini", "my settings");

                Assert.Equal("", Run());

                Assert.False(File.Exists(Path.Combine(UpdateDb.App, "old.txt")));
                Assert.False(File.Exists(Path.Combine(UpdateDb.App, "Config", "BP_App.config")));
                Assert.Equal("new", UpdateDb.Read(UpdateDb.App, "new.txt"));
                Assert.Equal(File.ReadAllBytes(Path.Combine(db.Folder, "FOIS.EXE")), File.ReadAllBytes(Path.Combine(UpdateDb.App, "FOIS.EXE")));
                Assert.Equal("starter", UpdateDb.Read(UpdateDb.App, "BP_STARTER.exe"));
                Assert.Equal("my settings", UpdateDb.Read(UpdateDb.App, "settingsPPD.ini"));
                // The clearing records the version it cleared for, and the second run below relies
                // on that record.
                Assert.Contains("VersionNumber=\"3.2.0.0\"", UpdateDb.Read(UpdateDb.App, @"LocalSettings\LastVersionClearFilesInfo.xml"));

                // cleared for 3.2.0.0 already: a second run keeps what is there
                File.Copy(Fois, Path.Combine(UpdateDb.App, "FOIS.EXE"), true);
                UpdateDb.Put(UpdateDb.App, @"Config\BP_App.config", db.Config("FOIS_UPDATE"));
                UpdateDb.Put(UpdateDb.App, "old.txt", "old");
                Assert.Equal("", Run());
                Assert.Equal("old", UpdateDb.Read(UpdateDb.App, "old.txt"));
            }
        }

        [Fact]
        public void Cancel_while_FOIS_runs_stops_the_update()
        {
            // a process named FOIS: Mono names a process after its binary, so the stand-in runs under a copy of mono named FOIS
            string host = Path.Combine(Path.GetTempPath(), "fois_host_" + Process.GetCurrentProcess().Id, "FOIS");
            Directory.CreateDirectory(Path.GetDirectoryName(host));
            File.Copy("/usr/bin/mono-sgen", host, true);
            using (var db = Database("3.2.0.0", false))
            using (Process fois = Process.Start(new ProcessStartInfo(host, "\"" + Fois + "\"") { UseShellExecute = false }))
            {
                try
                {
                    UpdateDb.Put(db.Folder, "new.txt", "new", New);
                    // Waits until the copied host is visible as a process named FOIS; without this
                    // wait, the check could run before FOIS exists and find no running copy.
                    while (Process.GetProcessesByName("FOIS").Length == 0)
                        System.Threading.Thread.Sleep(50);

                    string shown = Run();

                    // Each box appears as its caption, a colon and its text. The first is the
                    // warning that a new version exists with a count of 1 running copy, and the
                    // second is the stop notice after Cancel.
                    Assert.Equal("Обновление программы: Внимание!!! Доступна новая версия программы.\nДля проведения обновления закройте все копии программы.\n\nВ данный момент запущено: 1\n"
                                 + "Прекращение работы модуля Обновления: Прервано пользователем.\n", shown);
                    Assert.False(File.Exists(Path.Combine(UpdateDb.App, "new.txt")));
                    Assert.Equal(File.ReadAllBytes(Fois), File.ReadAllBytes(Path.Combine(UpdateDb.App, "FOIS.EXE")));
                }
                finally { fois.Kill(); }
            }
        }
    }
}
