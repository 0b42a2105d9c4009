/*
 * Runs the updater as a Windows service that hosts the WCF service UpdaterService, and installs or
 * removes it from the command line. Main looks only at the first argument, ignoring case: /install
 * and /uninstall return 0 on success and 1 on failure, and anything else hands the process to the
 * service control manager. OnStart opens the host and OnStop closes it. The installer registers
 * the name that ServiceName sets, so the two must change together.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceModel;
using System.ServiceProcess;

namespace ZentaVia
{
    static class Program
    {
        /// <summary>
        /// Запуск службы; ключи /install и /uninstall устанавливают и удаляют её
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length > 0 && args[0].Equals("/install", StringComparison.OrdinalIgnoreCase))
            {
                return ServiceInstallerUtility.Install() ? 0 : 1;
            }
            if (args.Length > 0 && args[0].Equals("/uninstall", StringComparison.OrdinalIgnoreCase))
            {
                return ServiceInstallerUtility.Uninstall() ? 0 : 1;
            }

            ServiceBase.Run(new ZentaViaService());
            return 0;
        }
    }

    /// <summary>
    /// Служба ZentaVia: хост WCF-сервиса UpdaterService по настройкам App.config
    /// </summary>
    public class ZentaViaService : ServiceBase
    {
        private ServiceHost serviceHost;

        public ZentaViaService()
        {
            this.ServiceName = "ZentaVia";
        }

        protected override void OnStart(string[] args)
        {
            serviceHost = new ServiceHost(typeof(UpdaterService));
            serviceHost.Open();
        }

        protected override void OnStop()
        {
            // serviceHost is null when OnStart never ran or the ServiceHost constructor threw;
            // setting it back to null keeps a repeated OnStop from closing the host twice.
            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
            }
        }
    }

    /// <summary>
    /// Установщик службы для ManagedInstallerClass.InstallHelper
    /// </summary>
    [RunInstaller(true)]
    public class ZentaViaInstaller : Installer
    {
        public ZentaViaInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = "ZentaVia", DisplayName = "ZentaVia", StartType = ServiceStartMode.Automatic });
        }
    }
}
