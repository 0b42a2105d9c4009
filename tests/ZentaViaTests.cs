using System;
using System.Collections.Concurrent;
using System.IO;
using System.ServiceModel;
using UpdaterClient_DRAVAREL;
using UpdateServerSoap;
using Xunit;

namespace Tests
{
    // UpdaterService hosted as the stand-in config (Tests.dll.config) hosts it: net.tcp, duplex.
    // It runs in a domain of its own where ZentaVia loads before its contract assembly, as in ZentaVia.exe:
    // Mono's WCF looks up the online server's contract by scanning the loaded assemblies in order, and
    // the types of UpdaterClient_DRAVAREL can't all load without WPF.
    public sealed class ZentaViaHost : IDisposable
    {
        private static ServiceHost host;
        private readonly AppDomain domain = AppDomain.CreateDomain("ZentaVia", null, AppDomain.CurrentDomain.SetupInformation);

        public ZentaViaHost()
        {
            domain.DoCallBack(Open);
        }

        private static void Open()
        {
            host = new ServiceHost(typeof(ZentaVia.UpdaterService));
            host.Open();
        }

        private static void Close()
        {
            host.Close();
        }

        public void Dispose()
        {
            domain.DoCallBack(Close);
        }
    }

    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RecordingCallback : IUpdateServiceCallback
    {
        public readonly BlockingCollection<object> Events = new BlockingCollection<object>();

        public void OnUpdateDetected(UpdateDetectedEventArgs eventArgs) { Events.Add(eventArgs); }
        public void OnUpdateDownloaded(UpdateDownloadedEventArgs eventArgs) { Events.Add(eventArgs); }
        public void OnUpdateInstalled(UpdateInstalledEventArgs eventArgs) { Events.Add(eventArgs); }
        public void OnApplicationRegistered(ApplicationRegisteredEventArgs eventArgs) { Events.Add(eventArgs); }

        public T Next<T>()
        {
            object next;
            Assert.True(Events.TryTake(out next, TimeSpan.FromSeconds(20)), "no callback arrived");
            return Assert.IsType<T>(next);
        }
    }

    public class ZentaViaTests : IClassFixture<ZentaViaHost>, IDisposable
    {
        private readonly string packages = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "packages_" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly SoapServer online;
        private readonly RecordingCallback callback = new RecordingCallback();
        private readonly DuplexChannelFactory<IUpdaterService> factory;
        private readonly IUpdaterService service;
        private readonly Guid id = Guid.NewGuid();

        public ZentaViaTests(ZentaViaHost host)
        {
            online = new SoapServer(packages, "http://localhost:10080/DravarelUpdaterService/"); // the client address in the config
            online.Start();
            factory = Factory(callback);
            service = factory.CreateChannel();
        }

        private DuplexChannelFactory<IUpdaterService> Factory(IUpdateServiceCallback events)
        {
            return new DuplexChannelFactory<IUpdaterService>(new InstanceContext(events), new NetTcpBinding(SecurityMode.None),
                                                             new EndpointAddress("net.tcp://localhost:10001/ZentaVia/"));
        }

        private void Subscribe(bool stop = false, string postponed = null, IUpdaterService client = null)
        {
            Assert.True((client ?? service).Subscribe(new SubscribeRequest { ApplicationId = id, ApplicationName = "ФоиС", Version = "3.1.0.0", User_Name = "ivanov", Is_cancel_check = stop, Cancel_version = postponed }));
        }

        // the online server keeps each application's packages in a folder named after its id
        private void Package(string name, string mail = null, Guid? application = null)
        {
            string folder = Directory.CreateDirectory(Path.Combine(packages, (application ?? id).ToString())).FullName;
            File.WriteAllText(Path.Combine(folder, name), "package " + name);
            if (mail != null)
                File.WriteAllText(Path.Combine(folder, name + ".mail"), mail);
        }

