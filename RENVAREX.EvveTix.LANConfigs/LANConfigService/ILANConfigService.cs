namespace RENVAREX.EvveTix.LANConfigs.LANConfigService {


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ixberio.com/services/evvetix/lanconfigs/v1", ConfigurationName="LANConfigService.ILANConfigService")]
    public interface ILANConfigService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ixberio.com/services/evvetix/lanconfigs/v1/Echo", ReplyAction="http://ixberio.com/services/evvetix/lanconfigs/v1/ILANConfigService/EchoR" +
            "esponse")]
        string Echo(string inputtoEcho);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ixberio.com/services/evvetix/lanconfigs/v1/GetConfigFileInfoList", ReplyAction="http://ixberio.com/services/evvetix/lanconfigs/v1/ILANConfigService/GetConfigFileI" +
            "nfoListResponse")]
        RENVAREX.EvveTix.BridgeShared.LANConfigs.ConfigFileInfo[] GetConfigFileInfoList();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ixberio.com/services/evvetix/lanconfigs/v1/GetConfigFileBytes", ReplyAction="http://ixberio.com/services/evvetix/lanconfigs/v1/ILANConfigService/GetConfigFileB" +
            "ytesResponse")]
        byte[] GetConfigFileBytes(string fileName);
    }
}
