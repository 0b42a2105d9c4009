/*
 * Checks that SelfUpdate.Check_selfUpdate copies Config\BP_App.config and Lib\Update\FenvaVik.dll
 * from the update database's folder (db.Folder) into UpdateDb.App with the database's write times.
 * It also checks that the installed library is kept when the database lacks it or cannot read it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using BP_selfUpdate;
using Xunit;

namespace Tests
{
    public class SelfUpdateTests
    {
        [Fact]
        public void Replaces_config_and_FenvaVik_with_the_served_bytes_and_time()
        {
            using (var db = new UpdateDb())
            {
                // Distinct times for the config and the library show that each copied file takes
                // its own served time, not the time of the copy.
                DateTime configTime = new DateTime(2024, 5, 6, 7, 8, 9), libTime = new DateTime(2023, 1, 1, 12, 0, 0);
                // The served config differs from the installed one only by an XML comment, so it
                // still names FOIS_UPDATE, and an equal read-back proves the file was replaced.
                string served = db.Config("FOIS_UPDATE").Replace("<configuration>", "<configuration><!-- served -->");
                UpdateDb.Put(db.Folder, @"Config\BP_App.config", served, configTime);
                UpdateDb.Put(db.Folder, @"Lib\Update\FenvaVik.dll", "new library", libTime);

                SelfUpdate.Check_selfUpdate();

                Assert.Equal(served, UpdateDb.Read(UpdateDb.App, @"Config\BP_App.config"));
                Assert.Equal("new library", UpdateDb.Read(UpdateDb.App, @"Lib\Update\FenvaVik.dll"));
                Assert.Equal(configTime, File.GetLastWriteTime(Path.Combine(UpdateDb.App, "Config", "BP_App.config")));
                Assert.Equal(libTime, File.GetLastWriteTime(Path.Combine(UpdateDb.App, "Lib", "Update", "FenvaVik.dll")));
            }
        }

        [Fact]
        public void Falls_back_to_FOIS_UPDATE_and_leaves_alone_the_file_the_database_lacks_or_fails_to_serve()
        {
            using (var db = new UpdateDb())
            {
                // The installed config names a catalog UPDATE_GONE, yet the asserts below expect
                // the config from db.Folder to be installed.
                UpdateDb.Put(UpdateDb.App, @"Config\BP_App.config", db.Config("UPDATE_GONE"));
                UpdateDb.Put(UpdateDb.App, @"Lib\Update\FenvaVik.dll", "old library");
                UpdateDb.Put(db.Folder, @"Config\BP_App.config", "<configuration />");

                SelfUpdate.Check_selfUpdate();

                Assert.Equal("<configuration />", UpdateDb.Read(UpdateDb.App, @"Config\BP_App.config"));
                Assert.Equal("old library", UpdateDb.Read(UpdateDb.App, @"Lib\Update\FenvaVik.dll"));

                // the database lists the library, but reading its contents fails: the old library stays
                UpdateDb.Put(UpdateDb.App, @"Config\BP_App.config", db.Config("FOIS_UPDATE"));
                Directory.CreateDirectory(Path.Combine(db.Folder, "Lib", "Update"));
                // A symlink to a missing target makes the library listed but unreadable; creating
                // it needs ln, so a Unix host.
                Process.Start("ln", "-s /nonexistent " + Path.Combine(db.Folder, "Lib", "Update", "FenvaVik.dll")).WaitForExit();

                // Check_selfUpdate would block on its error message box; AnswerMessageBoxes closes
                // each one with OK and returns their texts.
                string shown = UpdateDb.AnswerMessageBoxes(DialogResult.OK, SelfUpdate.Check_selfUpdate);

                Assert.Contains("SP_getCurrentFileBinary", shown);
                Assert.Equal("old library", UpdateDb.Read(UpdateDb.App, @"Lib\Update\FenvaVik.dll"));
            }
        }
    }
}