        [Fact]
        public void A_user_check_reports_the_newest_newer_package_of_that_application_with_its_date_and_mail_text()
        {
            Package("2026.12.05-5.1.0.0-BSmart.zip", application: Guid.NewGuid());
            Package("2026.10.01-3.0.9.0-FOIS.zip");
            Package("2026.11.01-3.1.5.0-FOIS.zip", "old");
            Package("2026.12.01-3.2.0.0-FOIS.zip", "Что нового в 3.2");
            // a client of the same application subscribed first and went away: its dead channel keeps no event from the others
            ((ICommunicationObject)service).Open(); // Mono hangs opening a second client while this one is created and not open
            var gone = Factory(new RecordingCallback());
            Subscribe(client: gone.CreateChannel());
            gone.Abort();
            Subscribe();

            service.CheckForUpdates(id, false, "ivanov");

            var found = callback.Next<UpdateDetectedEventArgs>();
            Assert.True(found.BoolValue, found.ErrorMessage);
            Assert.Equal("3.2.0.0", found.NewVersion);
            Assert.Equal(new DateTime(2026, 12, 1), found.DateVersion);
            Assert.Equal("Что нового в 3.2", found.MailText);
            Assert.Equal("/DravarelUpdaterService/packages/" + id + "/2026.12.01-3.2.0.0-FOIS.zip", found.DownloadUrl);
        }

        [Fact]
        public void A_user_check_without_a_newer_package_reports_the_latest_version_message()
        {
            Package("2026.10.01-3.1.0.0-FOIS.zip");
            Subscribe();

            service.CheckForUpdates(id, false, "ivanov");

            var found = callback.Next<UpdateDetectedEventArgs>();
            Assert.False(found.BoolValue);
            Assert.Equal("Проверка версии выполнена успешно. Установлена последняя версия ПО.", found.ErrorMessage);
        }

        [Fact]
        public void A_timed_check_is_silent_for_a_user_who_stopped_messages_or_postponed_that_version()
        {
            Package("2026.12.01-3.2.0.0-FOIS.zip");
            Subscribe(stop: true);
            service.CheckForUpdates(id, true, "ivanov");
            service.UpdateUserCancels(id, "ivanov", "3.2.0.0", false);
            service.CheckForUpdates(id, true, "ivanov");
            service.UpdateUserCancels(id, "ivanov", "3.1.9.0", false);
            service.CheckForUpdates(id, true, "ivanov");

            // calls on one channel are handled in order: the first callback is the last timed check's
            var found = callback.Next<UpdateDetectedEventArgs>();
            Assert.True(found.BoolValue && found.Is_Timer);
            Assert.Equal("3.2.0.0", found.NewVersion);
        }

        [Fact]
        public void RegisterApplication_calls_back_with_the_version_or_with_the_error_when_there_is_none()
        {
            Subscribe();

            service.RegisterApplication(id, "ФоиС", "3.1.2.0");

            var registered = callback.Next<ApplicationRegisteredEventArgs>();
            Assert.True(registered.BoolValue, registered.ErrorMessage);
            Assert.Equal("3.1.2.0", registered.CurrentVersion);
            Assert.Equal("ФоиС", registered.ApplicationName);

            service.RegisterApplication(id, "ФоиС", "");

            var failed = callback.Next<ApplicationRegisteredEventArgs>();
            Assert.False(failed.BoolValue);
            Assert.Equal(id, failed.ApplicationId);
            Assert.StartsWith("applicationVersion не определено!", failed.ErrorMessage);
        }

        // Mono lists only "/" among the drives (NOTES.md), so a download can't pass the drive check here
        [Fact]
        public void DownloadUpdate_to_a_drive_the_machine_does_not_list_calls_back_with_failure()
        {
            Package("2026.12.01-3.2.0.0-FOIS.zip");
            Subscribe();
            service.CheckForUpdates(id, false, "ivanov");
            Assert.True(callback.Next<UpdateDetectedEventArgs>().BoolValue);

            service.DownloadUpdate(id, @"Q:\updates");

            var downloaded = callback.Next<UpdateDownloadedEventArgs>();
            Assert.False(downloaded.BoolValue);
            Assert.Equal(@"Диск для записи файла не определен - Q:\", downloaded.ErrorMessage);
        }

        public void Dispose()
        {
            // Mono's duplex net.tcp channel waits out its timeout on Close: the test drops it instead
            try { service.Unsubscribe(new UnsubscribeRequest { ApplicationId = id }); }
            finally
            {
                // Mono's WCF client leaves an ambient transaction on the thread; the SQL tests after these would enlist in it
                System.Transactions.Transaction.Current = null;
                factory.Abort();
                online.Stop();
                Directory.Delete(packages, true);
            }
        }
    }
}
