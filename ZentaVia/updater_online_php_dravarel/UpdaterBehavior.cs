/*
 * Keeps a copy of the last SOAP reply that a WCF client received, so calling code can read it as
 * XML. UpdaterBehavior must be added to the client endpoint before the channel opens;
 * ApplyClientBehavior then registers its one UpdaterInspector, and getUpdaterInspector returns
 * that same instance. Each reply replaces the stored stream, so a caller reads it after its call
 * returns and before the next call on that endpoint.
 */
using System.IO;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;

namespace ZentaVia.updater_online_php_dravarel
{
    // Поведение клиента веб-сервиса: сохраняет сырой ответ сервера для разбора вызывающим кодом
    public class UpdaterBehavior : IEndpointBehavior
    {
        private UpdaterInspector inspector = new UpdaterInspector();

        public UpdaterInspector getUpdaterInspector()
        {
            return inspector;
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(inspector);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }

    public class UpdaterInspector : IClientMessageInspector
    {
        private MemoryStream replyMessage;

        /// <summary>
        /// последний ответ сервера: SOAP-конверт в UTF-8, как он пришёл (префиксы и переводы строк сохранены)
        /// </summary>
        public MemoryStream getReplyMessage()
        {
            return replyMessage;
        }

        public object BeforeSendRequest(ref Message request, System.ServiceModel.IClientChannel channel)
        {
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // A Message can be read only once, so the reply is buffered and replaced with a fresh
            // copy; without that, the client's own deserialization of the reply would fail.
            MessageBuffer buffer = reply.CreateBufferedCopy(int.MaxValue);
            reply = buffer.CreateMessage();

            replyMessage = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(replyMessage, new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = false }))
            {
                buffer.CreateMessage().WriteMessage(writer);
            }
            // Rewound so a reader starts at the beginning of the envelope.
            replyMessage.Position = 0;
        }
    }
}
