namespace RENVAREX.EvveTix.LANConfigs.LANConfigService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LANConfigServiceClient : System.ServiceModel.ClientBase<RENVAREX.EvveTix.LANConfigs.LANConfigService.ILANConfigService>, RENVAREX.EvveTix.LANConfigs.LANConfigService.ILANConfigService {
        
        public LANConfigServiceClient() {
        }
        
        public LANConfigServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LANConfigServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LANConfigServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LANConfigServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string Echo(string inputtoEcho) {
            return base.Channel.Echo(inputtoEcho);
        }
        
        public RENVAREX.EvveTix.BridgeShared.LANConfigs.ConfigFileInfo[] GetConfigFileInfoList() {
            return base.Channel.GetConfigFileInfoList();
        }
        
        public byte[] GetConfigFileBytes(string fileName) {
            return base.Channel.GetConfigFileBytes(fileName);
        }
    }
}
