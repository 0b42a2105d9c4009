/*
 * Checks that UseConfig.Get_Config_ConnectionString reads a named connection string from
 * Config\BP_App.config under UseConfig.App_Folder.
 */
using System.IO;
using BP_selfUpdate;
using Xunit;

namespace Tests
{
    public class UseConfigTests
    {
        [Fact]
        public void Reads_UPDATE_from_Config_BP_App_config_and_says_false_when_missing()
        {
            string app = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "useconfig_" + Path.GetRandomFileName())).FullName;
            // A fresh random folder starts with no config file, so the first call finds none.
            UseConfig.App_Folder = app;
            string cs;
            Assert.False(UseConfig.Get_Config_ConnectionString("UPDATE", out cs)); // no file

            Directory.CreateDirectory(Path.Combine(app, "Config"));
            File.WriteAllText(Path.Combine(app, "Config", "BP_App.config"),
                "<?xml version=\"1.0\"?><configuration><connectionStrings>"
                + "<add name=\"UPDATE\" connectionString=\"Data Source=127.0.0.1,14330;Initial Catalog=U;Encrypt=false\" />"
                + "</connectionStrings></configuration>");
            Assert.True(UseConfig.Get_Config_ConnectionString("UPDATE", out cs));
            Assert.Equal("Data Source=127.0.0.1,14330;Initial Catalog=U;Encrypt=false", cs);
            // An unknown name returns false and sets the out value to an empty string, not null.
            Assert.False(UseConfig.Get_Config_ConnectionString("OTHER", out cs)); // no entry
            Assert.Equal(string.Empty, cs);
        }
    }
}
