/*
 * Holds three delegate properties the updater library calls when an application is registered, an
 * update is detected or an update is downloaded; ClearList detaches every handler from all three.
 */
using System.ServiceProcess;

using ZentaVia;
using UpdaterClient_DRAVAREL;

namespace ZentaVia
{
    /* Contiene i riferimenti ai callback da richiamare in seguito a degli avvenimenti definiti
     * dalla libreria durante la ricerca e il download degli aggiornamenti. */
    public class CallbacksList
    {
        /* =============== Delegati evento. ============== */
        public delegate void ApplicationRegistered(ApplicationRegisteredEventArgs eventArgs);
        public delegate void UpdateDetected(UpdateDetectedEventArgs eventArgs);
        public delegate void UpdateDownloaded(UpdateDownloadedEventArgs eventArgs);

        /* =============== Definizioni eventi. ============== */
        public UpdateDetected OnUpdateDetected { get; set; }
        public UpdateDownloaded OnUpdateDownloaded { get; set; }
        public ApplicationRegistered OnApplicationRegistered { get; set; }

        /// <summary>
        /// Each property ends up null once its last delegate is removed, so callers must null-check
        /// before invoking.
        /// </summary>
        public void ClearList()
        {
            // The null check is needed because GetInvocationList cannot be called on null; the
            // list is a snapshot array, so removing handlers while looping over it is allowed.
            if (OnUpdateDetected != null)
                foreach (UpdateDetected d in OnUpdateDetected.GetInvocationList())
                    OnUpdateDetected -= d;
            
            if (OnUpdateDownloaded != null)
                foreach (UpdateDownloaded d in OnUpdateDownloaded.GetInvocationList())
                    OnUpdateDownloaded -= d;

            if (OnApplicationRegistered != null)
                foreach (ApplicationRegistered d in OnApplicationRegistered.GetInvocationList())
                    OnApplicationRegistered -= d;
        }
    }
}
