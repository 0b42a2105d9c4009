/*
 * Declares the duplex service contract the client calls, with IUpdateServiceCallback as the
 * contract for messages coming back. Only Subscribe and Unsubscribe wait for a reply; every other
 * operation is one-way, so the caller returns as soon as the request is sent and any outcome can
 * only arrive through the callback.
 */
using System;
using System.ServiceModel;

namespace UpdaterClient_DRAVAREL
{
    [ServiceContract(CallbackContract = typeof(IUpdateServiceCallback))]
    public interface IUpdaterService
    {
        /// <summary>
        /// The bool reply is what UpdaterClient uses to switch its icon, its menu items and
        /// Is_UnSubscribed.
        /// </summary>
        [OperationContract]
        bool Subscribe(SubscribeRequest request);

        [OperationContract]
        bool Unsubscribe(UnsubscribeRequest request);

        [OperationContract(IsOneWay = true)]
        void AutoPingConnection();

        [OperationContract(IsOneWay = true)]
        void RegisterApplication(Guid applicationId, string applicationName, string applicationVersion);
        
        [OperationContract(IsOneWay = true)]
        void AutoCheckEnabled(bool is_auto_check, int interval);

        [OperationContract(IsOneWay = true)]
        void UpdateUserCancels(Guid applicationId, string userName, string cancelVersion, bool is_Cancel_Check);

        [OperationContract(IsOneWay = true)]
        void InstallAvalibleUpdates(InstallAvalibleUpdatesRequst request);

        [OperationContract(IsOneWay = true)]
        void DownloadUpdate(Guid applicationId, string client_path_download);

        [OperationContract(IsOneWay = true)]
        void CheckForUpdates(Guid applicationId, bool is_timer, string user_name);
            



    }
}
