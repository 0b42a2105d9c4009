/*
 * Declares the client contract of the SOAP update service: three operations whose request and
 * reply messages each carry one bare element in namespace urn:DravarelUpdaterService. IsWrapped =
 * false puts that element straight into the SOAP body, with no wrapper named after the operation.
 * XmlSerializerFormat makes XmlSerializer write that element from the XmlType classes at the end.
 * getNewVersionApp sends an application id and the current version as strings,
 * downloadNewVersionApp sends one url, and setNewVersionApp sends an empty element.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace ZentaVia.updater_online_php_dravarel
{
    // Контракт веб-сервиса обновлений (SOAP, document/literal). Ответы разбираются по сырому
    // сообщению (UpdaterBehavior), поэтому классы ответов не содержат полей.
    [ServiceContract(Namespace = "urn:DravarelUpdaterService", ConfigurationName = "ZentaVia.updater_online_php_dravarel.DravarelUpdaterService_port_type")]
    public interface DravarelUpdaterService_port_type
    {
        /// <summary>
        /// Action is sent as the SOAP action of the request; ReplyAction "*" matches a reply that
        /// carries any action.
        /// </summary>
        [OperationContract(Action = "urn:DravarelUpdaterService#getNewVersionApp", ReplyAction = "*")]
        [XmlSerializerFormat]
        getNewVersionAppResponse getNewVersionApp(getNewVersionAppRequest request);

        [OperationContract(Action = "urn:DravarelUpdaterService#setNewVersionApp", ReplyAction = "*")]
        [XmlSerializerFormat]
        setNewVersionAppResponse setNewVersionApp(setNewVersionAppRequest request);

        [OperationContract(Action = "urn:DravarelUpdaterService#downloadNewVersionApp", ReplyAction = "*")]
        [XmlSerializerFormat]
        downloadNewVersionAppResponse downloadNewVersionApp(downloadNewVersionAppRequest request);
    }

    [MessageContract(IsWrapped = false)]
    public class getNewVersionAppRequest
    {
        [MessageBodyMember(Namespace = "urn:DravarelUpdaterService", Order = 0)]
        public New_Version_Request New_Version_Request;
    }

    [MessageContract(IsWrapped = false)]
    public class getNewVersionAppResponse
    {
        [MessageBodyMember(Namespace = "urn:DravarelUpdaterService", Order = 0)]
        public New_Version_Response New_Version_Response;
    }

    [MessageContract(IsWrapped = false)]
    public class setNewVersionAppRequest
    {
        [MessageBodyMember(Namespace = "urn:DravarelUpdaterService", Order = 0)]
        public Update_Version_Request Update_Version_Request;
    }

    [MessageContract(IsWrapped = false)]
    public class setNewVersionAppResponse
    {
        [MessageBodyMember(Namespace = "urn:DravarelUpdaterService", Order = 0)]
        public Update_Version_Response Update_Version_Response;
    }

    [MessageContract(IsWrapped = false)]
    public class downloadNewVersionAppRequest
    {
        [MessageBodyMember(Namespace = "urn:DravarelUpdaterService", Order = 0)]
        public Download_Version_Request Download_Version_Request;
    }

    [MessageContract(IsWrapped = false)]
    public class downloadNewVersionAppResponse
    {
        [MessageBodyMember(Namespace = "urn:DravarelUpdaterService", Order = 0)]
        public Download_Version_Response Download_Version_Response;
    }

    [XmlType(Namespace = "urn:DravarelUpdaterService")]
    public class New_Version_Request
    {
        /// <summary>
        /// With XmlSerializer, once one member has Order every serialized member of the class needs
        /// it, so a new field here must also get an Order (2 or later); the values put
        /// ApplicationID before CurrentVersion.
        /// </summary>
        [XmlElement(Order = 0)]
        public string ApplicationID { get; set; }

        [XmlElement(Order = 1)]
        public string CurrentVersion { get; set; }
    }

    /// <summary>
    /// XmlSerializer skips child elements it has no member for, so any reply body deserializes into
    /// this empty object without error.
    /// </summary>
    [XmlType(Namespace = "urn:DravarelUpdaterService")]
    public class New_Version_Response
    {
    }

    [XmlType(Namespace = "urn:DravarelUpdaterService")]
    public class Update_Version_Request
    {
    }

    [XmlType(Namespace = "urn:DravarelUpdaterService")]
    public class Update_Version_Response
    {
    }

    [XmlType(Namespace = "urn:DravarelUpdaterService")]
    public class Download_Version_Request
    {
        /// <summary>
        /// The property name is the element name on the wire, lower case and underscores included.
        /// </summary>
        [XmlElement(Order = 0)]
        public string url_new_version { get; set; }
    }

    [XmlType(Namespace = "urn:DravarelUpdaterService")]
    public class Download_Version_Response
    {
    }
}
