/*
 * Holds the update-database connection settings for the self-update code and hands out connections
 * and commands built from them. Init must run first and succeed: it reads the UPDATE connection
 * string from the config in the given folder, applies the SqlConnectionTimeout setting, and tests
 * the connection, falling back to a fixed catalog name. CreateSqlConnection uses the builder that
 * Init filled in, and CreateSqlCommand applies the SqlCommandTimeout setting.
 */
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

namespace BP_selfUpdate {
    public static class SQL {
        private static SqlConnectionStringBuilder UPDATE_SqlConnectionStringBuilder;
        private static string                     UPDATE_ConnectionString;


        public static bool Init(string Project_FolderFullName) {
            UseConfig.App_Folder = Project_FolderFullName;

            if(!UseConfig.Get_Config_ConnectionString("UPDATE", out SQL.UPDATE_ConnectionString)) {
                MessageBox.Show(
                                "Обратитесь к Администратору!\n\n"
                                + "Не удалось получить строку подключения к источнику данных обновлений из файла конфигурации\n\n"
                                + "Прекращение работы модуля"
                               , "ФоИс ФБ ГРБС"
                               , MessageBoxButtons.OK
                               , MessageBoxIcon.Hand
                               );
                return false;
            }

            if(string.IsNullOrEmpty(SQL.UPDATE_ConnectionString)) {
                return false;
            }

            SQL.UPDATE_SqlConnectionStringBuilder = new SqlConnectionStringBuilder(SQL.UPDATE_ConnectionString);

            // On first use, reading this property loads the settings table through Properties,
            // which reads the config itself and sets UseConfig.App_Folder to the startup folder.
            if(Properties.SqlConnectionTimeout != null) {
                SQL.UPDATE_SqlConnectionStringBuilder.ConnectTimeout = (int)Properties.SqlConnectionTimeout;
            }

            if(!SQL.CheckCon(SQL.UPDATE_SqlConnectionStringBuilder)) { // пробуем имя по умолчанию
                SQL.UPDATE_SqlConnectionStringBuilder.InitialCatalog = "FOIS_UPDATE";

                if(!SQL.CheckCon(SQL.UPDATE_SqlConnectionStringBuilder)) {
                    return false;
                }

                SQL.UPDATE_ConnectionString = SQL.UPDATE_SqlConnectionStringBuilder.ConnectionString;
            }

            return true;
        } //~Init(string Project_FolderFullName)


        /// <summary>
        /// Uses the builder rather than the stored string, so the connect timeout applied in Init
        /// is included; before a successful Init the builder is null and this throws
        /// NullReferenceException.
        /// </summary>
        public static SqlConnection CreateSqlConnection() {
            return new SqlConnection(SQL.UPDATE_SqlConnectionStringBuilder.ConnectionString);
        }


        /// <summary>
        /// Unlike the Properties version, a failed test here is not logged.
        /// </summary>
        private static bool CheckCon(SqlConnectionStringBuilder test_SqlConnectionStringBuilder) {
            SqlConnection A_SqlConnection = new SqlConnection(test_SqlConnectionStringBuilder.ConnectionString);

            try {
                A_SqlConnection.Open();
                A_SqlConnection.Close();
            } catch {
                return false;
            }

            return true;
        } //~CheckCon()


        public static SqlCommand
        CreateSqlCommand (
        CommandType CType
      , string CText
      , ref SqlConnection This_SqlConnection
                       ) {
            SqlCommand ASqlCommand = new SqlCommand();

            // The connection is only attached, not opened; the caller opens and closes it, and the
            // ref parameter is never reassigned.
            ASqlCommand.Connection  = This_SqlConnection;
            ASqlCommand.CommandType = CType;
            ASqlCommand.CommandText = CText;

            if(Properties.SqlCommandTimeout != null) {
                ASqlCommand.CommandTimeout = (int)Properties.SqlCommandTimeout;
            }

            return ASqlCommand;
        } //~CreateSqlCommand()
    } //~class SQL
} //~namespace BP_selfUpdate
