/*
 * Brings the program folder in line with a release stored in a SQL Server database. It reads the
 * server's current version, compares it with the product version of FOIS.EXE, and then either
 * repairs missing folders and files or runs a full update. A full update clears local files and
 * then folders that are not on the keep lists (once per server version, when the server asks for
 * it), creates missing folders, and downloads files that are missing or differ in length or
 * SHA-512 hash. The steps report through the shared progress form and share static state: the
 * server version record, the cancel flag and the two "clear executed" flags. Before any change on
 * disk the user is asked to close every running FOIS process, and every local path is the startup
 * folder joined with a relative name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Windows.Forms;
using System.Linq;

using System.Data.SqlClient;
using System.Data;

using System.Xml;
using System.Xml.Linq;
using System.Drawing;
using BP_selfUpdate;

namespace FenvaVik
{
    /// <summary>
    /// модуль производственного проекта
    /// </summary>
    public static class ClientUpdate
    {
        /// <summary>
        /// Root of every local path used here. Relative names from the server and from the local
        /// scans are joined to it with a backslash, and IsInsideProjectFolder measures targets
        /// against it.
        /// </summary>
        public static readonly string Project_FolderFullName = Application.StartupPath;

        /// <summary>
        /// The three starter executables are on the project keep list, so cleanup does not delete
        /// them and the update does not download over them.
        /// </summary>
        private static readonly string STARTER_FileName = "BP_STARTER.exe";
        private static readonly string STARTER_FileName2 = "KONTA_STARTER.exe";
        private static readonly string STARTER_FileName3 = "KASSA_STARTER.exe";

        /// <summary>
        /// Used both as the local executable whose product version is read (with ".EXE" appended)
        /// and as the process name searched for before any change on disk.
        /// </summary>
        private static readonly string StartUp_Project_AssemblyName = "FOIS";

        private static readonly string Config_FolderName = "Config";

        private static readonly string Libs_FolderName = "Lib";
        /// <summary>
        /// Relative path "Lib\Update". It is kept whole in the project folder list, so cleanup
        /// matches and keeps it by that exact name.
        /// </summary>
        private static readonly string LibsUpdate_FolderName = Libs_FolderName + "\\" + "Update";


        /// <summary>
        /// Relative file paths such as "Lib\Update\BP_selfUpdate.dll". They are matched in upper
        /// case against relative local names, so these copies in the update folder are kept by
        /// cleanup and skipped by download.
        /// </summary>
        private static readonly string selfUpdate_Lib_FileName = LibsUpdate_FolderName + "\\" + "BP_selfUpdate.dll";
        private static readonly string clientUpdate_Lib_FileName = LibsUpdate_FolderName + "\\" + "FenvaVik.dll";

        private static readonly string LocalSettings_FolderName = "LocalSettings";

        /// <summary>
        /// The two history files record the server version for which a folder or file cleanup last
        /// ran. They live in LocalSettings and are on the user keep list, so cleanup leaves them
        /// alone.
        /// </summary>
        private static readonly string LastVersionClearFoldersInfo_FileName = LocalSettings_FolderName + "\\" + "LastVersionClearFoldersInfo.xml";
        private static readonly string LastVersionClearFilesInfo_FileName = LocalSettings_FolderName + "\\" + "LastVersionClearFilesInfo.xml";
        private static readonly string userLocalSettings_FileName = LocalSettings_FolderName + "\\" + "userLocalSettings.xml";
        /// <summary>
        /// Kept by name at the program root only. The keep list compares whole relative paths, so a
        /// file of this name in a subfolder is not protected.
        /// </summary>
        private static readonly string settingsPPD_FileName = "settingsPPD.ini";

        /// <summary>
        /// Set only when the user's domain and the configured data source both match the fixed
        /// values checked in the Check methods. When true, .pdb files from the server are
        /// downloaded too; otherwise they are skipped by Set_Files_List.
        /// </summary>
        private static bool isDRAVAREL = false;

        /// <summary>
        /// Latest release record as read from the server. The nullable fields stay null when the
        /// matching column is DBNull in every row read.
        /// </summary>
        private struct CurrentSoftwareInfo
        {
            /// <summary>
            /// Compared as exact text with the local product version to choose between the repair
            /// path and a full update.
            /// </summary>
            public String SoftwareVersion;
            public DateTime? SoftwareDateTime;

            public String DatabaseVersion;
            public DateTime? DatabaseDate;

            /// <summary>
            /// Only a true value turns on the cleanup steps; null and false both skip them.
            /// </summary>
            public bool? ClearBeforeUpdate;
        }
        /// <summary>
        /// Filled by Get_CurrentSoftwareInfo early in an update run and read later by the two
        /// cleanup methods, so those must not run before it.
        /// </summary>
        private static CurrentSoftwareInfo server_CurrentSoftwareInfo;

        /// <summary>
        /// Shared by every step to show progress. It must be created by one of the Check methods
        /// before any other method here runs, since they all call it without a null check.
        /// </summary>
        public static Form_updateProgress updateProgress_Form;



        /// <summary>
        /// Describes one file, either from the server list or from a local scan. Name is the path
        /// relative to the program folder and is the key used in every comparison.
        /// </summary>
        private struct SoftwareFileInfo
        {
            public String Name;
            public String FullName;
            public DateTime LastWriteTime;
            public Int64 Length;
            /// <summary>
            /// Upper-case hex SHA-512 text. It is set from the server column for server entries;
            /// for a local entry it is set only after Set_Files_List computes it.
            /// </summary>
            public String Hash;
        }
        /// <summary>
        /// Reset to false just before each running-program check and set true when the user cancels
        /// it. Callers read it after a failed step to choose between the cancel message and the
        /// error message.
        /// </summary>
        private static bool UserChooseCancel = false;

        /// <summary>
        /// Reset at the start of each cleanup method and set only when at least one item was
        /// deleted. Later steps use these flags only to pick wording such as "create" instead of
        /// "update".
        /// </summary>
        private static bool ClearFoldersExecuted = false;

        private static bool ClearFilesExecuted = false;


        #region АЛЬТЕРНАТИВНЫЕ ВЫЗОВЫ

        /// <summary>
        /// Проверка и выполнение обновления программы
        /// </summary>
        public static void Check_clientUpdate2(string company, int yearstart, Image img)
        {


            // Passes company, start year and image to the form; otherwise this flow is the same as
            // Check_clientUpdate.
            updateProgress_Form = new Form_updateProgress(company, yearstart, img);
            updateProgress_Form.Show();


            updateProgress_Form.Width = 417;

            //////////////////////////////
            // ФАЙЛ КОНФИГУРАЦИИ
            //////////////////////////////
            updateProgress_Form.Set_stepName("Файл конфигурации");
            // Loads the connection settings from the program folder. On failure the update stops
            // here with no message from this method, and nothing on disk is touched.
            if (!SQL.Init(Project_FolderFullName))
            {
                return;
            }



            //////////////////////////////
            // ТЕСТИРОВАНИЕ
            //////////////////////////////
            if (Environment.UserDomainName.ToUpper() == "GARTEBEX")
            {
                // A new connection is created only to read its connection string, which the
                // builder parses so DataSource can be compared. Both comparisons ignore case
                // through ToUpper and ToLower.
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(SQL.CreateSqlConnection().ConnectionString);
                if (sqlConnectionStringBuilder.DataSource.ToLower() == "dbhost.example")
                {
                    isDRAVAREL = true;
                }
            }



            ////////////////////////////////////////////////////////////////
            // ПОЛУЧАЕМ С СЕРВЕРА ИНФОРМАЦИЮ ОТНОСИТЕЛЬНО ТЕКУЩЕЙ ВЕРСИИ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            updateProgress_Form.Set_stepName("Получаем с сервера информацию о текущей версии");
            // Fills the shared server record. False means no usable SoftwareVersion was read, and
            // the update ends without a message.
            if (!Get_CurrentSoftwareInfo(out server_CurrentSoftwareInfo))
            {
                return;
            }



            ////////////////////////////////////////////////////////////////
            // ПОЛУЧАЕМ ИНФОРМАЦИЮ ОТНОСИТЕЛЬНО ЛОКАЛЬНОЙ ВЕРСИИ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            updateProgress_Form.Set_stepName("Получаем информацию о локальной версии");

            // The local version comes from the product version of FOIS.EXE in the program folder,
            // read through the BP_selfUpdate library types.
            ProductVersion pr_version = new ProductVersion(Project_FolderFullName, StartUp_Project_AssemblyName + ".EXE");
            SoftwareVersion softwareVersion = new SoftwareVersion(pr_version.ProductVersionProperty);



            ////////////////////////////////////////////////////////////////
            // СРАВНИВАЕМ ВЕРСИИ ЛОКАЛЬНУЮ И СЕРВЕРА
            ////////////////////////////////////////////////////////////////
            updateProgress_Form.Set_stepName("Сравниваем версии локальную и сервера");
            // Plain string equality decides the path. For example, server "1.4.2" against local
            // "1.4.2" runs only the repair branch, while "1.4.3" against "1.4.2" falls through to
            // cleanup and download. No ordering of versions is applied, so any difference, an
            // older server version included, starts a full update.
            if (server_CurrentSoftwareInfo.SoftwareVersion == softwareVersion.VersionNumber)
            {
                ////////////////////////////////////////////////////////////////
                // ПРОВОДИМ ПРОВЕРКУ НАЛИЧИЯ И ИЗМЕНЕНИЯ (восстанавливаем) ФАЙЛОВ И ПАПОК ПРОГРАММЫ
                ////////////////////////////////////////////////////////////////
                updateProgress_Form.Set_stepName("Проверка и восстановление папок и файлов программы");
                if (!CheckAndRepairSoftwareFoldersAndFiles())
                {
                    // Cancel and failure share this return; the flag set by the process check
                    // picks which text the user sees.
                    if (UserChooseCancel == true)
                    {
                        MessageBox.Show("Прервано пользователем.", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show("Ошибка выполнения восстановления каталогов и файлов программы", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    return;
                }

                // Matching versions end the run after repair, so the cleanup and download steps
                // below are not reached on this path.
                return;
            }



            ////////////////////////////////////////////////////////////////
            // ОЧИСТКА ФАЙЛОВ ПЕРЕД ЗАГРУЗКОЙ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            updateProgress_Form.Set_stepName("Очистка файлов");
            // Files are cleared before folders, and both before anything is created or downloaded,
            // so the cleanup of this run cannot delete content the same run brings in.
            if (!ClearFilesBeforeDownload())
            {
                if (UserChooseCancel == true)
                {
                    MessageBox.Show("Прервано пользователем.", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Ошибка выполнения очистки файлов", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return;
            }


            ////////////////////////////////////////////////////////////////
            // ОЧИСТКА КАТАЛОГОВ ПЕРЕД ЗАГРУЗКОЙ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            updateProgress_Form.Set_stepName("Очистка каталогов");
            if (!ClearFoldersBeforeDownload())
            {
                if (UserChooseCancel == true)
                {
                    MessageBox.Show("Прервано пользователем.", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Ошибка выполнения очистки каталогов", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return;
            }


            ////////////////////////////////////////////////////////////////
            // ЗАГРУЗКА КАТАЛОГОВ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            // The label only reflects whether a folder cleanup happened in this run;
            // DownloadFolders works the same either way.
            if (ClearFoldersExecuted == true)
            {
                updateProgress_Form.Set_stepName("Создание каталогов");

            }
            else
            {
                updateProgress_Form.Set_stepName("Обновление каталогов");
            }

            // DownloadFolders returns false only after the user cancels the running-program
            // prompt, so the cancel message is the one shown in that case.
            if (!DownloadFolders())
            {
                if (UserChooseCancel == true)
                {
                    MessageBox.Show("Прервано пользователем.", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Ошибка выполнения обновления каталогов", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return;
            }


            ////////////////////////////////////////////////////////////////
            // ЗАГРУЗКА ФАЙЛОВ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            if (ClearFilesExecuted == true)
            {
                updateProgress_Form.Set_stepName("Создание файлов");

            }
            else
            {
                updateProgress_Form.Set_stepName("Обновление файлов");
            }

            // DownloadFiles can fail through a cancel or through a file that could not be fetched
            // or written. The flag, reset before the process check, tells which.
            if (!DownloadFiles())
            {
                if (UserChooseCancel == true)
                {
                    MessageBox.Show("Прервано пользователем.", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Ошибка выполнения обновления файлов", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return;
            }



            ////
            // Succesfull Update
            ////
            RESET_stepInfo();
        }


        /// <summary>
        /// Проверка и выполнение обновления программы
        /// </summary>
        public static void Check_clientUpdate()
        {
            // Same sequence as Check_clientUpdate2, but built with the form's parameterless
            // constructor.
            updateProgress_Form = new Form_updateProgress();
            updateProgress_Form.Show();


            updateProgress_Form.Width = 417;

            //////////////////////////////
            // ФАЙЛ КОНФИГУРАЦИИ
            //////////////////////////////
            updateProgress_Form.Set_stepName("Файл конфигурации");
            // Each step below ends the run when it fails. Earlier steps are not undone, so items
            // deleted by a cleanup stay deleted if a later step stops the run.
            if (!SQL.Init(Project_FolderFullName))
            {
                return;
            }



            //////////////////////////////
            // ТЕСТИРОВАНИЕ
            //////////////////////////////
            if (Environment.UserDomainName.ToUpper() == "GARTEBEX")
            {
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(SQL.CreateSqlConnection().ConnectionString);
                if (sqlConnectionStringBuilder.DataSource.ToLower() == "dbhost.example")
                {
                    isDRAVAREL = true;
                }
            }



            ////////////////////////////////////////////////////////////////
            // ПОЛУЧАЕМ С СЕРВЕРА ИНФОРМАЦИЮ ОТНОСИТЕЛЬНО ТЕКУЩЕЙ ВЕРСИИ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            updateProgress_Form.Set_stepName("Получаем с сервера информацию о текущей версии");
            // The out argument writes straight into the shared static record that the cleanup
            // methods read later.
            if (!Get_CurrentSoftwareInfo(out server_CurrentSoftwareInfo))
            {
                return;
            }



            ////////////////////////////////////////////////////////////////
            // ПОЛУЧАЕМ ИНФОРМАЦИЮ ОТНОСИТЕЛЬНО ЛОКАЛЬНОЙ ВЕРСИИ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            updateProgress_Form.Set_stepName("Получаем информацию о локальной версии");

            ProductVersion pr_version = new ProductVersion(Project_FolderFullName, StartUp_Project_AssemblyName + ".EXE");
            SoftwareVersion softwareVersion = new SoftwareVersion(pr_version.ProductVersionProperty);



            ////////////////////////////////////////////////////////////////
            // СРАВНИВАЕМ ВЕРСИИ ЛОКАЛЬНУЮ И СЕРВЕРА
            ////////////////////////////////////////////////////////////////
            updateProgress_Form.Set_stepName("Сравниваем версии локальную и сервера");
            // The comparison is exact and case-sensitive, so formatting differences such as extra
            // spaces also count as a new version.
            if (server_CurrentSoftwareInfo.SoftwareVersion == softwareVersion.VersionNumber)
            {
                ////////////////////////////////////////////////////////////////
                // ПРОВОДИМ ПРОВЕРКУ НАЛИЧИЯ И ИЗМЕНЕНИЯ (восстанавливаем) ФАЙЛОВ И ПАПОК ПРОГРАММЫ
                ////////////////////////////////////////////////////////////////
                updateProgress_Form.Set_stepName("Проверка и восстановление папок и файлов программы");
                if (!CheckAndRepairSoftwareFoldersAndFiles())
                {
                    if (UserChooseCancel == true)
                    {
                        MessageBox.Show("Прервано пользователем.", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show("Ошибка выполнения восстановления каталогов и файлов программы", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    return;
                }

                return;
            }



            ////////////////////////////////////////////////////////////////
            // ОЧИСТКА ФАЙЛОВ ПЕРЕД ЗАГРУЗКОЙ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            updateProgress_Form.Set_stepName("Очистка файлов");
            // Each failing step shows one message box and returns, leaving the later steps unrun.
            if (!ClearFilesBeforeDownload())
            {
                if (UserChooseCancel == true)
                {
                    MessageBox.Show("Прервано пользователем.", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Ошибка выполнения очистки файлов", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return;
            }


            ////////////////////////////////////////////////////////////////
            // ОЧИСТКА КАТАЛОГОВ ПЕРЕД ЗАГРУЗКОЙ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            updateProgress_Form.Set_stepName("Очистка каталогов");
            if (!ClearFoldersBeforeDownload())
            {
                if (UserChooseCancel == true)
                {
                    MessageBox.Show("Прервано пользователем.", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Ошибка выполнения очистки каталогов", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return;
            }


            ////////////////////////////////////////////////////////////////
            // ЗАГРУЗКА КАТАЛОГОВ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            if (ClearFoldersExecuted == true)
            {
                updateProgress_Form.Set_stepName("Создание каталогов");

            }
            else
            {
                updateProgress_Form.Set_stepName("Обновление каталогов");
            }

            if (!DownloadFolders())
            {
                if (UserChooseCancel == true)
                {
                    MessageBox.Show("Прервано пользователем.", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Ошибка выполнения обновления каталогов", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return;
            }


            ////////////////////////////////////////////////////////////////
            // ЗАГРУЗКА ФАЙЛОВ
            ////////////////////////////////////////////////////////////////
            RESET_stepInfo();
            if (ClearFilesExecuted == true)
            {
                updateProgress_Form.Set_stepName("Создание файлов");

            }
            else
            {
                updateProgress_Form.Set_stepName("Обновление файлов");
            }

            if (!DownloadFiles())
            {
                if (UserChooseCancel == true)
                {
                    MessageBox.Show("Прервано пользователем.", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Ошибка выполнения обновления файлов", "Прекращение работы модуля Обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return;
            }



            ////
            // Succesfull Update
            ////
            RESET_stepInfo();
        }
        #endregion



        #region Проверка и восстановление папок и файлов программы
        /// <summary>
        /// Repair path for matching versions. It recreates server folders missing locally and
        /// re-downloads server files missing locally, leaving existing files untouched even if
        /// their content differs. It returns false when the user cancels a running-program prompt
        /// or a file cannot be fetched or written, and true otherwise, including when nothing
        /// needed repair.
        /// </summary>
        private static bool CheckAndRepairSoftwareFoldersAndFiles()
        {
            List<String> errorRestoreFolders = new List<string>();//каталоги проекта требующие восстановления
            List<SoftwareFileInfo> errorRestoreFiles = new List<SoftwareFileInfo>();//файлы проекта требующие восстановления



            ////////////////////////////////////////////////////////////////
            // ПРОВОДИМ ПРОВЕРКУ НАЛИЧИЯ И СОЗДАЕМ (при необходимости) КАТАЛОГИ ПРОГРАММЫ
            ////////////////////////////////////////////////////////////////
            updateProgress_Form.Set_stepInfo("формирование списка каталогов с сервера");
            // Server and local folder lists are both relative paths such as "Lib\Update", so they
            // compare directly.
            List<String> serverFolders_List = Get_serverFolders_List();

            updateProgress_Form.Set_stepInfo("формирование списка имеющихся каталогов");
            List<String> localFolders_List = Get_localFolders_List();

            if (serverFolders_List.Count > 0)
            {
                updateProgress_Form.Set_stepInfo("добавление в список каталогов на восстановление");

                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Blocks, 0, serverFolders_List.Count, 1);
                foreach (String serverFolder in serverFolders_List)
                {
                    updateProgress_Form.PerformStep();

                    // List.Contains uses ordinal, case-sensitive equality. A server entry "lib"
                    // against local "Lib" is listed for restore, and CreateDirectory on the
                    // existing folder then does nothing.
                    if (!localFolders_List.Contains(serverFolder))
                    {
                        errorRestoreFolders.Add(serverFolder);
                    }
                }
                updateProgress_Form.Set_stepInfo("");
                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Continuous, 0, 100, 10);
            }

            ////// ПРОВОДИМ ВОССТАНОВЛЕНИЕ
            if (errorRestoreFolders.Count > 0)
            {
                // The running-program prompt appears only when there is something to change, so an
                // intact installation is checked without asking.
                updateProgress_Form.Set_stepInfo("Поиск запущенной программы");
                UserChooseCancel = false;
                if (!Check_StartUpProject_inUSE())
                {
                    UserChooseCancel = true;
                    return false;
                }

                ///// СОЗДАЕМ КАТАЛОГИ
                updateProgress_Form.Set_stepInfo("восстановление каталогов");
                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Blocks, 0, errorRestoreFolders.Count, 1);
                foreach (String folder in errorRestoreFolders)
                {
                    updateProgress_Form.PerformStep();

                    updateProgress_Form.Set_stepInfo("восстановление каталога <" + folder + ">");

                    // Folder names from the server are joined to the program folder and skipped
                    // when the resolved path lies outside it, for example a name that climbs out
                    // with "..\..".
                    if (IsInsideProjectFolder(Project_FolderFullName + "\\" + folder))
                    {
                        Directory.CreateDirectory(Project_FolderFullName + "\\" + folder);
                    }
                }
                updateProgress_Form.Set_stepInfo("");
                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Continuous, 0, 100, 10);
            }



            ////////////////////////////////////////////////////////////////
            // ПРОВОДИМ ПРОВЕРКУ НАЛИЧИЯ ФАЙЛОВ ПРОГРАММЫ
            ////////////////////////////////////////////////////////////////
            updateProgress_Form.Set_stepInfo("формирование списка файлов с сервера");
            List<SoftwareFileInfo> serverFiles_List = Get_serverFiles_List();

            updateProgress_Form.Set_stepInfo("формирование списка имеющихся файлов");
            List<SoftwareFileInfo> localFiles_List = Get_localFiles_List();

            updateProgress_Form.Set_stepInfo("формирование списка файлов программы");
            List<String> projectFiles_List = Set_ProjectFiles_List();

            updateProgress_Form.Set_stepInfo("формирование списка файлов пользователя");
            List<String> userFiles_List = Set_UserFiles_List();



            if (serverFiles_List.Any())
            {
                updateProgress_Form.Set_stepInfo("формирование списка файлов на восстановление");
                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Blocks, 0, serverFiles_List.Count, 1);

                foreach (SoftwareFileInfo serverFile in serverFiles_List)
                {
                    updateProgress_Form.PerformStep();

                    // Keep-list names are upper case, so the server name is upper-cased before
                    // lookup. Project and user files are neither restored nor replaced here.
                    if (!projectFiles_List.Contains(serverFile.Name.ToUpper()) && !userFiles_List.Contains(serverFile.Name.ToUpper()))
                    {
                        // Only absence triggers a restore here; size and hash are compared only in
                        // the full update path.
                        if (!Exists_SoftwareFileInfo_List(serverFile.Name, localFiles_List))
                        {
                            errorRestoreFiles.Add(serverFile);

                            updateProgress_Form.Set_stepInfo("в список добавлен файл на восстановление <" + serverFile.Name + ">");
                        }
                    }
                }
                updateProgress_Form.Set_stepInfo("");
                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Continuous, 0, 100, 10);
            }


            ////// ПРОВОДИМ ВОССТАНОВЛЕНИЕ
            if (errorRestoreFiles.Count > 0)
            {
                updateProgress_Form.Set_stepInfo("Поиск запущенной программы");
                UserChooseCancel = false;
                if (!Check_StartUpProject_inUSE())
                {
                    UserChooseCancel = true;
                    return false;
                }

                updateProgress_Form.Set_stepInfo("восстановление файлов");
                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Blocks, 0, errorRestoreFiles.Count, 1);
                foreach (SoftwareFileInfo file in errorRestoreFiles)
                {
                    updateProgress_Form.PerformStep();

                    updateProgress_Form.Set_stepInfo("восстановление файла <" + file.Name + ">");
                    // The first file that fails stops the repair, and the files restored before it
                    // stay on disk.
                    if (!GetFile(file, Project_FolderFullName + "\\" + file.Name))
                    {
                        return false;
                    }
                }
                updateProgress_Form.Set_stepInfo("");
                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Continuous, 0, 100, 10);
            }



            return true;
        }
        #endregion



        #region ФОРМИРУЕМ СТРУКТУРУ ДАННЫХ ОТНОСИТЕЛЬНО ТЕКУЩЕЙ ВЕРСИИ
        /// <summary>
        /// Runs SP_getLastUpdateHistory and copies each row into the record. With several rows the
        /// last row wins for the string fields, while a date or flag that is DBNull in the last row
        /// keeps the value from an earlier row.
        /// </summary>
        private static bool Get_CurrentSoftwareInfo(out CurrentSoftwareInfo server_CurrentSoftwareInfo)
        {
            // Starts with all fields null, so a procedure that returns no rows yields a record
            // that the final check rejects.
            server_CurrentSoftwareInfo = new CurrentSoftwareInfo();

            SqlConnection sqlConnection = SQL.CreateSqlConnection();
            SqlCommand sqlCommand = SQL.CreateSqlCommand(CommandType.StoredProcedure, "SP_getLastUpdateHistory", ref sqlConnection);

            using (sqlConnection)
            {
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();

                while (sqlDataReader.Read())
                {
                    // A DBNull column becomes an empty string through ToString, and the final
                    // check also treats that as missing.
                    server_CurrentSoftwareInfo.SoftwareVersion = sqlDataReader["SoftwareVersion"].ToString();
                    server_CurrentSoftwareInfo.DatabaseVersion = sqlDataReader["DatabaseVersion"].ToString();

                    if (sqlDataReader["SoftwareVersionDateTime"] != System.DBNull.Value)
                    {
                        server_CurrentSoftwareInfo.SoftwareDateTime = Convert.ToDateTime(sqlDataReader["SoftwareVersionDateTime"]);
                    }

                    if (sqlDataReader["DatabaseVersionDate"] != System.DBNull.Value)
                    {
                        server_CurrentSoftwareInfo.DatabaseDate = Convert.ToDateTime(sqlDataReader["DatabaseVersionDate"]);
                    }

                    if (sqlDataReader["ClearBeforeUpdate"] != System.DBNull.Value)
                    {
                        server_CurrentSoftwareInfo.ClearBeforeUpdate = Convert.ToBoolean(sqlDataReader["ClearBeforeUpdate"]);
                    }
                }

                sqlDataReader.Close();
                sqlConnection.Close();
            }


            // Success needs a version with at least one non-space character; the stored value
            // itself is not trimmed.
            if (server_CurrentSoftwareInfo.SoftwareVersion != null && server_CurrentSoftwareInfo.SoftwareVersion.Trim().Length > 0)
            {
                return true;
            }

            return false;
        }
        #endregion



        #region ЗАГРУЗКА КАТАЛОГОВ
        /// <summary>
        /// Clears both labels. Update repaints the invalidated parts at once instead of waiting for
        /// the message loop, since the update steps run synchronously after Show.
        /// </summary>
        private static void RESET_stepInfo()
        {
            updateProgress_Form.Set_stepName("");
            updateProgress_Form.Set_stepInfo("");
            updateProgress_Form.Update();
        }
        /// <summary>
        /// Creates server folders that are missing locally inside the program folder. It returns
        /// false only when the user cancels the running-program prompt, and true when there was
        /// nothing to create.
        /// </summary>
        private static bool DownloadFolders()
        {
            if (ClearFoldersExecuted == true)
            {
                updateProgress_Form.Set_stepInfo("формирование списка каталогов на создание");
            }
            else
            {
                updateProgress_Form.Set_stepInfo("формирование списков каталогов на создание и удаление");
            }

            List<String> downloadFolders_List = new List<string>();
            List<String> deleteFolders_List = new List<string>();


            // A false result means there is nothing to create, so the prompt and the loop are
            // skipped and the method still reports success.
            if (Set_Folders_List(out downloadFolders_List, out deleteFolders_List))
            {
                if (downloadFolders_List.Count > 0)
                {
                    updateProgress_Form.Set_stepInfo("Поиск запущенной программы");
                    UserChooseCancel = false;
                    if (!Check_StartUpProject_inUSE())
                    {
                        UserChooseCancel = true;
                        return false;
                    }

                    ///// СОЗДАЕМ КАТАЛОГИ
                    updateProgress_Form.Set_stepInfo("создание каталогов");
                    updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Blocks, 0, downloadFolders_List.Count, 1);
                    foreach (String folder in downloadFolders_List)
                    {
                        updateProgress_Form.PerformStep();

                        updateProgress_Form.Set_stepInfo("создание каталога <" + folder + ">");

                        // Directory.CreateDirectory also creates any missing parents, so list
                        // order does not matter; for example, "A\B" may come before "A".
                        if (IsInsideProjectFolder(Project_FolderFullName + "\\" + folder))
                        {
                            Directory.CreateDirectory(Project_FolderFullName + "\\" + folder);
                        }
                    }
                    updateProgress_Form.Set_stepInfo("");
                    updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Continuous, 0, 100, 10);
                }
            }

            return true;
        }
        /// <summary>
        /// Deletes every local folder not on the project or user keep lists. It does this only when
        /// the server record asks for a clean update and no cleanup is recorded yet for this server
        /// version. It returns false only when the user cancels the running-program prompt.
        /// </summary>
        private static bool ClearFoldersBeforeDownload()
        {
            ClearFoldersExecuted = false;

            updateProgress_Form.Set_stepInfo("проверка необходимости очистки каталогов для текущей версии");

            if (server_CurrentSoftwareInfo.ClearBeforeUpdate.HasValue && server_CurrentSoftwareInfo.ClearBeforeUpdate.Value == true)
            {
                updateProgress_Form.Set_stepInfo("проверка ранее выполненной очистки каталогов для текущей версии");
                String lastVersion_ClearFolders = Get_LastVersionClearFolders();

                // Example: server version "2.1" with recorded "2.0" clears, while recorded "2.1"
                // skips, so repeating the same update does not clear twice. A missing history
                // file, or one of another shape, gives an empty string, which also clears.
                if (server_CurrentSoftwareInfo.SoftwareVersion != lastVersion_ClearFolders || lastVersion_ClearFolders == String.Empty)
                {
                    updateProgress_Form.Set_stepInfo("Поиск запущенной программы");
                    UserChooseCancel = false;
                    if (!Check_StartUpProject_inUSE())
                    {
                        UserChooseCancel = true;
                        return false;
                    }


                    updateProgress_Form.Set_stepInfo("формирование списка каталогов");
                    // The list is taken once, up front, so a nested folder already removed with
                    // its parent is skipped by the Exists test below.
                    List<String> localFolders_List = Get_localFolders_List();
                    if (localFolders_List.Count > 0)
                    {
                        List<String> deleteFolders_List = new List<string>();

                        updateProgress_Form.Set_stepInfo("формирование списка каталогов проекта");
                        List<String> projectFolders_List = Set_ProjectFolders_List();

                        updateProgress_Form.Set_stepInfo("формирование списка каталогов пользователя");
                        List<String> userFolders_List = Set_UserFolders_List();


                        updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Blocks, 0, localFolders_List.Count, 1);
                        foreach (String localFolder in localFolders_List)
                        {
                            updateProgress_Form.PerformStep();

                            // Matching uses the whole relative path in upper case. "Lib\Update"
                            // becomes "LIB\UPDATE" and is kept, while a subfolder such as
                            // "Config\Old" is not on the list and is deleted.
                            if (!projectFolders_List.Contains(localFolder.ToUpper()) && !userFolders_List.Contains(localFolder.ToUpper()))
                            {
                                if (Directory.Exists(Project_FolderFullName + "\\" + localFolder))
                                {
                                    updateProgress_Form.Set_stepInfo("удаление каталога <" + localFolder + ">");

                                    // Grants the current user full control on the folder and every
                                    // subfolder, and sets every file to Normal attributes, before
                                    // the recursive delete; Directory.Delete refuses read-only
                                    // files.
                                    SetDirAccess(Project_FolderFullName + "\\" + localFolder);

                                    foreach (String file in Directory.GetFiles(Project_FolderFullName + "\\" + localFolder, "*.*", SearchOption.AllDirectories))
                                    {
                                        File.SetAttributes(file, FileAttributes.Normal);
                                    }

                                    foreach (String file in Directory.GetDirectories(Project_FolderFullName + "\\" + localFolder, "*.*", SearchOption.AllDirectories))
                                    {
                                        SetDirAccess(file);
                                    }

                                    Directory.Delete(Project_FolderFullName + "\\" + localFolder, true);

                                    // Full paths are recorded here, unlike the relative names used
                                    // for matching.
                                    deleteFolders_List.Add(Project_FolderFullName + "\\" + localFolder);
                                }
                            }
                        }
                        updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Continuous, 0, 100, 10);


                        // History is written only when something was deleted. If nothing was, no
                        // version is recorded, and the check runs again on the next update with
                        // the same version.
                        if (deleteFolders_List.Count > 0)
                        {
                            ClearFoldersExecuted = true;
                            updateProgress_Form.Set_stepInfo("запись истории удаления каталогов");
                            SaveClearFolders(server_CurrentSoftwareInfo.SoftwareVersion, deleteFolders_List);
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Adds an allow rule for the current user name to the folder's existing ACL and writes the
        /// ACL back.
        /// </summary>
        private static void SetDirAccess(String folder_name)
        {
            DirectorySecurity directorySecurity = Directory.GetAccessControl(folder_name);
            directorySecurity.AddAccessRule(new FileSystemAccessRule(Environment.UserName, FileSystemRights.FullControl, AccessControlType.Allow));
            Directory.SetAccessControl(folder_name, directorySecurity);
        }
        /// <summary>
        /// Reads the version recorded by SaveClearFolders. It returns an empty string when the file
        /// is missing, when its root is not LastVersionClearFoldersInfo, when the root has no
        /// children, or when no Software child exists. Otherwise it returns the trimmed
        /// VersionNumber of the first Software element.
        /// </summary>
        private static string Get_LastVersionClearFolders()
        {
            if (!File.Exists(Project_FolderFullName + "\\" + LastVersionClearFoldersInfo_FileName))
            {
                return String.Empty;
            }

            XmlDocument XmlDocument = new XmlDocument();
            XmlDocument.Load(Project_FolderFullName + "\\" + LastVersionClearFoldersInfo_FileName);


            if (XmlDocument.DocumentElement.Name != "LastVersionClearFoldersInfo")
            {
                return String.Empty;
            }

            if (!XmlDocument.DocumentElement.HasChildNodes)
            {
                return String.Empty;
            }

            foreach (XmlNode childNode in XmlDocument.DocumentElement.ChildNodes)
            {
                if (childNode.Name == "Software")
                {
                    // A Software element without the VersionNumber attribute makes the indexer
                    // return null, and the call throws.
                    return childNode.Attributes["VersionNumber"].Value.Trim();
                }
            }

            return String.Empty;
        }
        /// <summary>
        /// Replaces the folder-cleanup history with a new document, creating LocalSettings first so
        /// the save works when that folder is missing. The document has a
        /// LastVersionClearFoldersInfo root, a Software element with VersionNumber, and
        /// ClearFolders with a COUNT attribute and one Folder element per full path.
        /// </summary>
        private static void SaveClearFolders(String Version, List<String> Folders)
        {
            if (!Directory.Exists(Project_FolderFullName + "\\" + LocalSettings_FolderName))
            {
                Directory.CreateDirectory(Project_FolderFullName + "\\" + LocalSettings_FolderName);
            }

            if (File.Exists(Project_FolderFullName + "\\" + LastVersionClearFoldersInfo_FileName))
            {
                File.Delete(Project_FolderFullName + "\\" + LastVersionClearFoldersInfo_FileName);
            }

            XDocument XDocument = new XDocument();

            XDocument.Declaration = new XDeclaration("1.0", "utf-8", "yes");
            XDocument.Add(new XElement("LastVersionClearFoldersInfo"));

            /////// Software
            XElement elSoftware = new XElement("Software");
            elSoftware.SetAttributeValue("VersionNumber", Version);
            XDocument.Root.Add(elSoftware);

            /////// ClearFolders
            XElement elFolders = new XElement("ClearFolders");
            elFolders.SetAttributeValue("COUNT", Folders.Count);

            foreach (String folderName in Folders)
            {
                XElement elFolder = new XElement("Folder", folderName);
                elFolders.Add(elFolder);
            }
            XDocument.Root.Add(elFolders);

            XDocument.Save(Project_FolderFullName + "\\" + LastVersionClearFoldersInfo_FileName);
        }
        /// <summary>
        /// Scans every subfolder recursively and keeps the path after the program folder and its
        /// separator. With startup "C:\App" (6 characters), "C:\App\Lib\Update" becomes
        /// Substring(7), which is "Lib\Update".
        /// </summary>
        private static List<String> Get_localFolders_List()
        {
            List<String> localFolders_List = new List<String>();

            foreach (String folder in Directory.GetDirectories(Project_FolderFullName, "*", SearchOption.AllDirectories))
            {
                localFolders_List.Add(folder.Substring(Project_FolderFullName.Length + 1));
            }

            return localFolders_List;
        }
        /// <summary>
        /// Runs SP_getFolders and returns the FolderName of each row in reader order, with no case
        /// change; duplicates are kept.
        /// </summary>
        private static List<String> Get_serverFolders_List()
        {
            List<String> serverFolders_List = new List<string>();

            SqlConnection sqlConnection = SQL.CreateSqlConnection();
            SqlCommand sqlCommand = SQL.CreateSqlCommand(CommandType.StoredProcedure, "SP_getFolders", ref sqlConnection);
            using (sqlConnection)
            {
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                while (sqlDataReader.Read())
                {
                    serverFolders_List.Add(sqlDataReader["FolderName"].ToString());
                }
                sqlDataReader.Close();
                sqlConnection.Close();
            }

            return serverFolders_List;
        }
        /// <summary>
        /// Folders that cleanup keeps, in upper case to match the upper-cased relative local paths.
        /// </summary>
        private static List<string> Set_ProjectFolders_List()
        {
            List<string> projectFolders_List = new List<string>();

            projectFolders_List.Add(Config_FolderName.ToUpper());
            projectFolders_List.Add(Libs_FolderName.ToUpper());
            projectFolders_List.Add(LibsUpdate_FolderName.ToUpper());


            return projectFolders_List;
        }
        private static List<string> Set_UserFolders_List()
        {
            List<string> userFolders_List = new List<string>();

            userFolders_List.Add(LocalSettings_FolderName.ToUpper());


            return userFolders_List;
        }
        /// <summary>
        /// Builds the list of server folders that are missing locally. It returns true when at
        /// least one folder must be created, and false otherwise.
        /// </summary>
        private static bool Set_Folders_List(out List<String> downloadFolders_List, out List<String> deleteFolders_List)
        {
            downloadFolders_List = new List<string>();
            deleteFolders_List = new List<string>();

            updateProgress_Form.Set_stepInfo("формирование списка каталогов с сервера");
            List<String> serverFolders_List = Get_serverFolders_List();

            updateProgress_Form.Set_stepInfo("формирование списка имеющихся каталогов");
            List<String> localFolders_List = Get_localFolders_List();

            if (serverFolders_List.Count > 0)
            {
                updateProgress_Form.Set_stepInfo("добавление в список каталогов на создание");

                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Blocks, 0, serverFolders_List.Count, 1);
                foreach (String serverFolder in serverFolders_List)
                {
                    updateProgress_Form.PerformStep();

                    if (!localFolders_List.Contains(serverFolder))
                    {
                        downloadFolders_List.Add(serverFolder);
                    }
                }
                updateProgress_Form.Set_stepInfo("");
                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Continuous, 0, 100, 10);
            }

            if (downloadFolders_List.Count > 0 || deleteFolders_List.Count > 0)
            {
                return true;
            }

            return false;
        }
        #endregion



        #region ЗАГРУЗКА ФАЙЛОВ

        /// <summary>
        /// Downloads each server file chosen by Set_Files_List into the program folder. It returns
        /// false when the user cancels the running-program prompt or when a file cannot be fetched
        /// or written. It returns true when every download went through or nothing needed
        /// downloading.
        /// </summary>
        private static bool DownloadFiles()
        {
            if (ClearFilesExecuted == true)
            {
                updateProgress_Form.Set_stepInfo("формирование списка файлов на создание");
            }
            else
            {
                updateProgress_Form.Set_stepInfo("формирование списков файлов на обновление и удаление");
            }

            List<SoftwareFileInfo> downloadFiles_List = new List<SoftwareFileInfo>();
            List<String> deleteFiles_List = new List<string>();


            if (Set_Files_List(out downloadFiles_List, out deleteFiles_List))
            {
                if (downloadFiles_List.Any())
                {
                    updateProgress_Form.Set_stepInfo("Поиск запущенной программы");
                    UserChooseCancel = false;
                    if (!Check_StartUpProject_inUSE())
                    {
                        UserChooseCancel = true;
                        return false;
                    }


                    if (ClearFilesExecuted == true)
                    {
                        updateProgress_Form.Set_stepInfo("создание файлов");

                    }
                    else
                    {
                        updateProgress_Form.Set_stepInfo("обновление файлов");
                    }
                    updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Blocks, 0, downloadFiles_List.Count, 1);
                    foreach (SoftwareFileInfo file in downloadFiles_List)
                    {
                        updateProgress_Form.PerformStep();

                        if (ClearFilesExecuted == true)
                        {
                            updateProgress_Form.Set_stepInfo("создание файла <" + file.Name + ">");
                        }
                        else
                        {
                            updateProgress_Form.Set_stepInfo("обновление файла <" + file.Name + ">");
                        }

                        // The destination is the program folder plus the server's relative name.
                        // The first failure ends the loop, and the files replaced before it stay
                        // replaced.
                        if (!GetFile(file, Project_FolderFullName + "\\" + file.Name))
                        {
                            return false;
                        }
                    }
                    updateProgress_Form.Set_stepInfo("");
                    updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Continuous, 0, 100, 10);
                }
            }

            return true;
        }
        /// <summary>
        /// File counterpart of ClearFoldersBeforeDownload, with the same version check and its own
        /// history file. It deletes every local file whose relative path is on neither keep list.
        /// </summary>
        private static bool ClearFilesBeforeDownload()
        {
            ClearFilesExecuted = false;

            updateProgress_Form.Set_stepInfo("проверка необходимости очистки файлов для текущей версии");

            if (server_CurrentSoftwareInfo.ClearBeforeUpdate.HasValue && server_CurrentSoftwareInfo.ClearBeforeUpdate.Value == true)
            {
                updateProgress_Form.Set_stepInfo("проверка ранее выполненной очистки файлов для текущей версии");
                // The file history is independent of the folder history, so one cleanup can be
                // recorded as done for a version while the other is still due.
                String lastVersion_ClearFiles = Get_LastVersionClearFiles();

                if (server_CurrentSoftwareInfo.SoftwareVersion != lastVersion_ClearFiles || lastVersion_ClearFiles == String.Empty)
                {
                    updateProgress_Form.Set_stepInfo("Поиск запущенной программы");
                    UserChooseCancel = false;
                    if (!Check_StartUpProject_inUSE())
                    {
                        UserChooseCancel = true;
                        return false;
                    }

                    updateProgress_Form.Set_stepInfo("формирование списка файлов");
                    List<SoftwareFileInfo> localFiles_List = Get_localFiles_List();

                    if (localFiles_List.Count > 0)
                    {
                        List<String> deleteFiles_List = new List<string>();

                        updateProgress_Form.Set_stepInfo("формирование списка файлов проекта");
                        List<String> projectFiles_List = Set_ProjectFiles_List();

                        updateProgress_Form.Set_stepInfo("формирование списка файлов пользователя");
                        List<String> userFiles_List = Set_UserFiles_List();


                        updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Blocks, 0, localFiles_List.Count, 1);
                        foreach (SoftwareFileInfo localFile in localFiles_List)
                        {
                            updateProgress_Form.PerformStep();

                            if (!projectFiles_List.Contains(localFile.Name.ToUpper()) && !userFiles_List.Contains(localFile.Name.ToUpper()))
                            {
                                // The check keeps SetAttributes from throwing on a file that
                                // vanished after the scan.
                                if (File.Exists(localFile.FullName))
                                {
                                    updateProgress_Form.Set_stepInfo("удаление файла <" + localFile.Name + ">");

                                    // Clearing attributes first lets File.Delete remove read-only
                                    // files, which it would otherwise refuse.
                                    File.SetAttributes(localFile.FullName, FileAttributes.Normal);

                                    File.Delete(localFile.FullName);

                                    deleteFiles_List.Add(localFile.FullName);
                                }
                            }
                        }
                        updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Continuous, 0, 100, 10);


                        if (deleteFiles_List.Any())
                        {
                            ClearFilesExecuted = true;
                            updateProgress_Form.Set_stepInfo("запись истории удаления файлов");
                            SaveClearFiles(server_CurrentSoftwareInfo.SoftwareVersion, deleteFiles_List);
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Same rules as Get_LastVersionClearFolders, applied to the file-cleanup history and its
        /// LastVersionClearFilesInfo root.
        /// </summary>
        private static string Get_LastVersionClearFiles()
        {
            if (!File.Exists(Project_FolderFullName + "\\" + LastVersionClearFilesInfo_FileName))
            {
                return String.Empty;
            }

            XmlDocument XmlDocument = new XmlDocument();
            XmlDocument.Load(Project_FolderFullName + "\\" + LastVersionClearFilesInfo_FileName);


            if (XmlDocument.DocumentElement.Name != "LastVersionClearFilesInfo")
            {
                return String.Empty;
            }

            if (!XmlDocument.DocumentElement.HasChildNodes)
            {
                return String.Empty;
            }

            foreach (XmlNode childNode in XmlDocument.DocumentElement.ChildNodes)
            {
                if (childNode.Name == "Software")
                {
                    return childNode.Attributes["VersionNumber"].Value.Trim();
                }
            }

            return String.Empty;
        }
        /// <summary>
        /// Mirrors SaveClearFolders, writing a LastVersionClearFilesInfo root, the Software
        /// version, and ClearFiles with COUNT and one File element per deleted full path.
        /// </summary>
        private static void SaveClearFiles(String Version, List<String> Files)
        {
            if (!Directory.Exists(Project_FolderFullName + "\\" + LocalSettings_FolderName))
            {
                Directory.CreateDirectory(Project_FolderFullName + "\\" + LocalSettings_FolderName);
            }

            if (File.Exists(Project_FolderFullName + "\\" + LastVersionClearFilesInfo_FileName))
            {
                File.Delete(Project_FolderFullName + "\\" + LastVersionClearFilesInfo_FileName);
            }

            XDocument XDocument = new XDocument();

            XDocument.Declaration = new XDeclaration("1.0", "utf-8", "yes");
            XDocument.Add(new XElement("LastVersionClearFilesInfo"));

            /////// Software
            XElement elSoftware = new XElement("Software");
            elSoftware.SetAttributeValue("VersionNumber", Version);
            XDocument.Root.Add(elSoftware);

            /////// ClearFiles
            XElement elFiles = new XElement("ClearFiles");
            elFiles.SetAttributeValue("COUNT", Files.Count);

            foreach (String fileName in Files)
            {
                XElement elFile = new XElement("File", fileName);
                elFiles.Add(elFile);
            }
            XDocument.Root.Add(elFiles);

            XDocument.Save(Project_FolderFullName + "\\" + LastVersionClearFilesInfo_FileName);
        }
        /// <summary>
        /// Recursively lists every file under the program folder, keyed by relative path as in
        /// Get_localFolders_List. Dates and sizes come from FileInfo, and Hash stays null until
        /// Set_Files_List needs it.
        /// </summary>
        private static List<SoftwareFileInfo> Get_localFiles_List()
        {
            List<SoftwareFileInfo> localFiles_List = new List<SoftwareFileInfo>();

            foreach (String file in Directory.GetFiles(Project_FolderFullName, "*.*", SearchOption.AllDirectories))
            {
                SoftwareFileInfo softwareFileInfo = new SoftwareFileInfo();

                /// ПУТЬ
                softwareFileInfo.FullName = file;
                softwareFileInfo.Name = file.Substring(Project_FolderFullName.Length + 1);

                /// ДАТА
                FileInfo fileInfo = new FileInfo(file);
                softwareFileInfo.LastWriteTime = fileInfo.LastWriteTime;

                /// РАЗМЕР
                softwareFileInfo.Length = fileInfo.Length;

                localFiles_List.Add(softwareFileInfo);
            }

            return localFiles_List;
        }
        /// <summary>
        /// Runs SP_getCurrentFiles. Each row gives the relative FileName, the last write time, the
        /// length and the hash text of one file in the current release.
        /// </summary>
        private static List<SoftwareFileInfo> Get_serverFiles_List()
        {
            List<SoftwareFileInfo> serverFiles_List = new List<SoftwareFileInfo>();

            SqlConnection sqlConnection = SQL.CreateSqlConnection();
            SqlCommand sqlCommand = SQL.CreateSqlCommand(CommandType.StoredProcedure, "SP_getCurrentFiles", ref sqlConnection);
            using (sqlConnection)
            {
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                while (sqlDataReader.Read())
                {
                    SoftwareFileInfo softwareFileInfo = new SoftwareFileInfo();
                    // FullName is built locally from the relative name; it is not read from the
                    // server.
                    softwareFileInfo.FullName = Project_FolderFullName + "\\" + sqlDataReader["FileName"].ToString();
                    softwareFileInfo.Name = sqlDataReader["FileName"].ToString();
                    softwareFileInfo.LastWriteTime = Convert.ToDateTime(sqlDataReader["FileLastWriteTime"]);
                    // FileLength goes through Convert.ToInt32, so a value above Int32.MaxValue
                    // throws OverflowException even though the field is Int64.
                    softwareFileInfo.Length = Convert.ToInt32(sqlDataReader["FileLength"]);
                    softwareFileInfo.Hash = sqlDataReader["FileHash"].ToString();

                    serverFiles_List.Add(softwareFileInfo);
                }
                sqlDataReader.Close();
                sqlConnection.Close();
            }

            return serverFiles_List;
        }
        /// <summary>
        /// Files that cleanup does not delete and the update does not download: the starters, the
        /// updater libraries and their .pdb files. Entries are upper case and compared with whole
        /// relative paths, so the bare names match only at the program root and the Lib\Update
        /// entries match only in that folder.
        /// </summary>
        private static List<string> Set_ProjectFiles_List()
        {
            List<string> projectFiles_List = new List<string>();

            projectFiles_List.Add(STARTER_FileName.ToUpper());
            projectFiles_List.Add(STARTER_FileName2.ToUpper());
            projectFiles_List.Add(STARTER_FileName3.ToUpper());
            projectFiles_List.Add(selfUpdate_Lib_FileName.ToUpper());
            projectFiles_List.Add(clientUpdate_Lib_FileName.ToUpper());
            projectFiles_List.Add("BP_selfUpdate.dll".ToUpper());
            projectFiles_List.Add("BP_selfUpdate.pdb".ToUpper());
            projectFiles_List.Add("FenvaVik.dll".ToUpper());
            projectFiles_List.Add("FenvaVik.pdb".ToUpper());

            projectFiles_List.Add("BP_STARTER.exe".ToUpper());
            projectFiles_List.Add("BP_STARTER.pdb".ToUpper());
            projectFiles_List.Add("KASSA_STARTER.exe".ToUpper());
            projectFiles_List.Add("KASSA_STARTER.pdb".ToUpper());
            projectFiles_List.Add("BP_StarterCommon.dll".ToUpper());
            projectFiles_List.Add("BP_StarterCommon.pdb".ToUpper());
            projectFiles_List.Add("KONTA_STARTER.exe".ToUpper());
            projectFiles_List.Add("KONTA_STARTER.pdb".ToUpper());
            projectFiles_List.Add("BP_STARTER.vshost.exe".ToUpper());
            projectFiles_List.Add("BP_STARTER.vshost.exe.manifest".ToUpper());
            


            return projectFiles_List;
        }
        /// <summary>
        /// User-owned files, including both cleanup histories, which must survive cleanup for the
        /// once-per-version check to work.
        /// </summary>
        private static List<string> Set_UserFiles_List()
        {
            List<string> userFiles_List = new List<string>();

            userFiles_List.Add(settingsPPD_FileName.ToUpper());
            userFiles_List.Add(LastVersionClearFoldersInfo_FileName.ToUpper());
            userFiles_List.Add(LastVersionClearFilesInfo_FileName.ToUpper());
            userFiles_List.Add(userLocalSettings_FileName.ToUpper());


            return userFiles_List;
        }
        /// <summary>
        /// Picks the server files to download. A file is skipped if it is a .pdb outside the
        /// isDRAVAREL case or is on a keep list. It is added if absent locally or if the local
        /// length differs. Otherwise it is added only when the SHA-512 of the local bytes differs
        /// from the server hash. The method returns true when something is to be downloaded.
        /// </summary>
        private static bool Set_Files_List(out List<SoftwareFileInfo> downloadFiles_List, out List<String> deleteFiles_List)
        {
            downloadFiles_List = new List<SoftwareFileInfo>();
            deleteFiles_List = new List<string>();

            updateProgress_Form.Set_stepInfo("формирование списка файлов с сервера");
            List<SoftwareFileInfo> serverFiles_List = Get_serverFiles_List();

            updateProgress_Form.Set_stepInfo("формирование списка имеющихся файлов");
            List<SoftwareFileInfo> localFiles_List = Get_localFiles_List();



            updateProgress_Form.Set_stepInfo("формирование списка файлов программы");
            List<String> projectFiles_List = Set_ProjectFiles_List();

            updateProgress_Form.Set_stepInfo("формирование списка файлов пользователя");
            List<String> userFiles_List = Set_UserFiles_List();



            if (serverFiles_List.Count > 0)
            {
                if (ClearFilesExecuted == true)
                {
                    updateProgress_Form.Set_stepInfo("формирование списка файлов на создание");
                }
                else
                {
                    updateProgress_Form.Set_stepInfo("формирование списка файлов на обновление");
                }

                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Blocks, 0, serverFiles_List.Count, 1);
                foreach (SoftwareFileInfo serverFile in serverFiles_List)
                {
                    updateProgress_Form.PerformStep();

                    // The .pdb test ignores case. With isDRAVAREL false, "Lib\x.PDB" is skipped
                    // whatever its local state.
                    if (serverFile.Name.ToUpper().EndsWith(".pdb".ToUpper()) && !isDRAVAREL == true)
                    {
                        continue;
                    }


                    if (!projectFiles_List.Contains(serverFile.Name.ToUpper()) && !userFiles_List.Contains(serverFile.Name.ToUpper()))
                    {
                        if (!Exists_SoftwareFileInfo_List(serverFile.Name, localFiles_List))
                        {
                            downloadFiles_List.Add(serverFile);

                            updateProgress_Form.Set_stepInfo("в список добавлен файл на создание <" + serverFile.Name + ">");
                        }
                        else
                        {
                            SoftwareFileInfo localFile;
                            if (Get_SoftwareFileInfo(serverFile.Name, localFiles_List, out localFile))
                            {
                                updateProgress_Form.Set_stepInfo("сравнение длины битов файла <" + serverFile.Name + ">");
                                // Length is compared first, so a file is read and hashed only when
                                // the sizes match. For example, a 2,048-byte server file against a
                                // 2,050-byte local one is queued at once.
                                if (serverFile.Length == localFile.Length)
                                {
                                    updateProgress_Form.Set_stepInfo("хэш файла <" + serverFile.Name + ">");
                                    FileInfo fileInfo = new FileInfo(localFile.FullName);
                                    localFile.Hash = Get_FileHash(Get_File_byte_Array(fileInfo));
                                    // Plain string comparison, so the server hash must be in the
                                    // same upper-case hex form that ByteArray2string16 produces;
                                    // any case difference queues the file.
                                    if (serverFile.Hash != localFile.Hash)
                                    {
                                        downloadFiles_List.Add(serverFile);

                                        updateProgress_Form.Set_stepInfo("в список добавлен файл на обновление <" + serverFile.Name + ">");
                                    }
                                }
                                else
                                {
                                    downloadFiles_List.Add(serverFile);//добавляем файл на обновление
                                }
                            }
                        }
                    }
                }
                updateProgress_Form.Set_stepInfo("");
                updateProgress_Form.Set_ProgressBar(ProgressBarStyle.Continuous, 0, 100, 10);
            }

            if (downloadFiles_List.Count > 0 || deleteFiles_List.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Linear, case-insensitive search by relative name. With n server files and m local files,
        /// the callers do about n times m comparisons.
        /// </summary>
        private static bool Exists_SoftwareFileInfo_List(String FileName, List<SoftwareFileInfo> SoftwareFileInfo_List)
        {
            foreach (SoftwareFileInfo SoftwareFileInfo in SoftwareFileInfo_List)
            {
                if (SoftwareFileInfo.Name.ToUpper() == FileName.ToUpper())
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Same search as Exists_SoftwareFileInfo_List, but the first match is returned through the
        /// out struct. With no match, the out value is an empty struct and the result is false.
        /// </summary>
        private static bool Get_SoftwareFileInfo(String FileName, List<SoftwareFileInfo> SoftwareFileInfo_List, out SoftwareFileInfo out_SoftwareFileInfo)
        {
            out_SoftwareFileInfo = new SoftwareFileInfo();

            foreach (SoftwareFileInfo SoftwareFileInfo in SoftwareFileInfo_List)
            {
                if (SoftwareFileInfo.Name.ToUpper() == FileName.ToUpper())
                {
                    out_SoftwareFileInfo = SoftwareFileInfo;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the whole file into memory. Convert.ToInt32 of the length throws OverflowException
        /// for files above Int32.MaxValue bytes.
        /// </summary>
        private static Byte[] Get_File_byte_Array(FileInfo File)
        {
            FileStream fileStream = new FileStream(File.FullName, FileMode.Open, FileAccess.Read);
            BinaryReader binaryReader = new BinaryReader(fileStream);
            Byte[] File_byte_Array = binaryReader.ReadBytes(Convert.ToInt32(fileStream.Length));
            binaryReader.Close();
            fileStream.Close();

            return File_byte_Array;
        }
        /// <summary>
        /// SHA-512 gives 64 bytes, so the returned text is 128 hex characters.
        /// </summary>
        private static String Get_FileHash(Byte[] File_byte_Array)
        {
            SHA512Managed hashSha = new SHA512Managed();
            return ByteArray2string16(hashSha.ComputeHash(File_byte_Array));
        }
        /// <summary>
        /// Each byte becomes two upper-case hex digits; for example, bytes 0x0A and 0xFF give
        /// "0AFF".
        /// </summary>
        private static String ByteArray2string16(Byte[] arrInput)
        {
            String sOutput = String.Empty;
            for (int i = 0; i < arrInput.Length; i++)
            {
                sOutput += arrInput[i].ToString("X2");
            }
            return sOutput;
        }
        /// <summary>
        /// Resolves both paths with GetFullPath, which removes ".." segments, and requires the
        /// target to start with the base plus a trailing separator, ignoring case. With base
        /// "C:\App", "C:\App\Lib" passes. "C:\App\..\Other" resolves to "C:\Other" and fails,
        /// "C:\App2\x" fails because of the separator, and the base folder itself also fails.
        /// </summary>
        private static bool IsInsideProjectFolder(String FullName)
        {
            String baseFolder = Path.GetFullPath(Project_FolderFullName).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            String target = Path.GetFullPath(FullName);
            return target.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Fetches a file's bytes from the server by relative name and writes them to the
        /// destination, replacing any existing file. It returns false when the destination is
        /// outside the program folder, when the server returns no row, or when the file is absent
        /// after writing.
        /// </summary>
        private static bool GetFile(SoftwareFileInfo ServerFile, String DestFileFullName)
        {
            if (!IsInsideProjectFolder(DestFileFullName))
            {
                return false;
            }

            // The relative name, not the destination path, is the key the server lookup uses.
            Byte[] fileBinary = GetFileBinary(ServerFile.Name);

            if (fileBinary != null)
            {
                FileInfo DestFileInfo = new FileInfo(DestFileFullName);
                // Parent folders are created here, so a file can be written even when the folder
                // step did not create its folder.
                if (!Directory.Exists(DestFileInfo.DirectoryName))
                {
                    Directory.CreateDirectory(DestFileInfo.DirectoryName);
                }

                using (FileStream fs = new FileStream(DestFileFullName, FileMode.Create, FileAccess.Write))
                using (BinaryWriter w = new BinaryWriter(fs))
                {
                    w.Write(fileBinary);
                    w.Flush();
                    fs.Flush();

                    w.Close();
                    fs.Close();
                }

                if (File.Exists(DestFileFullName))
                {
                    File.SetCreationTime(DestFileFullName, DateTime.Now);
                    // Local copies carry the server's last write time, and their creation time is
                    // the moment of download.
                    File.SetLastWriteTime(DestFileFullName, ServerFile.LastWriteTime);

                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Runs SP_getCurrentFileBinary with the relative name as a varchar(max) parameter (size
        /// -1) and takes the first column of the first row. No row gives null, and a DBNull value
        /// fails the byte-array cast.
        /// </summary>
        private static Byte[] GetFileBinary(String FileName)
        {
            SqlConnection sqlConnection = SQL.CreateSqlConnection();
            SqlCommand sqlCommand = SQL.CreateSqlCommand(CommandType.StoredProcedure, "SP_getCurrentFileBinary", ref sqlConnection);

            sqlCommand.Parameters.Add("@FileName", SqlDbType.VarChar, -1);
            sqlCommand.Parameters["@FileName"].Value = FileName;

            Object result;
            using (sqlConnection)
            {
                sqlConnection.Open();
                result = sqlCommand.ExecuteScalar();
                sqlConnection.Close();
            }

            if (result != null)
            {
                return (Byte[])result;
            }

            return null;
        }
        #endregion



        #region Проверка запущенной программы
        /// <summary>
        /// Loops while any FOIS process runs, showing how many are running; Retry checks again and
        /// Cancel returns false. It returns true at once when none runs, so callers go on without a
        /// prompt.
        /// </summary>
        private static bool Check_StartUpProject_inUSE()
        {
            int processCount = 0;
            while (StartUpProject_inUse(out processCount))
            {
                if (MessageBox.Show("Внимание!!! Доступна новая версия программы.\nДля проведения обновления закройте все копии программы.\n\nВ данный момент запущено: " + processCount.ToString(), "Обновление программы", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// GetProcessesByName takes the name without ".exe". The number found is returned through
        /// ProcessCount, and a true result means at least one process was found.
        /// </summary>
        private static bool StartUpProject_inUse(out int ProcessCount)
        {
            Process[] processList = Process.GetProcessesByName(StartUp_Project_AssemblyName);
            ProcessCount = 0;
            if (processList.Length >= 0)
            {
                ProcessCount = processList.Length;
            }

            if (ProcessCount > 0)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
