/*
 * Runs a WCF duplex update service and its Windows installer helpers. Clients call Subscribe with
 * an application id and a callback channel. The application record goes into applicationService,
 * and the client's handlers go into the static registredCallbacks dictionary, from which
 * PerformCallback pushes OnUpdateDetected, OnUpdateDownloaded and OnApplicationRegistered events
 * back to the clients. CheckForUpdates and DownloadUpdate call an external SOAP service and parse
 * the raw reply that a custom behavior's inspector captured, and a System.Timers timer enabled
 * through AutoCheckEnabled reruns CheckForUpdates for each stored application and user. Subscribe
 * is the only place that adds an application record, so the other operations for an id only work
 * after it.
 */
using System;
using System.ServiceModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Reflection;
using System.Configuration.Install;
using System.Threading;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Timers;
using System.Linq;
using System.Web;
using System.Text;
using ZentaVia.updater_online_php_dravarel;
using UpdaterClient_DRAVAREL;

namespace ZentaVia
{
    /// <summary>
    /// Holds per-instance state (lock object, application store, event log writer, check timer),
    /// while the callback registry is static. Most operations validate their input by throwing
    /// inside a try, so failures become event log entries or failure events rather than faults
    /// returned to the caller.
    /// </summary>
    public class UpdaterService : IUpdaterService
    {
        /// <summary>
        /// Taken around reads and changes of applicationService records in UpdateUserCancels,
        /// Subscribe, Unsubscribe, RegisterApplication and when the timer handler copies the
        /// application list.
        /// </summary>
        Object sync = new Object();
       
        /// <summary>
        /// Store of Application records keyed by application id. Get returns null for an id that
        /// was never subscribed or was removed by Unsubscribe.
        /// </summary>
        ApplicationService applicationService = new ApplicationService();

       /// <summary>
       /// One writer shared by every method; each method sets Source and Log again before writing,
       /// so entries carry the source name of whichever method set it last.
       /// </summary>
       EventLog eventLogUpdate = new EventLog();
        
        /// <summary>
        /// получение списка обработчиков для общения с клиентом
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        private static CallbacksList GetEventList(Guid appId)
        {
            CallbacksList callbacks;
            // A missing key yields null, which PerformCallback treats as no client to notify and
            // Subscribe replaces with a new CallbacksList.
            if (!registredCallbacks.TryGetValue(appId, out callbacks))
            {
                return null;
            }
            return callbacks;
        }
       
        /// <summary>
        /// отправка события клиенту
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        private static int PerformCallback(Guid applicationId, Action<CallbacksList> func)
        {
            // Counts only the clients whose handler returned without throwing; stays 0 when the
            // application id has no list or no subscribers.
            int counter = 0;
            try
            {
                CallbacksList callbacks = GetEventList(applicationId);
                if (callbacks != null && callbacks.OnApplicationRegistered != null)
                {
                    // each subscribed client gets the event on its own, so a dead channel keeps it from no one
                    foreach (Delegate d in callbacks.OnApplicationRegistered.GetInvocationList())
                    {
                        // Subscribe adds pushChannel.OnApplicationRegistered to this delegate, so
                        // each entry's Target is one client's callback channel; walking this
                        // single invocation list therefore visits each subscription once, and the
                        // other two handlers are read back from the same channel.
                        IUpdateServiceCallback pushChannel = (IUpdateServiceCallback)d.Target;
                        try
                        {
                            // A fresh list holding only this client's three handlers is passed to
                            // func, so the lambda from OnUpdateDetected and the others reaches
                            // exactly one client per call. For example, with two subscribed
                            // clients func runs twice and counter ends at 2 if both calls succeed,
                            // or 1 if one throws and is removed.
                            func(new CallbacksList { OnUpdateDetected = pushChannel.OnUpdateDetected, OnUpdateDownloaded = pushChannel.OnUpdateDownloaded, OnApplicationRegistered = pushChannel.OnApplicationRegistered });
                            counter++;
                        }
                        catch
                        {
                            // the client is gone: its channel is dropped from the list
                            callbacks.OnUpdateDetected -= pushChannel.OnUpdateDetected;
                            callbacks.OnUpdateDownloaded -= pushChannel.OnUpdateDownloaded;
                            callbacks.OnApplicationRegistered -= pushChannel.OnApplicationRegistered;
                        }
                    }
                }
            }
            catch
            {
                // any other exceptions will be silently ignored
            }
            // The count lets callers log how many clients received the event; 0 means nobody was
            // reached.
            return counter;
        }

