/*
 * Reads named connection strings from Config\BP_App.config under the folder held in the shared
 * App_Folder field, which callers must set first. Open_Config maps that path through
 * ConfigurationManager, and Get_Config_ConnectionString returns a setting only when the file
 * exists and the entry is not blank.
 */
using System;
using System.Configuration;

namespace BP_selfUpdate {
    public static class UseConfig {
        // - 0. Params
        public static string App_Folder;

        private static readonly string Config_FileName = @"Config\BP_App.config";


        private static bool Open_Config(out Configuration config) {
            config = null;

            if(string.IsNullOrEmpty(UseConfig.App_Folder)) {
                return false;
            }

            var configFile = new ExeConfigurationFileMap();

            configFile.ExeConfigFilename = UseConfig.App_Folder + "\\" + UseConfig.Config_FileName;

            try {
                config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
            } catch(Exception ex) {
                Logger.Write(ex);
                return false;
            }

            // OpenMappedExeConfiguration succeeds even when the file is missing, so HasFile is the
            // check for an absent config.
            if(!config.HasFile) {
                config.ConnectionStrings.ConnectionStrings.Clear();
                return false;
            }

            return true;
        } //~Open_Config(out Configuration config)

        public static bool Get_Config_ConnectionString(string ConnectionStringSettings_Name, out string ConnectionString) {
            // ConnectionString is string.Empty on every false return.
            ConnectionString = string.Empty;

            if(string.IsNullOrEmpty(ConnectionStringSettings_Name)) {
                return false;
            }

            Configuration config;
            if(!UseConfig.Open_Config(out config)) {
                return false;
            }

            ConnectionStringSettings setting = config.ConnectionStrings.ConnectionStrings[ConnectionStringSettings_Name];
            if(setting == null) {
                return false;
            }

            string ResultConnectionString = setting.ConnectionString;

            if(string.IsNullOrEmpty(ResultConnectionString)) {
                return false;
            }

            // Catches whitespace-only values: "   " trims to length 0 and returns false.
            if(ResultConnectionString.Trim().Length == 0) {
                return false;
            }

            ConnectionString = ResultConnectionString;

            return true;
        } //~Get_Config_ConnectionString(string ConnectionStringSettings_Name, out string ConnectionString)
    }
} //~namespace BP_selfUpdate
