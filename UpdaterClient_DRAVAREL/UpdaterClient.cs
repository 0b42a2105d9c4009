/*
 * Connects a desktop application to a local update Windows service over a duplex WCF channel and
 * shows the connection state in a tray icon with a context menu. The constructor builds the
 * channel, a recurring ping timer and the menu. Menu clicks and the timer check that the service
 * is running, rebuild the channel through ReConnect after the Faulted event has aborted it, and
 * then call the service. Subscribe and Unsubscribe keep client_subscribed,
 * settings.Is_UnSubscribed, the icon image and the enabled menu items in step. Static helpers
 * find, install, start and stop the service and format a version for display, and XmlExtensions
 * serializes objects to and from XML strings and files in code page 1251.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.ServiceModel;
using System.Timers;

using H.NotifyIcon;
using UpdaterClient_DRAVAREL.WPFNotifyMessages;




namespace UpdaterClient_DRAVAREL
{
    public class UpdaterClient
    {
        /// <summary>
        /// Current channel; ReConnect swaps in a fresh one from factory, so each call goes through
        /// whichever channel is current at that moment.
        /// </summary>
        IUpdaterService client;
        UpdateSettings settings;
        /// <summary>
        /// Kept for the client's lifetime so ReConnect can create new channels with the same
        /// callback context and binding; DisConnect closes it.
        /// </summary>
        DuplexChannelFactory<IUpdaterService> factory;
        /// <summary>
        /// Set by ChannelFaulted and cleared only by a ReConnect whose calls all succeed; while
        /// set, callers rebuild the channel before using client.
        /// </summary>
        bool client_faulted;
        bool client_subscribed;
        /// <summary>
        /// Last values passed to AutoCheckEnabled, which ReConnect resends on a new channel; until
        /// the first call they are false and 30000.
        /// </summary>
        bool auto_check;
        int auto_check_interval = 30000;
        Timer ping_connection_timer;

        TaskbarIcon notifyIcon;
        /// <summary>
        /// Menu items whose IsEnabled is recomputed by Subscribe and Unsubscribe after every reply.
        /// </summary>
        System.Windows.Controls.MenuItem checkItem;
       System.Windows.Controls.MenuItem exitItem;
       System.Windows.Controls.MenuItem subscribItem;
       System.Windows.Controls.MenuItem unSubscribItem;
       
        

        /// <summary>
        /// The client starts unsubscribed, and nothing here calls Subscribe, so the check and
        /// unsubscribe items stay disabled until a Subscribe succeeds.
        /// </summary>
        public UpdaterClient(UpdateServiceCallback callback,UpdateSettings settings)
        {
            this.settings = settings;
            client_subscribed = false;
            InstanceContext context = new InstanceContext(callback);
            WSDualHttpBinding binding = new WSDualHttpBinding();

            // The back-reference is set before the channel exists, so the callback object has it
            // from the start.
            callback.Update_Client = this;

            EndpointAddress adress = new EndpointAddress("http://localhost:10001/ZentaVia/");
            factory = new DuplexChannelFactory<IUpdaterService>(context, binding, adress);
            // The Faulted handler is attached right after creation, so a dropped connection is
            // flagged and repaired on the next ping or menu click.
            client = factory.CreateChannel();
            ((ICommunicationObject)client).Faulted += ChannelFaulted;


            // периодическая проверка состояния службы
            ping_connection_timer = new Timer();
            // System.Timers.Timer raises Elapsed on a thread-pool thread rather than the UI
            // thread, which is why the handler marshals ReConnect onto the icon's dispatcher.
            ping_connection_timer.Elapsed += PingConnectionTimeEvent;
            ping_connection_timer.Interval = 300000;
            ping_connection_timer.AutoReset = true;
            ping_connection_timer.Start();
            
            // устанавливаем средство уведомления на место
            // создаем выплывающее меню и обработчные событий
            notifyIcon = new TaskbarIcon();
            notifyIcon.Icon = UpdaterClient_DRAVAREL.Properties.Resources.DRAVAREL_Logo_Black;
            notifyIcon.ToolTipText = "Средство уведомлений о обновлениях программного обеспечения 'ООО Образец'." +
                                     "Устновленное ПО " + settings.ApplicationName + " Текущаяя версия ПО - " +
                                     ConvertVersion(settings.Version);
            notifyIcon.Visibility = Visibility.Visible;
            // The icon is built in code rather than placed in a window, so it is created
            // explicitly here.
            notifyIcon.ForceCreate(false);

            // This instance stays as TrayToolTip for the client's lifetime; ShowInfoNotify and
            // ShowNewVersionNotify cast TrayToolTip back to InformMesToolTip, so replacing it with
            // another type would make those casts throw.
            InformMesToolTip inform_mes = new InformMesToolTip();
            inform_mes.txtToolTipDetail_Copy.Text = "Устновленное ПО \r\n" + settings.ApplicationName + "\r\n Текущаяя версия ПО - " +
                                     ConvertVersion(settings.Version);
            inform_mes.txtToolTipDetail.Text ="Соединение со службой проверки обновлений установленно успешно...";
            
            notifyIcon.TrayToolTip = inform_mes;
            notifyIcon.ContextMenu = new System.Windows.Controls.ContextMenu();
           
            checkItem = new System.Windows.Controls.MenuItem();
            checkItem.Header = "Проверить обновление ПО";
            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
            // Each menu icon is a WPF image made from a GDI bitmap resource and shown at 16 by 16.
            System.Windows.Media.ImageSource imgSrc =
            System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(UpdaterClient_DRAVAREL.Properties.Resources.Preferences.GetHbitmap(),
            IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            img.Source = imgSrc;
            img.Height = 16.0;
            img.Width = 16.0;
            checkItem.Icon = img;
            checkItem.Click += checkItem_Click;
            checkItem.IsEnabled = client_subscribed;

             exitItem = new System.Windows.Controls.MenuItem();
             exitItem.Header = "Закрыть";
             System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
             System.Windows.Media.ImageSource imgSrc1 =
             System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.Close.GetHbitmap(),
             IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
             
             img1.Source = imgSrc1;
             img1.Height = 16.0;
             img1.Width = 16.0;
            
             exitItem.Icon = img1;

             exitItem.Click += exitItem_Click;
             // Close is offered only when the owner supplied a callback, because exitItem_Click
             // invokes it without checking for null.
             if (settings.OnCloseOwnerForm==null)
             {
                 exitItem.IsEnabled = false;
             }
             else
             {
                 exitItem.IsEnabled = true;
             }
             
             subscribItem = new System.Windows.Controls.MenuItem();
             subscribItem.Header = "Включить оповещение";
            System.Windows.Controls.Image img2 = new System.Windows.Controls.Image();
             System.Windows.Media.ImageSource imgSrc2 =
             System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.Add.GetHbitmap(),
             IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            img2.Source = imgSrc2;
             img2.Height = 16.0;
             img2.Width = 16.0;

             subscribItem.Icon = img2;

             subscribItem.Click += subscribItem_Click;
             subscribItem.IsEnabled = settings.Is_UnSubscribed;

             unSubscribItem = new System.Windows.Controls.MenuItem();
             unSubscribItem.Header = "Отключить оповещение";

             System.Windows.Controls.Image img3 = new System.Windows.Controls.Image();
             System.Windows.Media.ImageSource imgSrc3 =
             System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.Remove.GetHbitmap(),
             IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
             img3.Source = imgSrc3;
             img3.Height = 16.0;
             img3.Width = 16.0;

             unSubscribItem.Icon = img3;


             unSubscribItem.Click += unSubscribItem_Click;
             unSubscribItem.IsEnabled = client_subscribed;




            // Menu order from top: enable alerts, disable alerts, check now, close, with
            // separators between them.
            notifyIcon.ContextMenu.Items.Add(subscribItem);
            notifyIcon.ContextMenu.Items.Add(new System.Windows.Controls.Separator());
            notifyIcon.ContextMenu.Items.Add(unSubscribItem);
            notifyIcon.ContextMenu.Items.Add(new System.Windows.Controls.Separator());

            notifyIcon.ContextMenu.Items.Add(checkItem);
            notifyIcon.ContextMenu.Items.Add(new System.Windows.Controls.Separator());
            notifyIcon.ContextMenu.Items.Add(exitItem);

            // The first balloon reflects the saved Is_UnSubscribed choice.
            if (settings.Is_UnSubscribed)
            {
                ShowInfoNotify("Соединение со службой проверки обновлений установленно успешно... \r\n Оповещение отключено...");
            }
            else
            {
                ShowInfoNotify("Соединение со службой проверки обновлений установленно успешно... \r\n Оповещение активно...");
            }
            
        }

        /// <summary>
        /// Shows a sliding error balloon for the 20000 timeout and also puts the message into the
        /// hover text.
        /// </summary>
        public void ShowErrorNotify(string err_mess) // сообщений ошибки
        {
            ErrorMesBalloon err_mess_balloon = new ErrorMesBalloon();
            
            err_mess_balloon.txtErrorMessDetail.Text = err_mess;
            notifyIcon.ToolTipText = "Средство уведомлений о обновлениях программного обеспечения 'ООО Образец'. " +
                                     err_mess;
            notifyIcon.ShowCustomBalloon(err_mess_balloon, System.Windows.Controls.Primitives.PopupAnimation.Slide,
                                     20000);
        }
        /// <summary>
        /// The popup receives frm_mess as FrmUpdateMessage, and the same message replaces the
        /// detail line of the persistent tray tooltip.
        /// </summary>
        public void ShowNewVersionNotify(string _mess,frm_UpdateMessage frm_mess) //сообщение о новой версии
        {
            NewVersionMesPopup mess =new NewVersionMesPopup();
            mess.txtNewVersionDetail.Text = _mess;

            mess.FrmUpdateMessage = frm_mess; // устанавляиваем родителя

            ((InformMesToolTip)notifyIcon.TrayToolTip).txtToolTipDetail.Text = _mess;

            notifyIcon.ToolTipText = "Средство уведомлений о обновлениях программного обеспечения 'ООО Образец'. " +
                                     _mess;
            notifyIcon.ShowCustomBalloon(mess, System.Windows.Controls.Primitives.PopupAnimation.Slide, 20000);

            
        }

        /// <summary>
        /// Builds a new balloon with the application line and the message, and writes the same two
        /// texts into the persistent tray tooltip, so hovering later shows the latest status.
        /// </summary>
        public void ShowInfoNotify(string _mess) // обычные информационные сообщения
        {
            InformMesToolTip inform_mes = new InformMesToolTip();
            inform_mes.txtToolTipDetail_Copy.Text = "Устновленное ПО \r\n" + settings.ApplicationName + "\r\n Текущаяя версия ПО - " +
                                     ConvertVersion(settings.Version);
            inform_mes.txtToolTipDetail.Text = _mess;

            ((InformMesToolTip)notifyIcon.TrayToolTip).txtToolTipDetail.Text = _mess;
            ((InformMesToolTip)notifyIcon.TrayToolTip).txtToolTipDetail_Copy.Text = "Устновленное ПО \r\n" + settings.ApplicationName + "\r\n Текущаяя версия ПО - " +
                                     ConvertVersion(settings.Version);


            notifyIcon.ToolTipText = "Средство уведомлений о обновлениях программного обеспечения 'ООО Образец'. " +
                                     _mess;
            notifyIcon.ShowCustomBalloon(inform_mes, System.Windows.Controls.Primitives.PopupAnimation.Slide, 20000);
        }

        /// <summary>
        /// Runs every five minutes; does nothing while the service is not running, and rebuilds the
        /// channel first, on the icon's dispatcher thread, if it faulted.
        /// </summary>
        void PingConnectionTimeEvent(object source, ElapsedEventArgs e)
        {
           
            // If the service is not running, the tick does nothing and client_faulted keeps its
            // value for the next tick.
            if(ServiceCheckStarting())
            {
              
                if (!client_faulted)
                {
                    // One-way call, so the timer thread does not wait for a reply.
                    client.AutoPingConnection();
                   
                }
                else
                {
                   
                   // ReConnect sets the icon and the menu: it runs on their thread
                   if (notifyIcon.Dispatcher.Invoke<bool>(ReConnect))
                   { 
                       // The ping is sent only after a successful rebuild; otherwise
                       // client_faulted stays set and the next tick tries again.
                       client.AutoPingConnection();
                   }
                }
               
            }
           
        }
        void checkItem_Click(object sender, EventArgs e)
        {
            // a faulted channel is aborted: the menu items rebuild it first, as the ping timer does
            if (ServiceCheckStarting() && (!client_faulted || ReConnect()))
            {
                // A manual check: is_timer is false, as in the public CheckForUpdates.
                client.CheckForUpdates(settings.ApplicationId,false,settings.UserName);
            }
            else
            {
                // Shown both when the service is not running and when rebuilding the channel
                // failed.
                this.ShowErrorNotify("Служба ZentaVia не запущенна или не установленна...");
            }
            
           
        }
        /// <summary>
        /// Passes the application id to the owner's close callback.
        /// </summary>
        void exitItem_Click(object sender, EventArgs e)
        {
            settings.OnCloseOwnerForm(settings.ApplicationId);
            
            
        }

        void subscribItem_Click(object sender, EventArgs e)
        {
          
            if (ServiceCheckStarting() && (!client_faulted || ReConnect()))
            {
                Subscribe();
                // Automatic checks are switched on with interval 4000000 right after subscribing;
                // AutoCheckEnabled stores both values so ReConnect can resend them.
                AutoCheckEnabled(true,4000000);

                ShowInfoNotify("Соединение со службой проверки обновлений установленно успешно... \r\n Оповещение активно...");
            }
            else
            {
                this.ShowErrorNotify("Служба ZentaVia не запущенна или не установленна...");
            }
        }

        void unSubscribItem_Click(object sender, EventArgs e)
        {

            if (ServiceCheckStarting() && (!client_faulted || ReConnect()))
            {
                // Once Unsubscribe succeeds, the check item is disabled too, so a manual check
                // needs a new subscription first.
                Unsubscribe();
                ShowInfoNotify("Соединение со службой проверки обновлений установленно успешно... \r\n Оповещение отключено...");

            }
            else
            {
                this.ShowErrorNotify("Служба ZentaVia не запущенна или не установленна...");
            }
         }


        /// <summary>
        /// Aborting releases the faulted channel at once, and the flag makes the next ping or menu
        /// click build a new channel through ReConnect.
        /// </summary>
        void ChannelFaulted(object sender, EventArgs e)
        {
            ((ICommunicationObject)sender).Abort();
            client_faulted = true;
        }

        public bool Client_Faulted
        {
            get { return client_faulted; }
        }
        public bool Client_Subscribed
        {
            get { return client_subscribed; }
        }

        /// <summary>
        /// Every later request reads the application id, user name and version from this object, so
        /// replacing it changes what is sent from then on.
        /// </summary>
        public UpdateSettings Update_Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        /// <summary>
        /// Replaces the channel, then unsubscribes and, unless the user turned alerts off,
        /// subscribes again so the service knows the new callback; client_faulted is cleared only
        /// when both succeed.
        /// </summary>
        public bool ReConnect()
        {
            bool result = false;
            // Read before Unsubscribe, which sets Is_UnSubscribed to true on success; without this
            // copy the user's choice would be lost.
            bool is_unsubscribed = settings.Is_UnSubscribed;
            // After a fault, the old channel has already been aborted by ChannelFaulted; the new
            // one gets the same Faulted handler so a later fault is caught as well.
            client = factory.CreateChannel();
            ((ICommunicationObject)client).Faulted += ChannelFaulted;

            // If Unsubscribe returns false, nothing else is sent, result stays false and
            // client_faulted stays set.
            if (Unsubscribe())
            {
                // Example: with alerts off (is_unsubscribed true) the result is true without
                // subscribing; with alerts on, Subscribe must return true.
                result = is_unsubscribed || Subscribe();

                // With alerts off, false is sent and also stored as auto_check, so a later rebuild
                // keeps automatic checks off.
                if (result)
                {
                    // the new channel gets the automatic checks the user had set
                    AutoCheckEnabled(auto_check && !is_unsubscribed, auto_check_interval);
                    // Cleared last, and only when every call on the new channel succeeded.
                    client_faulted = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Unsubscribes only when the service is running and the channel is healthy, and closes the
        /// factory only when the service is running. It always stops the ping timer and disposes
        /// the icon, and returns true only if Unsubscribe succeeded.
        /// </summary>
        public bool DisConnect()
        {
            bool result = false;
            if (ServiceCheckStarting())
            {
                if (!client_faulted)
                {
                    result = Unsubscribe();
                }

                factory.Close();
            }
            ping_connection_timer.Close();
            notifyIcon.Dispose();
            return result;
        }

        /// <summary>
        /// Sends the saved cancel choice along with the subscription; a null CancelVersion is sent
        /// as a null string.
        /// </summary>
        public bool Subscribe()
        {
            bool result = false;
            string tmp_cancelversion = null;
            // Cleared first, so a call that throws leaves the client marked unsubscribed and the
            // menu unchanged.
            client_subscribed = false;

            if(settings.CancelVersion!=null)
            {
                tmp_cancelversion=settings.CancelVersion.ToString();
            }
            result = client.Subscribe(new SubscribeRequest
            {
                ApplicationId = settings.ApplicationId,
                RootFolder = "test",
                Version = settings.Version.ToString(),
                ApplicationName = settings.ApplicationName,
                Cancel_version = tmp_cancelversion,
                Is_cancel_check = settings.Is_Cancel_Check,
                User_Name = settings.UserName
            });

            // Success means alerts are on and the icon is coloured; failure marks alerts off but
            // leaves the icon as it was.
            if(result)
            {
                client_subscribed = true;
                settings.Is_UnSubscribed = false;
                notifyIcon.Icon = UpdaterClient_DRAVAREL.Properties.Resources.DRAVAREL_Logo;
            }
            else
            {
                client_subscribed = false;
                settings.Is_UnSubscribed = true;
            }

            // Menu follows the new state: check and unsubscribe need a subscription, and subscribe
            // is offered only while alerts are off.
            checkItem.IsEnabled = client_subscribed;
            unSubscribItem.IsEnabled = client_subscribed;
            subscribItem.IsEnabled = settings.Is_UnSubscribed;
            return result;
        }

        /// <summary>
        /// Mirrors Subscribe: a false reply is treated as still subscribed, so alerts stay on and
        /// the icon is left unchanged.
        /// </summary>
        public bool Unsubscribe()
        {
            bool result = client.Unsubscribe(new UnsubscribeRequest
            {
                ApplicationId = settings.ApplicationId
            });

            if(result)
            {
                client_subscribed = false;
                settings.Is_UnSubscribed = true;
                notifyIcon.Icon = UpdaterClient_DRAVAREL.Properties.Resources.DRAVAREL_Logo_Black;
            }
            else
            {
                client_subscribed = true;
                settings.Is_UnSubscribed = false;
            }

            checkItem.IsEnabled = client_subscribed;
            unSubscribItem.IsEnabled = client_subscribed;
            subscribItem.IsEnabled = settings.Is_UnSubscribed;
            return result;
        }
        /// <summary>
        /// One-way: returns without any result from the service.
        /// </summary>
        public void DownloadUpdate(string client_path)
        {
            client.DownloadUpdate(settings.ApplicationId , client_path);
        }
        public void CheckForUpdates()
        {
            client.CheckForUpdates(settings.ApplicationId, false, settings.UserName);
        }

        /// <summary>
        /// Stores the values before sending, so ReConnect can resend them on a later channel.
        /// </summary>
        public void AutoCheckEnabled(bool is_auto_check, int interval) //установка интервала проверки обновлений
        {
            auto_check = is_auto_check;
            auto_check_interval = interval;
            client.AutoCheckEnabled(is_auto_check, interval);
        }
        
        public void UpdateUserCancels(string cancelVersion,bool is_Cancel_Check)
        {
            client.UpdateUserCancels(settings.ApplicationId, settings.UserName, cancelVersion, is_Cancel_Check);
        }

        /// <summary>
        /// The version goes out as Version.ToString(), not in the ConvertVersion form shown in the
        /// tray.
        /// </summary>
        public void UpdateRegisterInfo()
        {
            client.RegisterApplication(settings.ApplicationId, settings.ApplicationName, settings.Version.ToString());

        }
        //служебные функции для установки и запуска службы обновления
        public static bool ServiceCheckInstall() // проверяет  установку  службы обновления
        {
            // True when a service named exactly ZentaVia exists, whatever its state.
            bool result = false;

            System.ServiceProcess.ServiceController[] services = System.ServiceProcess.ServiceController.GetServices();

            foreach (System.ServiceProcess.ServiceController service in services)
            {
                if (service.ServiceName == "ZentaVia")
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
        /// <summary>
        /// Scanning stops at the first service with that exact name; only Running gives true, while
        /// any other state, including pending ones, or no such service gives false.
        /// </summary>
        public static bool ServiceCheckStarting() // проверяет  запуск   службы обновления
        {
            bool result = false;

            System.ServiceProcess.ServiceController[] services = System.ServiceProcess.ServiceController.GetServices();

            foreach (System.ServiceProcess.ServiceController service in services)
            {
                if (service.ServiceName == "ZentaVia")
                {
                    if (service.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        result = true;
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Runs the .NET installer on the given executable; any exception gives false.
        /// </summary>
        public static bool ServiceInstall(string exe_path) //метод для установки службы
        {
            try
            {
                System.Configuration.Install.ManagedInstallerClass.InstallHelper(new String[] {exe_path});
            }
            catch
            {
                return false;
            }
            return true;
           
            
        }
        /// <summary>
        /// Runs the same installer with the /u switch, which uninstalls.
        /// </summary>
        public static bool ServiceUnInstall(string exe_path)// метод для удаления службы
        {
            try
            {
                System.Configuration.Install.ManagedInstallerClass.InstallHelper(new String[] { "/u", exe_path });
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// An already running service returns true without calling Start; otherwise it waits up to
        /// 30 seconds. If that wait runs out, the exception from WaitForStatus leaves this method,
        /// and a missing service gives false.
        /// </summary>
        public static bool ServiceDRAVAREL_Start() // метод для запуска службы ZentaVia
        {
            bool return_result = false;
            
            System.ServiceProcess.ServiceController[] ser_contr=System.ServiceProcess.ServiceController.GetServices();

            foreach(System.ServiceProcess.ServiceController ser_item in ser_contr)
            {
                if (ser_item.ServiceName == "ZentaVia")
                {
                    // проверяем на предмет запуска
                    if(ser_item.Status==System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        return_result = true;
                        break;
                    }

                    ser_item.Start(); //запускаем службу
                    ser_item.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, new TimeSpan(0, 0, 30)); //30 секунд ожидания
                    if(ser_item.Status==System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        return_result = true;
                        break;
                    }
                }


                
            }

            return return_result;
            
        }
        /// <summary>
        /// Counterpart of ServiceDRAVAREL_Start: an already stopped service gives true; otherwise
        /// it calls Stop and waits up to 30 seconds for Stopped.
        /// </summary>
        public static bool ServiceDRAVAREL_Stop() // метод для остановки службы ZentaVia
        {
            bool return_result = false;

            System.ServiceProcess.ServiceController[] ser_contr = System.ServiceProcess.ServiceController.GetServices();

            foreach (System.ServiceProcess.ServiceController ser_item in ser_contr)
            {

                if (ser_item.ServiceName == "ZentaVia")
                {
                    // проверяем на предмет остановки
                    if (ser_item.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        return_result = true;
                        break;
                    }

                    ser_item.Stop(); //останавливаем службу
                    ser_item.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30)); //30 секунд ожидания
                    if (ser_item.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        return_result = true;
                        break;
                    }
                }



            }

            return return_result;

        }

        /// <summary>
        /// Opens the service by name instead of scanning the list; an unknown name makes Status
        /// throw InvalidOperationException, which becomes false, and a timeout also becomes false.
        /// </summary>
        public static bool ServiceStopByName(string service_name)
        {
            bool result = false;


            using (System.ServiceProcess.ServiceController controller = new System.ServiceProcess.ServiceController(service_name))
            {
                try
                {
                    if (controller.Status != System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        controller.Stop();
                        controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                        // Reaching this line means the service stopped, since WaitForStatus throws
                        // rather than returning when the time runs out.
                        result = true;
                    }
                    else
                    {
                        result = true;
                    }
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    result = false;
                }
                catch (InvalidOperationException)
                {
                    result = false;
                }
            }

            return result;

        }

        /// <summary>
        /// Start counterpart of ServiceStopByName with the same results: true when the service is
        /// running already or within 30 seconds, false on timeout or an unknown name.
        /// </summary>
        public static bool ServiceRunByName(string service_name)
        {
            bool result = false;


            using (System.ServiceProcess.ServiceController controller = new System.ServiceProcess.ServiceController(service_name))
            {
                try
                {
                    if (controller.Status != System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        controller.Start();
                        controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                        result = true;
                    }
                    else
                    {
                        result = true;
                    }
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    result = false;
                }
                catch (InvalidOperationException)
                {
                    result = false;
                }
            }
            return result;
        }
        public static string ConvertVersion(Version ver)
        {
            DateTime dateV1 = new DateTime(2012, 1, 1);
            DateTime dateV2 = dateV1.AddDays(ver.Build);
            Version ver_conv = new Version(ver.Major, ver.Minor, int.Parse(dateV2.Year.ToString().Substring(2, 2) + dateV2.Month.ToString("00") + dateV2.Day.ToString("00")), ver.Revision);
            return ver_conv.ToString();
        }

    }
    

    // расширения для сериализации объектов в XML
    public static class XmlExtensions
    {
        /// <summary>
        /// Returns null for a null or empty string and also when deserialization throws, because
        /// the exception is swallowed; callers cannot tell bad XML from none.
        /// </summary>
        public static T FromXml<T>(this string xml) where T : class
        {
            object result = null;
            if (!string.IsNullOrEmpty(xml))
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                System.IO.StringReader reader = new System.IO.StringReader(xml);
                System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(reader);
                // With no resolver, the reader does not load external resources named in the
                // document.
                xmlReader.XmlResolver = null;
                try
                {
                    result = serializer.Deserialize(xmlReader);
                }
                catch (Exception)
                {
                }

                finally
                {
                    xmlReader.Close();
                    reader.Close();
                }
            }
            return result as T;
        }

        /// <summary>
        /// Writes windows-1251 bytes, then decodes them with the same encoding and trims to the
        /// outer '&lt;' and '&gt;' characters.
        /// </summary>
        public static string ToXml<T>(this T instance)
        {

            string result = null;

            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            System.IO.MemoryStream m_Stream = new System.IO.MemoryStream();
            // Code page 1251 is used for writing, and the same code page is used below to turn the
            // bytes back into a string.
            System.Xml.XmlTextWriter m_writer = new System.Xml.XmlTextWriter(m_Stream, System.Text.Encoding.GetEncoding(1251));
            m_writer.Namespaces = true;

            serializer.Serialize(m_writer, instance);
            m_writer.Close();
            m_Stream.Close();
            // MemoryStream.ToArray still works after Close, and closing the writer first flushes
            // all output into the stream.
            result = System.Text.Encoding.GetEncoding(1251).GetString(m_Stream.ToArray());
            result = result.Substring(result.IndexOf('<'));
            result = result.Substring(0, (result.LastIndexOf('>') + 1));

            return result;
        }

        /// <summary>
        /// Creates or overwrites the file, and other processes may read it while it is written.
        /// Every exception is swallowed, so a failed write leaves no sign except a missing or
        /// partial file.
        /// </summary>
        public static void ToFile<T>(this T instance, string filePath)
        {
            System.IO.FileStream fs = null;
            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);                
                System.Xml.XmlTextWriter m_writer = new System.Xml.XmlTextWriter(fs, System.Text.Encoding.GetEncoding(1251));
                m_writer.Namespaces = true;
                m_writer.Formatting = System.Xml.Formatting.Indented;
                serializer.Serialize(m_writer, instance);
                m_writer.Close();
                fs.Close();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closes the file even when serialization threw; after a normal close, this second
                // call has no effect.
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Not an extension method: it is called as XmlExtensions.FromFile&lt;T&gt;(path). It
        /// returns null for an empty path, a file that cannot be opened, or XML that fails to
        /// deserialize.
        /// </summary>
        public static T FromFile<T>(string filePath) where T : class
        {
            object result = null;
            if (!string.IsNullOrEmpty(filePath))
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                System.IO.FileStream fs = null;
                System.Xml.XmlTextReader xmlReader = null;
                try
                {
                    fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                    xmlReader = new System.Xml.XmlTextReader(fs);
                    xmlReader.XmlResolver = null;
                    result = serializer.Deserialize(xmlReader);
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (xmlReader != null)
                    {
                        xmlReader.Close();
                    }
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            return result as T;
        }
    }

}
