/*
 * Declares the duplex callback contract through which the update service reports detected,
 * downloaded and installed updates and application registration; every operation is one-way, so
 * the service never waits for the client to handle it.
 */
using System.ServiceModel;

namespace UpdaterClient_DRAVAREL
{
    [ServiceContract]
    public interface IUpdateServiceCallback
    {

        [OperationContract(IsOneWay = true)]
        void OnUpdateDetected(UpdateDetectedEventArgs eventArgs);
        [OperationContract(IsOneWay = true)]
        void OnUpdateDownloaded(UpdateDownloadedEventArgs eventArgs);
        [OperationContract(IsOneWay = true)]
        void OnUpdateInstalled(UpdateInstalledEventArgs eventArgs);
        [OperationContract(IsOneWay = true)]
        void OnApplicationRegistered(ApplicationRegisteredEventArgs eventArgs);
    }

}