        /// <summary>
        /// Отправка события OnUpdateDetected
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static int OnUpdateDetected(UpdateDetectedEventArgs args)
        {
            // Static, so it can be called from instance code; the lambda picks the
            // OnUpdateDetected handler out of the single-client list PerformCallback builds.
            return PerformCallback(args.ApplicationId, callbacks => callbacks.OnUpdateDetected(args));
        }
        /// <summary>
        /// отправка события OnUpdateDownloaded
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static int OnUpdateDownloaded(UpdateDownloadedEventArgs args)
        {
            // Sends the download result to every client subscribed under args.ApplicationId.
            return PerformCallback(args.ApplicationId, callbacks => callbacks.OnUpdateDownloaded(args));
        }
        /// <summary>
        /// отправка события OnApplicationRegistered
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static int OnApplicationRegistered(ApplicationRegisteredEventArgs args)
        {
            // Sends the registration result the same way; the returned count is discarded by
            // RegisterApplication.
            return PerformCallback(args.ApplicationId, callbacks => callbacks.OnApplicationRegistered(args)); 
        }
        /// <summary>
        /// Обновление информации об отказах пользователя для ПО
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="userName"></param>
        /// <param name="cancelVersion"></param>
        /// <param name="is_Cancel_Check"></param>
        public void UpdateUserCancels(Guid applicationId, string userName, string cancelVersion, bool is_Cancel_Check)
        {
            // Stays null when no cancel version is given and is then passed as null to
            // Add_User_Cancel.
            Version cancelVer = null;

            // This check sits before the try, so if creating the source throws (it needs rights to
            // register an event source) the exception reaches the WCF caller instead of the log.
            if (!EventLog.SourceExists("UpdateUserCancels_Source"))
            {
                EventLog.CreateEventSource("UpdateUserCancels_Source", "ZentaVia_Log");
            }

            eventLogUpdate.Source = "UpdateUserCancels_Source";
            eventLogUpdate.Log = "ZentaVia_Log";

            eventLogUpdate.WriteEntry("Обновление информации об отказах пользователй по оповещенгию для ПО");

            try
            {
                eventLogUpdate.WriteEntry("параметр applicationId - " + applicationId.ToString());
                // Validation throws into the catch below; the method returns nothing, so the
                // caller never learns of the failure except through the event log.
                if (applicationId.Equals(Guid.Empty))
                {
                    throw new Exception("applicationId не определено!");
                }
                if (String.IsNullOrEmpty(userName))
                {
                    throw new Exception("userName не определено!");
                }
                eventLogUpdate.WriteEntry("параметр userName - " + userName);
                eventLogUpdate.WriteEntry("параметр is_Cancel_Check - " + is_Cancel_Check.ToString());
                if (!string.IsNullOrEmpty(cancelVersion))
                {
                    // Version needs at least major.minor: "2.1.0" parses to 2.1.0, while "2" or
                    // "abc" throws and is logged as an error without touching the application
                    // record.
                    cancelVer = new Version(cancelVersion);
                    eventLogUpdate.WriteEntry("параметр cancelVersion - " + cancelVersion);
                }
                else
                {
                    eventLogUpdate.WriteEntry("параметр cancelVersion - не задан");
                }

                // Remove and add happen under one lock so the timer's check never sees this user
                // without an entry between the two calls.
                lock (sync)
                {

                    Application application = applicationService.Get(applicationId);
                    if (application != null)
                    {
                        // Removing first keeps a single entry per user name; the timer later reads
                        // it through Is_Cancel_Check and Is_CancelVersion in CheckForUpdates.
                        application.Remove_User_Cancel(userName);
                        application.Add_User_Cancel(userName, cancelVer, is_Cancel_Check);
                        eventLogUpdate.WriteEntry("Обновили информацию для пользователя - " + userName + " по ПО - " + applicationId.ToString());
                        
                    }
                    else
                    {
                        // An unknown id is only logged as a warning; no record is created here,
                        // since only Subscribe adds one.
                        eventLogUpdate.WriteEntry("Данное ПО не подписано на работу с сервисом обновлений.", EventLogEntryType.Warning);
                    }
                }


            }
            catch (Exception ex)
            {
                eventLogUpdate.WriteEntry(ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// подписка на события обновления
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public bool Subscribe(SubscribeRequest request)
        {
            // Set true only after the record and the callbacks are both stored; any exception
            // leaves it false.
            bool is_Subscribe = false;
            Version cancelVer = null;
            if (!EventLog.SourceExists("Subscribe_Source"))
            {
                EventLog.CreateEventSource("Subscribe_Source", "ZentaVia_Log");
            }

            eventLogUpdate.Source = "Subscribe_Source";
            eventLogUpdate.Log = "ZentaVia_Log";

            eventLogUpdate.WriteEntry("Подписка на события обновления");
            try
            {
                Guid applicationId = request.ApplicationId;
                eventLogUpdate.WriteEntry("Поле request.ApplicationId - " + request.ApplicationId);
                if (applicationId.Equals(Guid.Empty))
                {
                    throw new Exception("Поле request.ApplicationId не определено!");
                }
                // Only null is rejected here; an empty or malformed string reaches new Version
                // below, which throws and ends in the catch.
                if (request.Version==null)
                {
                    throw new Exception("Поле request.Version не определено!");
                }
                if (String.IsNullOrEmpty(request.User_Name))
                {
                    throw new Exception("request.userName не определено!");
                }
                eventLogUpdate.WriteEntry("Поле request.Version - " + request.Version);
                // For "1.2.3" this gives Version 1.2.3; the constructor never returns null, so the
                // ?? in the CurrentVersion assignment always takes ver.
                var ver = new Version(request.Version);
                if (!string.IsNullOrEmpty(request.Cancel_version))
                {
                    cancelVer = new Version(request.Cancel_version);
                    eventLogUpdate.WriteEntry("параметр cancelVersion - " + cancelVer);
                }
                else
                {
                    eventLogUpdate.WriteEntry("параметр cancelVersion - не задан");
                }
 
                // OperationContext.Current is set only while a WCF operation runs, so this must
                // stay inside the Subscribe call; the channel is the client's duplex callback
                // proxy that the delegates below point at.
                IUpdateServiceCallback pushChannel =
                   OperationContext.Current.GetCallbackChannel<IUpdateServiceCallback>();
                eventLogUpdate.WriteEntry("Достали из контекста calback переданный клиентом");
                eventLogUpdate.WriteEntry("Регистрируем ПО. количество ПО - " + applicationService.Dictionary_Applications.Count.ToString());
                
                    lock (sync)
                    {
                        // The first Subscribe for an id creates the record; later ones, from other
                        // clients too, update the same record.
                        Application application = applicationService.Get(request.ApplicationId);
                        if (application == null)
                        {
                            application = new Application
                            {
                                Id = request.ApplicationId,
                            };
                            applicationService.Add(application);
                        }
                        application.CurrentVersion = ver ?? application.CurrentVersion;
                        // The ?? keeps the earlier folder and name when a later subscriber leaves
                        // them null.
                        application.RootFolderPath = request.RootFolder ?? application.RootFolderPath;
                        application.Name = request.ApplicationName ?? application.Name;
                        // Same replace-by-remove pattern as UpdateUserCancels, so a repeated
                        // Subscribe overwrites this user's cancel settings.
                        application.Remove_User_Cancel(request.User_Name);
                        application.Add_User_Cancel(request.User_Name, cancelVer, request.Is_cancel_check);
                    }
                    eventLogUpdate.WriteEntry("Зарегистрировали ПО. количество ПО - " + applicationService.Dictionary_Applications.Count.ToString());
                    eventLogUpdate.WriteEntry("Добавляем подписку к делегатам количество ПО - " + registredCallbacks.Count.ToString());
                    
                    // An existing list is extended, so several clients share one entry per
                    // application; a client that subscribes twice is added twice and then receives
                    // each event twice, because PerformCallback walks every entry.
                    CallbacksList callbacksList = GetEventList(request.ApplicationId) ?? new CallbacksList();
                    callbacksList.OnUpdateDetected += pushChannel.OnUpdateDetected;
                    callbacksList.OnUpdateDownloaded += pushChannel.OnUpdateDownloaded;
                    callbacksList.OnApplicationRegistered += pushChannel.OnApplicationRegistered;

                    // Stores the list under the application id; when the key exists it is the same
                    // object that was just extended.
                    if (registredCallbacks.ContainsKey(request.ApplicationId))
                    {
                        registredCallbacks[request.ApplicationId] = callbacksList;
                    }
                    else
                    {
                        registredCallbacks.Add(request.ApplicationId, callbacksList);
                    }

                    eventLogUpdate.WriteEntry("Добавили подписку к делегатам количество ПО - " + registredCallbacks.Count.ToString());
                    is_Subscribe = true;
            }
            catch (Exception ex)
            {
                is_Subscribe = false;
                eventLogUpdate.WriteEntry(ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace, EventLogEntryType.Error);
            }

            // Returns false on any validation, parsing or channel error; details exist only in the
            // event log.
            return is_Subscribe;

        }
        /// <summary>
        /// отписка
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public bool Unsubscribe(UnsubscribeRequest request)
        {
            // Becomes true only when every step, including the timer handling, finished without an
            // exception.
            bool is_Unsubscribe = false;
            if (!EventLog.SourceExists("Unsubscribe_Source"))
            {
                EventLog.CreateEventSource("Unsubscribe_Source", "ZentaVia_Log");
            }

            eventLogUpdate.Source = "Unsubscribe_Source";
            eventLogUpdate.Log = "ZentaVia_Log";

            try
            {
                eventLogUpdate.WriteEntry("отписываемся от делегатов.");

                Guid applicationId = request.ApplicationId;
                // An empty id throws before anything is removed, so the service state stays
                // unchanged.
                if (applicationId.Equals(Guid.Empty))
                {
                    throw new Exception("Поле request.ApplicationId не определено!");
                }
                eventLogUpdate.WriteEntry("Поле request.ApplicationId - " + request.ApplicationId);
                eventLogUpdate.WriteEntry("Отписываемся от делегатов. количество ПО - " + registredCallbacks.Count.ToString());
               
                CallbacksList callbacksList = GetEventList(request.ApplicationId);
                if (callbacksList != null)
                {
                    // Clearing and removing the whole entry drops every client of this application
                    // id, not only the caller, so PerformCallback finds no list afterwards.
                    callbacksList.ClearList();

                    registredCallbacks.Remove(request.ApplicationId);
                }
                eventLogUpdate.WriteEntry("Отписались от делегатов. количество ПО - " + registredCallbacks.Count.ToString());
                eventLogUpdate.WriteEntry("удаляем регистрацию. количество ПО - " + applicationService.Dictionary_Applications.Count.ToString());
                    lock (sync)
                    {
                        // Removing the record also drops the per-user cancel entries;
                        // CheckForUpdates and DownloadUpdate for this id then throw "not
                        // subscribed" until Subscribe runs again.
                        Application application = applicationService.Get(request.ApplicationId);
                        if (application != null)
                            applicationService.Dictionary_Applications.Remove(request.ApplicationId);
                    }
                eventLogUpdate.WriteEntry("удалили регистрацию. количество ПО - " + applicationService.Dictionary_Applications.Count.ToString());
                
                    // The timer belongs to the service instance and checks every stored
                    // application, so stopping it halts scheduled checks for all of them;
                    // AutoCheckEnabled(true, ...) starts it again.
                    if (check_update_timer != null)
                    {
                        check_update_timer.Stop();
                        eventLogUpdate.WriteEntry("отсановили таймер проверки обновления.");
                    }
                    else
                    {
                        eventLogUpdate.WriteEntry("таймер проверки обновления уже остановлен.", EventLogEntryType.Warning);
                    }
                    
                    eventLogUpdate.WriteEntry("отписка завершена.");
                    is_Unsubscribe = true;
            }
            catch (Exception ex)
            {
                is_Unsubscribe = false;
                eventLogUpdate.WriteEntry(ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace, EventLogEntryType.Error);
            }
            
            return is_Unsubscribe;

        }
        /// <summary>
        /// установка доступных обновлений
        /// </summary>
        /// <param name="request"></param>
        public void InstallAvalibleUpdates(InstallAvalibleUpdatesRequst request)
        { 
        }

        /// <summary>
        /// для избежания неактивности TCP коннкечии, которая обрывает соединение по таймауту, вызывается методом полинга
        /// </summary>
        public void AutoPingConnection()
        {
            // The incoming call itself is what keeps the channel active; the method body only
            // records that it arrived.
            if (!EventLog.SourceExists("AutoPingConnection_Source"))
            {
                EventLog.CreateEventSource("AutoPingConnection_Source", "ZentaVia_Log");
            }

            eventLogUpdate.Source = "AutoPingConnection_Source";
            eventLogUpdate.Log = "ZentaVia_Log";

            eventLogUpdate.WriteEntry("сохраняем соединение...", EventLogEntryType.Information);
        }
        
        /// <summary>
        /// закачка обновления
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="client_path_download"></param>
        public void DownloadUpdate(Guid applicationId, string client_path_download)
        {
            // Declared outside the try so the finally block can release whatever was created
            // before a failure.
            Update update = null;
            FileStream outFile = null;
            StreamReader streamReader = null;
            DravarelUpdaterService_port_typeClient getUpdateApplication = null;

             if (!EventLog.SourceExists("DownloadUpdate_Source"))
            {
                EventLog.CreateEventSource("DownloadUpdate_Source", "ZentaVia_Log");
            }

            eventLogUpdate.Source = "DownloadUpdate_Source";
            eventLogUpdate.Log = "ZentaVia_Log";

            try
            {
                // Only null is rejected; a path shorter than three characters makes Substring
                // throw, which ends in the catch as a failed download event.
                if (client_path_download == null)
                {
                    throw new Exception("Поле client_path_download не определено!");
                }
                if (applicationId.Equals(Guid.Empty))
                {
                    throw new Exception("applicationId не определено!");
                }
                eventLogUpdate.WriteEntry("параметр client_path_download - " + client_path_download);
                eventLogUpdate.WriteEntry("параметр applicationId - " + applicationId.ToString());
                Application application = applicationService.Get(applicationId);
                if (application == null)
                {
                    throw new Exception("Данное ПО не подписано на работу с сервисом обновлений.");
                }

                // The first three characters must equal a DriveInfo.Name, which has the form
                // "D:\": a path "D:\Updates" passes when drive D exists, while a network path
                // starting with two backslashes matches no drive and is rejected.
                string str_parent_disk = client_path_download.Substring(0, 3);
                Boolean b_disk_find = false;

                DriveInfo[] allDrives = DriveInfo.GetDrives();

                foreach (DriveInfo d in allDrives)
                    if (d.Name.Equals(str_parent_disk))
                    {
                        b_disk_find = true;
                        break;
                    }
                if (b_disk_find)
                {
                    eventLogUpdate.WriteEntry("Диск для записи файла определен - " + str_parent_disk);
                }
                else
                {
                    throw new Exception("Диск для записи файла не определен - " + str_parent_disk);
                }

                // Takes the most recently added update, which CheckForUpdates appends; Last throws
                // on an empty list, so a check must have found a version before a download can
                // run.
                update = application.Updates.Last();
                // Its Name is the file name the download is saved under in client_path_download
                // and reported back to clients.
                FileInfo newFileInfo = new FileInfo(update.UpdateUrl);


                eventLogUpdate.WriteEntry("начинаем вызавать веб сервис скачки", EventLogEntryType.Information);
                getUpdateApplication = new DravarelUpdaterService_port_typeClient();
                Download_Version_Request download_Version = new Download_Version_Request();
                download_Version.url_new_version = update.UpdateUrl;
                eventLogUpdate.WriteEntry("вызвали веб сервис скачивания", EventLogEntryType.Information);

                // The typed result is not used; the file content is read afterwards from the raw
                // reply message kept by the client's custom behavior inspector.
                getUpdateApplication.downloadNewVersionApp(download_Version);
                outFile = new FileStream(Path.Combine(client_path_download, newFileInfo.Name), FileMode.Create, FileAccess.Write);

                // The inspector holds the reply of the last call made through this client, which
                // is why the stream is fetched right after downloadNewVersionApp.
                MemoryStream replyStream = getUpdateApplication.getCustomBehavior().getUpdaterInspector().getReplyMessage();

                streamReader = new StreamReader(replyStream, Encoding.UTF8);
                // If the captured stream is left at its end, it is rewound to 0 so the reader sees
                // the whole reply; otherwise reading starts at the current position.
                if (streamReader.EndOfStream)
                {
                    streamReader.BaseStream.Position = 0;
                }

                eventLogUpdate.WriteEntry("начинаем разбор скаченного SOAP пакета", EventLogEntryType.Information);
               

                // Each reply line whose trimmed start is the file_data_row opening tag carries one
                // base64 chunk, decoded and appended in arrival order; other lines are skipped. A
                // chunk of 8 base64 characters yields 6 bytes.
                while (streamReader.Peek() != -1)
                {
                    string STR = streamReader.ReadLine();
                    // Lines of 22 characters or fewer are skipped before Substring(0, 19) runs, so
                    // short lines never reach the tag comparison.
                    if (STR.Length > 22)
                    {
                        string STR_start = STR.Trim().Substring(0, 19);
                        if (STR_start.Equals("<ns1:file_data_row>"))
                        {
                            string file_data_row = STR.Replace("<ns1:file_data_row>", "").Replace("</ns1:file_data_row>", "");
                            byte[] file_data = Convert.FromBase64String(file_data_row.Trim());
                            outFile.Write(file_data, 0, file_data.Length);
                        }
                    }
                }


               
                    // Released here once writing is done; the finally block calls Dispose on these
                    // again, which has no further effect on an already disposed stream.
                    outFile.Dispose();

                    streamReader.Dispose();
                    replyStream.Dispose();

                // Close ends the client normally on success; finally also calls Abort on it on
                // every path.
                getUpdateApplication.Close();

                // Before this the update's local path held the URL set by CheckForUpdates; from
                // now on it points to the saved file.
                update.IsDownloaded = true;
                update.UpdateLocalPath = Path.Combine(client_path_download, newFileInfo.Name);

                eventLogUpdate.WriteEntry("файл скачен успешно", EventLogEntryType.Information);

                // Success goes to every client subscribed for this application; the number of
                // clients reached is discarded.
                OnUpdateDownloaded(new UpdateDownloadedEventArgs
                {
                    BoolValue = true,
                    ApplicationId = applicationId,
                    DownloadFilePath = System.IO.Path.Combine(client_path_download, newFileInfo.Name)
                });
                
            }
            catch (Exception ex)
            {
                eventLogUpdate.WriteEntry(ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace, EventLogEntryType.Error);
                // Every failure, including bad input, is turned into a BoolValue false event
                // carrying the message; if the application has no subscribers, nothing is sent and
                // only the log entry remains.
                OnUpdateDownloaded(new UpdateDownloadedEventArgs
                {
                    BoolValue = false,
                    ApplicationId = applicationId,
                    ErrorMessage = ex.Message
                });
            }
            finally
            {
                // после ошибки файл, разбор ответа и клиент веб сервиса освобождаются здесь
                if (outFile != null) outFile.Dispose();
                if (streamReader != null) streamReader.Dispose();
                if (getUpdateApplication != null) getUpdateApplication.Abort();
            }
        }
    /// <summary>
    /// проверка обнвления
    /// </summary>
    /// <param name="applicationId"></param>
        public void CheckForUpdates(Guid applicationId, bool is_timer, string user_name)
        {
            // Stays null when the reply holds no UrlNewVersion element; Mail_text stays null
            // likewise.
            string UrlNewVersion = null;
            string Mail_text = null;
            Update update = null;
            StreamReader streamReader = null;
            DravarelUpdaterService_port_typeClient proverkaNewVersionApp = null;
            if (!EventLog.SourceExists("CheckForUpdates_Source"))
            {
                EventLog.CreateEventSource("CheckForUpdates_Source", "ZentaVia_Log");
            }

            eventLogUpdate.Source = "CheckForUpdates_Source";
            eventLogUpdate.Log = "ZentaVia_Log";

            try
            {
                eventLogUpdate.WriteEntry("параметр applicationId - "+applicationId.ToString());
                if (applicationId.Equals(Guid.Empty))
                {
                    throw new Exception("applicationId не определено!");
                }
                Application application = applicationService.Get(applicationId);
                if (application == null)
                {
                    throw new Exception("Данное ПО не подписано на работу с сервисом обновлений.");
                }
                // is_timer is true only for calls from CheckForUpdatesTimeEvent and decides below
                // whether user refusals count and whether an up-to-date result is reported.
                if (is_timer)
                {
                    eventLogUpdate.WriteEntry("проверка по расписанию", EventLogEntryType.Information);
                }
                eventLogUpdate.WriteEntry("начинаем вызавать веб сервис проверки обновлений", EventLogEntryType.Information);
                proverkaNewVersionApp = new DravarelUpdaterService_port_typeClient();
                New_Version_Request new_version_request = new New_Version_Request();
                new_version_request.ApplicationID = applicationId.ToString();
                // CurrentVersion comes from Subscribe or RegisterApplication and lets the remote
                // service decide whether a newer version exists.
                new_version_request.CurrentVersion = application.CurrentVersion.ToString();

                proverkaNewVersionApp.getNewVersionApp(new_version_request);

                eventLogUpdate.WriteEntry("веб сервис проверки вызван. обрабатываем результаты", EventLogEntryType.Information);

                MemoryStream replyStream = proverkaNewVersionApp.getCustomBehavior().getUpdaterInspector().getReplyMessage();


                streamReader = new StreamReader(replyStream, Encoding.UTF8);
                if (streamReader.EndOfStream)
                {
                    streamReader.BaseStream.Position = 0;
                }

                // Scans all elements of the reply; when an element name occurs more than once, the
                // last value read wins.
                using (XmlReader reader = XmlReader.Create(streamReader))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element &&
                            reader.Name == "ns1:UrlNewVersion")
                        {
                            XElement element = XNode.ReadFrom(reader) as XElement;
                            UrlNewVersion = element.Value;
                        }
                        if (reader.NodeType == XmlNodeType.Element &&
                            reader.Name == "ns1:Mail_text")
                        {
                            XElement element = XNode.ReadFrom(reader) as XElement;
                            Mail_text = element.Value;
                        }
                    }
                }
               
                    // The value "e" is how the reply signals a service-side error; throwing turns
                    // it into the failure event sent from the catch.
                    if (UrlNewVersion.Equals("e"))
                    {
                        eventLogUpdate.WriteEntry("Ошибка сервиса запроса наличия обновлений.", EventLogEntryType.Error);
                        throw new Exception("Ошибка сервиса запроса наличия обновлений.");
                    }
                    // An empty value means no newer version and is mapped to null so the else
                    // branch below reports "up to date".
                    if (UrlNewVersion.Equals("")) 
                    {
                        UrlNewVersion = null;
                    }
                    // Released here on success; the finally block disposes the reader again and
                    // aborts the client on every path.
                    streamReader.Close();
                    streamReader.Dispose();
                    replyStream.Close();
                    replyStream.Dispose();
                proverkaNewVersionApp.Close();
                    if (UrlNewVersion != null)
                    {
                        // The last URL segment is split on '-': piece 0 is parsed as a date with
                        // the current culture, and piece 1 is the version. For a segment
                        // "<date>-1.4.2-setup.exe", NewVersion is "1.4.2"; the date piece must
                        // itself contain no hyphen, or its parts shift into the version slot.
                        string[] STR_mas_proverki = UrlNewVersion.Split(new Char[] { '/' });
                        string STR_poslednyay_ssilka = STR_mas_proverki[STR_mas_proverki.Length - 1];

                        string[] Mas_STR_poslednyay_ssilka = STR_poslednyay_ssilka.Split(new Char[] { '-' });

                        String NewVersion = Mas_STR_poslednyay_ssilka[1];
                        DateTime DateVersion = DateTime.Parse(Mas_STR_poslednyay_ssilka[0]);

                        // A piece that is not a valid version makes the constructor throw, and the
                        // check is reported as failed.
                        Version n_ver = new Version(NewVersion);



                        // Version equality compares values, so each version is added once;
                        // repeated checks reuse the existing entry and keep its IsDownloaded
                        // state.
                        update = application.Updates.Find(up => up.Version == n_ver);
                        if (update == null)
                        {
                            application.Updates.Add(new Update
                            {
                                UpdateUrl =  UrlNewVersion,
                                UpdateLocalPath = UrlNewVersion,
                                Version = n_ver,
                                IsDownloaded = false,
                                IsInstalled = false

                            });
                        }


                        eventLogUpdate.WriteEntry("Проверка версии выполнена успешно. Есть новая версия.", EventLogEntryType.Information);
                        int counter = 0;
                        // A manual check notifies clients even when the user refused notices,
                        // since the refusal checks below run only for timer calls.
                        if (!is_timer)
                        {
                            counter = OnUpdateDetected(new UpdateDetectedEventArgs
                            {
                                BoolValue = true,
                                ApplicationId = applicationId,
                                DownloadUrl = UrlNewVersion,
                                NewVersion = NewVersion,
                                DateVersion = DateVersion,
                                MailText = Mail_text,
                                Is_Timer = is_timer
                            });
                            
                            eventLogUpdate.WriteEntry("Проверка версии выполнена успешно. количество событий - " + counter.ToString(), EventLogEntryType.Information);
                        }
                        else
                            if (!application.Is_Cancel_Check(user_name))
                            {
                                if (!application.Is_CancelVersion(user_name, n_ver))
                                {

                                    counter = OnUpdateDetected(new UpdateDetectedEventArgs
                                    {
                                        BoolValue = true,
                                        ApplicationId = applicationId,
                                        DownloadUrl = UrlNewVersion,
                                        NewVersion = NewVersion,
                                        DateVersion = DateVersion,
                                        MailText = Mail_text,
                                        Is_Timer = is_timer
                                    });
                                    eventLogUpdate.WriteEntry("Проверка версии выполнена успешно. количество событий - " + counter.ToString(), EventLogEntryType.Information);
                                }
                                else
                                {
                                    eventLogUpdate.WriteEntry("Отказ от уведомлений по версии - "+NewVersion+" пользователя - "+user_name, EventLogEntryType.Warning);
                                }
                            }
                            else
                            {
                                eventLogUpdate.WriteEntry("Отказ от всех уведомлений пользователя - " + user_name, EventLogEntryType.Warning);
                            }
                        
                        
                    }
                    else
                    {
                       
                        // An up-to-date result is sent only for manual checks; scheduled checks
                        // just log it.
                        eventLogUpdate.WriteEntry("Проверка версии выполнена успешно. Установлена последняя версия ПО.", EventLogEntryType.Information);

                        if (!is_timer)
                            OnUpdateDetected(new UpdateDetectedEventArgs
                            {
                                BoolValue = false,
                                ApplicationId = applicationId,
                                ErrorMessage = "Проверка версии выполнена успешно. Установлена последняя версия ПО.",
                                Is_Timer = is_timer,
                                DownloadUrl = ""
                            });
                        
                    }
                

            }
            catch (Exception ex)
            {
                eventLogUpdate.WriteEntry(ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace, EventLogEntryType.Error);
                // Failures are reported for timer calls too, so a failing scheduled check sends
                // one failure event per stored user on each tick.
                OnUpdateDetected(new UpdateDetectedEventArgs
                {
                    BoolValue = false,
                    ApplicationId = applicationId,
                    ErrorMessage = ex.Message,
                    Is_Timer = is_timer
                });
            }
            finally
            {
                // после ошибки разбор ответа и клиент веб сервиса освобождаются здесь
                if (streamReader != null) streamReader.Dispose();
                if (proverkaNewVersionApp != null) proverkaNewVersionApp.Abort();
            }
        }

