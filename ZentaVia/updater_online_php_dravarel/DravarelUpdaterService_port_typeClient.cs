using System.ServiceModel;

namespace ZentaVia.updater_online_php_dravarel
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DravarelUpdaterService_port_typeClient : System.ServiceModel.ClientBase<DravarelUpdaterService_port_type>, DravarelUpdaterService_port_type
    {
        private UpdaterBehavior behavior;

        public UpdaterBehavior getCustomBehavior()
        {
            return behavior;
        }

        public DravarelUpdaterService_port_typeClient()
        {
            behavior = new UpdaterBehavior();
            this.Endpoint.Behaviors.Add(behavior);
        }

        public DravarelUpdaterService_port_typeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public DravarelUpdaterService_port_typeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public DravarelUpdaterService_port_typeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public DravarelUpdaterService_port_typeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getNewVersionAppResponse DravarelUpdaterService_port_type.getNewVersionApp(getNewVersionAppRequest request)
        {
            return base.Channel.getNewVersionApp(request);
        }
        
        public New_Version_Response getNewVersionApp(New_Version_Request New_Version_Request)
        {
            getNewVersionAppRequest inValue = new getNewVersionAppRequest();
            inValue.New_Version_Request = New_Version_Request;
            getNewVersionAppResponse retVal = ((DravarelUpdaterService_port_type)(this)).getNewVersionApp(inValue);
            return retVal.New_Version_Response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setNewVersionAppResponse DravarelUpdaterService_port_type.setNewVersionApp(setNewVersionAppRequest request)
        {
            return base.Channel.setNewVersionApp(request);
        }
        
        public Update_Version_Response setNewVersionApp(Update_Version_Request Update_Version_Request)
        {
            setNewVersionAppRequest inValue = new setNewVersionAppRequest();
            inValue.Update_Version_Request = Update_Version_Request;
            setNewVersionAppResponse retVal = ((DravarelUpdaterService_port_type)(this)).setNewVersionApp(inValue);
            return retVal.Update_Version_Response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        downloadNewVersionAppResponse DravarelUpdaterService_port_type.downloadNewVersionApp(downloadNewVersionAppRequest request)
        {
            return base.Channel.downloadNewVersionApp(request);
        }
        
        public Download_Version_Response downloadNewVersionApp(Download_Version_Request Download_Version_Request)
        {
            downloadNewVersionAppRequest inValue = new downloadNewVersionAppRequest();
            inValue.Download_Version_Request = Download_Version_Request;
            downloadNewVersionAppResponse retVal = ((DravarelUpdaterService_port_type)(this)).downloadNewVersionApp(inValue);
            return retVal.Download_Version_Response;
        }
    }
}
