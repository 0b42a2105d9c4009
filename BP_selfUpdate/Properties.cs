/*
 * Loads key/value settings from the SET_GlobalsProperties table of the update database into a
 * static Hashtable, and exposes two of them as cached nullable integer timeouts. A timeout getter
 * calls Get, which loads the table on first use through Get_SET_GlobalsProperties. That method
 * reads the UPDATE connection string from the config via UseConfig, tests it, and falls back to a
 * fixed catalog name if the test fails. A failure at any step is logged and yields null, so
 * callers treat a null timeout as unset.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace BP_selfUpdate {
    // Properties of UPDATE database
    public static class Properties {
        /// <summary>
        /// Working copies of the UPDATE connection: the string is kept across loads, while the
        /// builder is rebuilt on every load.
        /// </summary>
        private static SqlConnectionStringBuilder UPDATE_SqlConnectionStringBuilder;
        private static string UPDATE_ConnectionString;


        /// <summary>
        /// Opens and closes a connection only to prove the settings work; any exception is logged
        /// and reported as false.
        /// </summary>
        private static bool
        CheckCon (
        SqlConnectionStringBuilder test_SqlConnectionStringBuilder
                ) {
            SqlConnection A_SqlConnection = new SqlConnection(test_SqlConnectionStringBuilder.ConnectionString);

            try {
                A_SqlConnection.Open();
                A_SqlConnection.Close();
            } catch (Exception ex) {
                Logger.Write(ex);
                return false;
            }

            return true;
        } //~CheckCon()


        private static Hashtable Properties_Hashtable = new Hashtable();
        private static bool Get_SET_GlobalsProperties() {
            // The config file is read only while no connection string is cached; once one is
            // stored, later loads reuse it and leave UseConfig.App_Folder alone.
            if(string.IsNullOrEmpty(Properties.UPDATE_ConnectionString)) {
                UseConfig.App_Folder = System.Windows.Forms.Application.StartupPath;

                if(!UseConfig.Get_Config_ConnectionString("UPDATE", out Properties.UPDATE_ConnectionString)) {
                    return false;
                }

                if(string.IsNullOrEmpty(Properties.UPDATE_ConnectionString)) {
                    return false;
                }
            }

            Properties.UPDATE_SqlConnectionStringBuilder = new SqlConnectionStringBuilder(Properties.UPDATE_ConnectionString);

            if(!Properties.CheckCon(Properties.UPDATE_SqlConnectionStringBuilder)) { // пробуем имя по умолчанию
                // Only the catalog changes; the server, credentials and other keys from the config
                // stay as they were.
                Properties.UPDATE_SqlConnectionStringBuilder.InitialCatalog = "FOIS_UPDATE";

                if(!Properties.CheckCon(Properties.UPDATE_SqlConnectionStringBuilder)) {
                    return false;
                }

                // Storing the rebuilt string means a later reload tests the fallback catalog first
                // and passes without a retry.
                Properties.UPDATE_ConnectionString = Properties.UPDATE_SqlConnectionStringBuilder.ConnectionString;
            }

            SqlConnection A_SqlConnection = new SqlConnection(Properties.UPDATE_ConnectionString);

            try {
                A_SqlConnection.Open();
            } catch(Exception ex) {
                Logger.Write(ex);
                return false;
            }

            SqlCommand A_SqlCommand = new SqlCommand();

            A_SqlCommand.Connection = A_SqlConnection;
            A_SqlCommand.CommandType = System.Data.CommandType.Text;
            A_SqlCommand.CommandText = "select P_Key, P_Value from SET_GlobalsProperties where IS_DELETED = 0 order by P_Key";

            SqlDataReader A_SqlDataReader = null;

            try {
                A_SqlDataReader = A_SqlCommand.ExecuteReader();
            } catch(Exception ex) {
                Logger.Write(ex);
                A_SqlConnection.Close();
                return false;
            }

            if(A_SqlDataReader == null) {
                return false;
            }

            // Clearing first makes a reload replace the table rather than add to it.
            Properties.Properties_Hashtable.Clear();

            while(A_SqlDataReader.Read()) {
                // Hashtable.Add throws ArgumentException if two non-deleted rows share a P_Key,
                // and nothing in this method catches it.
                Properties.Properties_Hashtable.Add(A_SqlDataReader["P_Key"], A_SqlDataReader["P_Value"]);
            }

            try {
                A_SqlDataReader.Close();
            } catch(Exception ex) {
                Logger.Write(ex);
                return false;
            }

            // Closing the reader leaves the connection open, so it is closed here unless it is
            // already closed.
            if(A_SqlConnection.State != System.Data.ConnectionState.Closed) {
                try {
                    A_SqlConnection.Close();
                } catch(Exception ex) {
                    Logger.Write(ex);
                    return false;
                }
            }

            return true;
        } //~Get_SET_GlobalsProperties()
        private static object Get(object Key) {
            // An empty table triggers a load; if the query returns no rows the table stays empty,
            // and every later Get queries the database again.
            if((Properties.Properties_Hashtable.Values.Count == 0) && (!Properties.Get_SET_GlobalsProperties())) {
                return null;
            }

            // A key missing from the table gives null, the same as a failed load.
            if(Properties.Properties_Hashtable.ContainsKey(Key)) {
                return Properties.Properties_Hashtable[Key];
            }

            return null;
        } //~Get(object Key)


        private static readonly string SqlConnectionTimeout_PropertyKey = "SqlConnectionTimeout";
        private static int? _SqlConnectionTimeout = null;
        /// <summary>
        /// The value is cached only after a successful conversion, so a missing or unconvertible
        /// setting leaves it null and the next read retries the lookup; for example, P_Value "30"
        /// gives 30, while "abc" throws FormatException, is logged, and yields null.
        /// </summary>
        public static int? SqlConnectionTimeout {
            get {
                if(!Properties._SqlConnectionTimeout.HasValue) {
                    object AObject = Properties.Get(SqlConnectionTimeout_PropertyKey);

                    if(AObject != null) {
                        try {
                            Properties._SqlConnectionTimeout = Convert.ToInt32(AObject);
                        } catch(Exception ex) {
                            Logger.Write(ex);
                        }
                    } //~if(AObject != null)
                } //~if(!Properties._SqlConnectionTimeout.HasValue)

                return Properties._SqlConnectionTimeout;
            }
        }

        private static readonly string SqlCommandTimeout_PropertyKey = "SqlCommandTimeout";
        private static int? _SqlCommandTimeout = null;
        /// <summary>
        /// Same caching rule as SqlConnectionTimeout, keyed by SqlCommandTimeout.
        /// </summary>
        public static int? SqlCommandTimeout {
            get {
                if(!Properties._SqlCommandTimeout.HasValue) {
                    object AObject = Properties.Get(SqlCommandTimeout_PropertyKey);

                    if(AObject != null) {
                        try {
                            Properties._SqlCommandTimeout = Convert.ToInt32(AObject);
                        } catch(Exception ex) {
                            Logger.Write(ex);
                        }
                    } //~if(AObject != null)
                } //~if(!Properties._SqlCommandTimeout.HasValue)

                return Properties._SqlCommandTimeout;
            }
        }
    } //~class Properties
} //~namespace BP_selfUpdate
