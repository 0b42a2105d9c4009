/*
 * Replaces the application's config file and an update library with the current copies stored in
 * the update database. Check_selfUpdate initializes SQL and then, for each file, calls UpdateFile.
 * UpdateFile asks ExistsFile whether the database holds the file, moves the local copy to a .bak
 * file, and lets GetFile download the bytes and the stored last-write time through GetFileBinary
 * and GetFileLastWriteTime. The relative path under the startup folder doubles as the @FileName
 * key sent to the database. Errors are shown in message boxes and mostly reported as false or null
 * return values.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;

namespace BP_selfUpdate {
    public class SelfUpdate {
        /// <summary>
        /// Startup folder of the running executable; all destination paths are built under it.
        /// </summary>
        public static readonly string Project_FolderFullName = System.Windows.Forms.Application.StartupPath;
        /// <summary>
        /// Relative path of the application config; it is both the database key and the path under
        /// the startup folder, and it matches the file UseConfig reads.
        /// </summary>
        private static readonly string Config_FileName               = @"Config\BP_App.config";
        /// <summary>
        /// Folder for the library, relative to the startup folder; CheckDestFolder creates it when
        /// it is missing.
        /// </summary>
        private static readonly string LibsUpdate_FolderName         = @"Lib\Update";
        /// <summary>
        /// Relative path of the library, built from LibsUpdate_FolderName; the same string serves
        /// as the database key and as the path below the startup folder.
        /// </summary>
        private static readonly string clientUpdate_Lib_FileName     = LibsUpdate_FolderName + @"\" + @"FenvaVik.dll";
        /// <summary>
        /// The prefix and postfix wrap most error messages shown to the user.
        /// </summary>
        private static readonly string ErrorMessagePrefix = "Обратитесь к Администратору!\n\n";
        private static readonly string ErrorMessagePostfix = "\n\nПрекращение работы модуля самоОбновления";
        //- безопасность почти отсутствует...

        public static void Check_selfUpdate() {
            // Without a working update connection nothing is touched; SQL.Init has already shown a
            // message if the config could not be read.
            if(!SQL.Init(Project_FolderFullName)) {
                return;
            }

            // The config is replaced after SQL.Init has read its connection string, and SQL and
            // Properties keep the values they already cached, so the new config does not change
            // the connection used for the library update below.
            SelfUpdate.UpdateFile(Config_FileName, Project_FolderFullName + @"\" + Config_FileName);

            // The library is fetched only if its folder exists or can be created; the results of
            // both UpdateFile calls are ignored, so a failed config update does not stop the
            // library update.
            if(SelfUpdate.CheckDestFolder(Project_FolderFullName + @"\" + LibsUpdate_FolderName)) {
                SelfUpdate.UpdateFile(clientUpdate_Lib_FileName, Project_FolderFullName + @"\" + clientUpdate_Lib_FileName);
            }
        } //~Check_selfUpdate()

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so a missing Lib
        /// folder is created too; a failure shows a message, is logged, and returns false.
        /// </summary>
        private static bool CheckDestFolder(string DestFolder) {
            if(Directory.Exists(DestFolder)) {
                return true;
            }

            try {
                Directory.CreateDirectory(DestFolder);
            } catch(Exception ex) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Не удалось создать каталог <" + DestFolder + ">:\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return false;
            }

            return true;
        } //~CheckDestFolder(string DestFolder)

        private static bool
        UpdateFile (
        string FileName
      , string DestFileFullName
                   ) {
            // When the database does not report the file, the local copy is left untouched and
            // nothing is downloaded.
            if(!SelfUpdate.ExistsFile(FileName)) {
                return false;
            }

            // прежний файл откладывается в сторону, пока новый не получен и не записан
            string Backup_FileFullName = DestFileFullName + ".bak";
            // A stale backup from an earlier run is deleted first, because File.Move fails when
            // its target exists, and File.Delete does not throw for a missing file; for example,
            // <startup>\Config\BP_App.config moves to <startup>\Config\BP_App.config.bak.
            if(File.Exists(DestFileFullName)) {
                try {
                    File.Delete(Backup_FileFullName);
                    File.Move(DestFileFullName, Backup_FileFullName);
                } catch(Exception ex) {
                    MessageBox.Show(
                                    ErrorMessagePrefix
                                    + "Ошибка удаления файла <" + DestFileFullName + "> для его обновления:\n"
                                    + ex.Message
                                    + ErrorMessagePostfix
                                   );
                    Logger.Write(ex);
                    return false;
                }
            }

            // GetFile may leave a partly written or empty destination, so when a backup exists it
            // is copied back over it with overwrite and then removed; with no earlier file there
            // is no backup, and whatever GetFile created stays.
            if(!SelfUpdate.GetFile(FileName, DestFileFullName)) {
                if(File.Exists(Backup_FileFullName)) {
                    File.Copy(Backup_FileFullName, DestFileFullName, true);
                    File.Delete(Backup_FileFullName);
                }
                return false;
            }

            File.Delete(Backup_FileFullName);
            return true;
        } //~UpdateFile (string FileName, string DestFileFullName)

        private static bool GetFile(string FileName, string DestFileFullName) {
            // Both database reads happen before the byte array is checked, so a failed byte fetch
            // still runs the timestamp query and may show a second message; a null byte array
            // returns false before any destination file is created.
            byte[] CurrentFile = SelfUpdate.GetFileBinary(FileName);
            DateTime? CurrentFileLastWriteTime = SelfUpdate.GetFileLastWriteTime(FileName);

            if(CurrentFile == null) {
                return false;
            }

            FileStream Dest_FileStream = null;
            BinaryWriter Dest_BinaryWriter;

            try {
                // FileMode.Create creates the file or truncates an existing one; UpdateFile has
                // already moved any earlier copy aside.
                Dest_FileStream = new FileStream(DestFileFullName, FileMode.Create, FileAccess.Write);
            } catch(Exception ex) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Не удалось создать файл <" + DestFileFullName + ">:\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return false;
            }
            if(Dest_FileStream == null) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Не удалось создать файл <" + DestFileFullName + ">"
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                return false;
            }

            Dest_BinaryWriter = null;
            try {
                Dest_BinaryWriter = new BinaryWriter(Dest_FileStream);
            } catch(Exception ex) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Не удалось создать файл <" + DestFileFullName + ">:\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return false;
            }
            if(Dest_BinaryWriter == null) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Не удалось создать файл <" + DestFileFullName + ">"
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                return false;
            }

            try {
                // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so the
                // file matches the stored bytes exactly.
                Dest_BinaryWriter.Write(CurrentFile);
            } catch(Exception ex) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Не удалось записать в файл <" + DestFileFullName + ">:\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return false;
            }

            try {
                // The writer is flushed before the underlying stream, so buffered bytes reach the
                // file stream first and then the operating system.
                Dest_BinaryWriter.Flush();
            } catch(Exception ex) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Не удалось сохранить файл <" + DestFileFullName + ">:\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return false;
            }

            try {
                Dest_FileStream.Flush();
            } catch(Exception ex) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Не удалось сохранить файл <" + DestFileFullName + ">:\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return false;
            }

            try {
                // Closing the BinaryWriter also closes the FileStream it wraps, so the second
                // Close on that stream has no further effect.
                Dest_BinaryWriter.Close();
            } catch(Exception ex) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Не удалось закрыть файл <" + DestFileFullName + ">"
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return false;
            }
            try {
                Dest_FileStream.Close();
            } catch(Exception ex) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Не удалось закрыть файл <" + DestFileFullName + ">"
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return false;
            }

            // The creation time becomes the moment of download, while the last-write time is
            // copied from the database so the local file carries the stored version's time;
            // without a stored time the file keeps the times the file system gave it, and a
            // failure here is only logged while the update still counts as done.
            if(File.Exists(DestFileFullName)) {
                if(CurrentFileLastWriteTime.HasValue) {
                    try {
                        File.SetCreationTime(DestFileFullName, DateTime.Now);
                        File.SetLastWriteTime(DestFileFullName, CurrentFileLastWriteTime.Value);
                    } catch(Exception ex) {
                        Logger.Write(ex);
                    }
                }

                return true;
            }

            return false;
        } //~GetFile(string FileName, string DestFileFullName)


        #region+WorkWithInfo UPDAGE_DB
        /// <summary>
        /// Runs SP_getCurrentFileBinary on a fresh connection from SQL and returns its scalar as
        /// bytes, or null after showing a message; each call opens and closes its own connection.
        /// </summary>
        private static byte[] GetFileBinary(string FileName) {
            SqlConnection A_SqlConnection = SQL.CreateSqlConnection();
            SqlCommand A_SqlCommand = SQL.CreateSqlCommand(CommandType.StoredProcedure, "SP_getCurrentFileBinary", ref A_SqlConnection);

            // Size -1 declares the parameter as varchar(max), so the file name is not truncated.
            A_SqlCommand.Parameters.Add("@FileName", SqlDbType.VarChar,-1);
            A_SqlCommand.Parameters["@FileName"].Value = FileName;

            // Открытие соединения
            try {
                // Opening is wrapped separately so that connection failures get their own message,
                // which shows the full connection string used.
                A_SqlConnection.Open();
            } catch(SqlException ex) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Ошибка подключения к базе данных обновлений с параметрами:\n<"
                                + A_SqlConnection.ConnectionString
                                + ">\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return null;
            }
            catch(System.Exception ex)
            {
                // Non-SQL failures show a short message pointing to the log file; the details go
                // only to the log.
                MessageBox.Show("Непредвиденная ошибка!\n Ознакомьтесь с файлом " + Logger.fileName, "Ошибка обновления!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Logger.Write(ex);
                return null;
            }

            // Выполнение команды
            object Result = null;

            try {
                // ExecuteScalar returns the first column of the first row, or null if the
                // procedure returns no rows.
                Result = A_SqlCommand.ExecuteScalar();
            } catch(SqlException ex) {
                A_SqlConnection.Close();

                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Ошибка вызова хранимой процедуры <SP_getCurrentFileBinary> с параметром @FileName=" + FileName + ":\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return null;
            }
            catch(System.Exception ex)
            {
                MessageBox.Show("Непредвиденная ошибка!\n Ознакомьтесь с файлом " + Logger.fileName, "Ошибка обновления!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Logger.Write(ex);
                return null;
            }

            // The connection is closed before the result is examined, since the scalar has already
            // been read in full.
            A_SqlConnection.Close();

            // A SQL NULL arrives as DBNull.Value, not null, so it passes this check; the cast
            // below then throws InvalidCastException, which shows the conversion message.
            if(Result != null) {
                byte[] ResultByteArray = null;
                try {
                    ResultByteArray = (byte[])Result;
                } catch(Exception ex) {
                    MessageBox.Show(
                                    ErrorMessagePrefix
                                    + "Ошибка конвертации результата вызова хранимой процедуры <SP_getCurrentFileBinary>\n"
                                    + ex.Message
                                    + ErrorMessagePostfix
                                    , "ФоИс ФБ ГРБС"
                                    , MessageBoxButtons.OK
                                    , MessageBoxIcon.Hand
                                  );
                    Logger.Write(ex);
                    return null;
                }

                if(ResultByteArray != null) {
                    return ResultByteArray;
                }
                else {
                    MessageBox.Show(
                                    ErrorMessagePrefix
                                    + "Ошибка конвертации результата вызова хранимой процедуры <SP_getCurrentFileBinary>"
                                    + ErrorMessagePostfix
                                    , "ФоИс ФБ ГРБС"
                                    , MessageBoxButtons.OK
                                    , MessageBoxIcon.Hand
                                   );
                    return null;
                }
            }
            else {
                // Reached when the procedure returns no rows or no result set, for example for a
                // file name the database does not hold.
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Ошибка вызова хранимой процедуры <SP_getCurrentFileBinary>. Результат не получен."
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                return null;
            }
        } //~GetFileBinary(string FileName)

        /// <summary>
        /// Mirrors GetFileBinary for SP_getCurrentFileLastWriteTime; a null return only means
        /// GetFile writes the file without setting its timestamps.
        /// </summary>
        private static DateTime? GetFileLastWriteTime(string FileName) {
            SqlConnection A_SqlConnection = SQL.CreateSqlConnection();
            SqlCommand A_SqlCommand = SQL.CreateSqlCommand(CommandType.StoredProcedure, "SP_getCurrentFileLastWriteTime", ref A_SqlConnection);

            A_SqlCommand.Parameters.Add("@FileName", SqlDbType.VarChar, -1);
            A_SqlCommand.Parameters["@FileName"].Value = FileName;

            // Открытие соединения
            try {
                A_SqlConnection.Open();
            } catch (SqlException ex) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Ошибка подключения к базе данных обновлений с параметрами:\n<"
                                + A_SqlConnection.ConnectionString
                                + ">\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return null;
            }
            catch (System.Exception ex)
            {
                Logger.Write(ex);
                MessageBox.Show("Непредвиденная ошибка!\n Ознакомьтесь с файлом " + Logger.fileName, "Ошибка обновления!", MessageBoxButtons.OK, MessageBoxIcon.Hand); 
                return null;
            }

            // Выполнение команды
            object Result = null;

            try {
                Result = A_SqlCommand.ExecuteScalar();
            } catch (SqlException ex) {
                A_SqlConnection.Close();

                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Ошибка вызова хранимой процедуры <SP_getCurrentFileLastWriteTime> с параметром @FileName=" + FileName + ":\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                Logger.Write(ex);
                return null;
            }
            catch (System.Exception ex)
            {
                Logger.Write(ex);
                MessageBox.Show("Непредвиденная ошибка!\n Ознакомьтесь с файлом " + Logger.fileName, "Ошибка обновления!", MessageBoxButtons.OK, MessageBoxIcon.Hand); 
                return null;
            }

            A_SqlConnection.Close();

            if(Result != null) {
                DateTime? ResultDateTime = null;
                try {
                    // A boxed DateTime unboxes into DateTime?; a DBNull result makes the cast
                    // throw InvalidCastException, which is shown but not logged.
                    ResultDateTime = (DateTime?)Result;
                } catch(Exception ex) {
                    MessageBox.Show(
                                    ErrorMessagePrefix
                                    + "Ошибка конвертации результата вызова хранимой процедуры <SP_getCurrentFileLastWriteTime>\n"
                                    + ex.Message
                                    + ErrorMessagePostfix
                                    , "ФоИс ФБ ГРБС"
                                    , MessageBoxButtons.OK
                                    , MessageBoxIcon.Hand
                                  );
                    return null;
                }

                if(ResultDateTime.HasValue) {
                    return ResultDateTime;
                }
                else {
                    MessageBox.Show(
                                    ErrorMessagePrefix
                                    + "Ошибка конвертации результата вызова хранимой процедуры <SP_getCurrentFileLastWriteTime>"
                                    + ErrorMessagePostfix
                                    , "ФоИс ФБ ГРБС"
                                    , MessageBoxButtons.OK
                                    , MessageBoxIcon.Hand
                                   );
                    return null;
                }
            }
            else {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Ошибка вызова хранимой процедуры <SP_getCurrentFileLastWriteTime>. Результат не получен."
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                return null;
            }
        } //~GetFileLastWriteTime(string FileName)

        /// <summary>
        /// Asks the scalar function F_existsCurrentFile whether the database holds the file; a null
        /// or empty name returns false without touching the database.
        /// </summary>
        private static bool ExistsFile(string FileName) {
            if(string.IsNullOrEmpty(FileName)) {
                return false;
            }

            SqlConnection A_SqlConnection = SQL.CreateSqlConnection();
            SqlCommand A_SqlCommand = SQL.CreateSqlCommand(CommandType.Text, "SELECT dbo.F_existsCurrentFile (@FileName)", ref A_SqlConnection);

            A_SqlCommand.Parameters.Add("@FileName", SqlDbType.VarChar, -1);

            // Открытие соединения
            try {
                // Only SqlException is caught here and at ExecuteScalar, so other exceptions
                // propagate to Check_selfUpdate's caller; errors in this method are shown but
                // never logged.
                A_SqlConnection.Open();
            } catch(SqlException ex) {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Ошибка подключения к базе данных обновлений с параметрами:\n<"
                                + A_SqlConnection.ConnectionString
                                + ">\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                return false;
            }

            // The value is set after opening the connection; it only has to be in place before
            // ExecuteScalar runs.
            A_SqlCommand.Parameters["@FileName"].Value = FileName;

            // Выполнение команды
            object Result = null;

            try {
                Result = A_SqlCommand.ExecuteScalar();
            } catch(SqlException ex) {
                A_SqlConnection.Close();

                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Ошибка вызова функции <F_existsCurrentFile> с параметром @FileName=" + FileName + ":\n"
                                + ex.Message
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                return false;
            }

            A_SqlConnection.Close();

            if(Result != null) {
                int ResultInt32 = -1;
                try {
                    // Convert.ToInt32 turns a bit true into 1 and false into 0, and throws
                    // InvalidCastException for DBNull, which lands in the catch below.
                    ResultInt32 = Convert.ToInt32(Result);
                } catch(Exception ex) {
                    MessageBox.Show(
                                    ErrorMessagePrefix
                                    + "Ошибка конвертации результата вызова функции <F_existsCurrentFile>\n"
                                    + ex.Message
                                    + ErrorMessagePostfix
                                    , "ФоИс ФБ ГРБС"
                                    , MessageBoxButtons.OK
                                    , MessageBoxIcon.Hand
                                  );
                    return false;
                }

                // Only exactly 1 means present; 0, 2 or -5 all count as absent.
                if(ResultInt32 == 1) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else {
                MessageBox.Show(
                                ErrorMessagePrefix
                                + "Ошибка вызова функции <F_existsCurrentFile>. Результат не получен."
                                + ErrorMessagePostfix
                                , "ФоИс ФБ ГРБС"
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Hand
                               );
                return false;
            }
        } //~ExistsFile(string FileName)
        #endregion-WorkWithInfo UPDAGE_DB
    } //~class SelfUpdate
} //~namespace BP_selfUpdate