        public EventHandler ClientClosed
        {
            get;
            set;
        }
        public EventHandler ClientClosing
        {
            get;
            set;
        }

        /// <summary>
        /// Static and keyed by application id; each CallbacksList holds the multicast handlers of
        /// all clients subscribed to that id.
        /// </summary>
        static Dictionary<Guid, CallbacksList> registredCallbacks = new Dictionary<Guid, CallbacksList>();
        /// <summary>
        /// Null until the first AutoCheckEnabled call; Unsubscribe tests for null before stopping
        /// it.
        /// </summary>
        private System.Timers.Timer check_update_timer = null;

        /// <summary>
        /// Elapsed is raised on a thread pool thread, and with AutoReset set a new tick can start
        /// while a long pass is still running.
        /// </summary>
        private void CheckForUpdatesTimeEvent(Object source, ElapsedEventArgs e)
        {
            // копия списка: подписка и отписка меняют его во время проверки
            List<KeyValuePair<Guid, Application>> applications;
            lock (sync)
            {
                // Copying under the lock gives a fixed list, so the loop is not disturbed when
                // Subscribe or Unsubscribe change the store during the checks.
                applications = applicationService.Dictionary_Applications.ToList();
            }
            foreach (var dev in applications)
            {
                foreach (var dev_user in dev.Value.Dictionary_Users.ToList())
                {
                    // Each user key is passed as user_name so CheckForUpdates can apply that
                    // user's refusals.
                    CheckForUpdates(dev.Key, true, dev_user.Key);
                }

            }
        }

        /// <summary>
        /// регистрация ПО в системе для подписки
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="applicationName"></param>
        /// <param name="applicationVersion"></param>
        public void RegisterApplication(Guid applicationId, string applicationName, string applicationVersion)
        {

            // Like the other operations, source creation runs before the try, so a failure here
            // reaches the caller.
            if (!EventLog.SourceExists("RegisterApplication_Source"))
            {
                EventLog.CreateEventSource("RegisterApplication_Source", "ZentaVia_Log");
            }

            eventLogUpdate.Source = "RegisterApplication_Source";
            eventLogUpdate.Log = "ZentaVia_Log";
            try
            {
                eventLogUpdate.WriteEntry("applicationId - " + applicationId);
                if (applicationId.Equals(Guid.Empty))
                {
                    throw new Exception("applicationId не определено!");
                }
                if (String.IsNullOrEmpty(applicationVersion))
                {
                    throw new Exception("applicationVersion не определено!");
                }
                eventLogUpdate.WriteEntry("параметр applicationVersion - " + applicationVersion);
                eventLogUpdate.WriteEntry("параметр applicationName - " + applicationName);

                // Throws for malformed text such as "1", which ends in the catch and sends a
                // failure event.
                var version = new Version(applicationVersion);


                lock (sync)
                {

                    Application application = applicationService.Get(applicationId);
                    // An unknown id is only logged; no record is created and no event is sent, so
                    // the client gets no reply.
                    if (application == null)
                    {
                        eventLogUpdate.WriteEntry("По с applicationId - " + applicationId + " - отстутствует", EventLogEntryType.Warning);
                    }
                    else
                    {
                        application.CurrentVersion = version;
                        application.Name = applicationName;

                        // Sent while the lock is held, so client callbacks run before other
                        // operations can take sync.
                        OnApplicationRegistered(new ApplicationRegisteredEventArgs
                        {
                            BoolValue = true,
                            ApplicationId = applicationId,
                            CurrentVersion = version.ToString(),
                            ApplicationName = applicationName
                        });
                        eventLogUpdate.WriteEntry("Обновили информацию о ПО. количество ПО - " + applicationService.Dictionary_Applications.Count.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure event carries the message, source and stack trace together in
                // ErrorMessage.
                OnApplicationRegistered(new ApplicationRegisteredEventArgs
                {
                    BoolValue = false,
                    ApplicationId = applicationId,
                    ErrorMessage = ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace
                });
                eventLogUpdate.WriteEntry(ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// запуск таймера проверки обновлений
        /// </summary>
        /// <param name="is_auto_check"></param>
        /// <param name="interval"></param>
        public void AutoCheckEnabled(Boolean is_auto_check, Int32 interval)
        {
             // Source creation sits before the try, so if it throws, the timer setup below does
             // not run.
             if (!EventLog.SourceExists("AutoCheckEnabled_Source"))
            {
                EventLog.CreateEventSource("AutoCheckEnabled_Source", "ZentaVia_Log");
            }

            eventLogUpdate.Source = "AutoCheckEnabled_Source";
            eventLogUpdate.Log = "ZentaVia_Log";


            try
            {

                eventLogUpdate.WriteEntry("Интервал проверок - " + interval.ToString(), EventLogEntryType.Information);
                // The timer and its handler are created once, so repeated calls never attach the
                // handler twice; a first call with false creates a stopped timer.
                if (check_update_timer == null)
                {
                    check_update_timer = new System.Timers.Timer();
                    check_update_timer.Elapsed += new ElapsedEventHandler(CheckForUpdatesTimeEvent);
                }

                if (is_auto_check)
                {

                    // Interval is in milliseconds and must be above zero, or the setter throws and
                    // the error is logged; 3600000 means one check pass per hour.
                    check_update_timer.Interval = interval;
                    check_update_timer.AutoReset = true;
                    check_update_timer.Start();
                    eventLogUpdate.WriteEntry("Включен режим авто проверки обновлений.", EventLogEntryType.Information);
                }
                else
                {
                    check_update_timer.Stop();
                    eventLogUpdate.WriteEntry("Отключен режим авто проверки обновлений.", EventLogEntryType.Information);
                }
            }
            catch (Exception ex)
            {

                eventLogUpdate.WriteEntry(ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace, EventLogEntryType.Error);
            }

        }
    }
    ///Класс установщик, воспользуемся для установки нашего сервиса
    internal class ServiceInstallerUtility
    {
        /// <summary>
        /// Path of the running assembly; ManagedInstallerClass.InstallHelper runs the installer
        /// classes in it, and the "/u" argument in Uninstall reverses them.
        /// </summary>
        private static readonly string exePath = Assembly.GetExecutingAssembly().Location;

        public static bool Install()
        {
            try
            {
                // Any failure is swallowed and reported only as false, without the reason.
                ManagedInstallerClass.InstallHelper(new[] { exePath });
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool Uninstall()
        {
            try
            {
                ManagedInstallerClass.InstallHelper(new[] { "/u", exePath });
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// запуск сервиса
        /// </summary>
        /// <returns></returns>
        public static bool ServiceDRAVAREL_Start()
        {
            bool result = false;
            foreach (ServiceController service in ServiceController.GetServices())
            {
                if (service.ServiceName == "ZentaVia")
                {
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        result = true;
                        break;
                    }
                    else
                    {
                        service.Start();
                        // WaitForStatus throws a timeout exception after 30 seconds; nothing here
                        // catches it, so it reaches the caller instead of returning false.
                        service.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));
                        if (service.Status != ServiceControllerStatus.Running)
                        {
                            break;
                        }
                        else
                        {
                            result = true;
                            break;
                        }
                    }

                }

            }
            return result;

        }
        /// <summary>
        /// включение авто запуска менеджера
        /// </summary>
        /// <returns></returns>
        public static bool InstallServiceManagerAutoRun()
        {
            try
            {


                // The manager executable must sit in the same folder as this assembly; without it
                // the method returns false and changes nothing.
                string execAssem = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                System.IO.FileInfo pathApp = new System.IO.FileInfo(execAssem + "\\DRAVAREL_Update_Manage.exe");
                if (!pathApp.Exists)
                {
                    return false;
                }
                else
                {
                    // Writes to HKLM, so it needs administrative rights; a refusal throws and the
                    // method returns false.
                    Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run\\", true);

                    // A value under the machine-wide Run key starts the manager at each user
                    // logon.
                    rk.SetValue("DRAVAREL_Update_Manage", pathApp.FullName);
                    rk.Close();

                    Microsoft.Win32.RegistryKey rr = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\", true);

                    // ServicesPipeTimeout is the time in milliseconds the service control manager
                    // waits for a service to start; 180000 is three minutes.
                    rr.SetValue("ServicesPipeTimeout", 180000, Microsoft.Win32.RegistryValueKind.DWord);
                    rr.Close();

                    // The manager is launched only when no process with its name is running, so
                    // repeated calls do not start a second copy.
                    Process[] processes = Process.GetProcessesByName("DRAVAREL_Update_Manage");
                    if (processes != null)
                    {
                        if (processes.Length == 0)
                        {
                            Process process_menedger = new Process();
                            ProcessStartInfo startInfo_menedger = new ProcessStartInfo();
                            startInfo_menedger.FileName = pathApp.FullName;
                            startInfo_menedger.WindowStyle = ProcessWindowStyle.Normal;
                            startInfo_menedger.CreateNoWindow = false;
                            startInfo_menedger.UseShellExecute = false;
                            process_menedger.StartInfo = startInfo_menedger;
                            process_menedger.Start();
                        }

                        
                    }
                    
                   
                }
            }
            catch
            {
                return false;
            }

            return true;

        }
        /// <summary>
        /// выключение авто запуска менеджера
        /// </summary>
        /// <returns></returns>
        public static bool UnInstallServiceManagerAutoRun()
        {
            try
            {


                string execAssem = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                System.IO.FileInfo pathApp = new System.IO.FileInfo(execAssem + "\\DRAVAREL_Update_Manage.exe");
                // Returns false when the executable is missing, leaving the Run value and any
                // running manager untouched.
                if (!pathApp.Exists)
                {
                    return false;
                }
                else
                {
                    Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run\\", true);

                    // This DeleteValue overload throws when the value is absent, so the method
                    // then returns false and does not stop running managers.
                    rk.DeleteValue("DRAVAREL_Update_Manage");
                    rk.Close();
                    Process[] processes = Process.GetProcessesByName("DRAVAREL_Update_Manage");
                    if (processes != null)
                    {
                        foreach (Process process in processes)
                        {
                            // Each manager process is killed and waited on in turn, so the method
                            // returns only after all of them have exited.
                            process.Kill();
                            process.WaitForExit();

                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;

        }
    }
}
