namespace RENVAREX.EvveTix.BridgeShared.BridgeServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ws.bridge.ixberio.com", ConfigurationName="BridgeServiceReference.bridge")]
    public interface bridge {
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(WebServiceException), Action="", Name="WebServiceException")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="currentServerTime")]
        getServerTimeResponse getServerTime(getServerTime request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(WebServiceException), Action="", Name="WebServiceException")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="patient")]
        findPatientByIdResponse findPatientById(findPatientById request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(WebServiceException), Action="", Name="WebServiceException")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="encounter")]
        findEncounterByIdResponse findEncounterById(findEncounterById request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(WebServiceException), Action="", Name="WebServiceException")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="patientId")]
        searchTokenResponse1 searchToken(searchTokenRequest request);
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.bridge.ixberio.com")]
    public partial class WebServiceException {
        
        private string messageField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string message {
            get { return this.messageField; }
            set { this.messageField = value; }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.bridge.ixberio.com")]
    public partial class PatientRequestMessage {
        
        private long patientIdField;
        
        private string webAppUsernameField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long patientId {
            get { return this.patientIdField; }
            set { this.patientIdField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string webAppUsername {
            get { return this.webAppUsernameField; }
            set { this.webAppUsernameField = value; }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.bridge.ixberio.com")]
    public partial class PatientResponseMessage {
        
        private long patientIdField;
        
        private string firstNameField;
        
        private string middleNameField;
        
        private string lastNameField;
        
        private string suffixField;
        
        private string dobField;
        
        private string genderField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long patientId {
            get { return this.patientIdField; }
            set { this.patientIdField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string firstName {
            get { return this.firstNameField; }
            set { this.firstNameField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string middleName {
            get { return this.middleNameField; }
            set { this.middleNameField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string lastName {
            get { return this.lastNameField; }
            set { this.lastNameField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string suffix {
            get { return this.suffixField; }
            set { this.suffixField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string dob {
            get { return this.dobField; }
            set { this.dobField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string gender {
            get { return this.genderField; }
            set { this.genderField = value; }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.bridge.ixberio.com")]
    public partial class EncounterRequestMessage {
        
        private long encounterIdField;
        
        private string webAppUsernameField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long encounterId {
            get { return this.encounterIdField; }
            set { this.encounterIdField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string webAppUsername {
            get { return this.webAppUsernameField; }
            set { this.webAppUsernameField = value; }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.bridge.ixberio.com")]
    public partial class EncounterResponseMessage {
        
        private long encounterIdField;
        
        private long patientIdField;
        
        private System.DateTime startDateField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long encounterId {
            get { return this.encounterIdField; }
            set { this.encounterIdField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long patientId {
            get { return this.patientIdField; }
            set { this.patientIdField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public System.DateTime startDate {
            get { return this.startDateField; }
            set { this.startDateField = value; }
        }
    }
    
    /// <summary>
    /// What a token names. encounterId is optional on the wire: encounterIdSpecified tells whether
    /// the token named an encounter.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.bridge.ixberio.com")]
    public partial class searchTokenResponse {
        
        private long patientIdField;
        
        private long encounterIdField;
        
        private bool encounterIdFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long patientId {
            get { return this.patientIdField; }
            set { this.patientIdField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long encounterId {
            get { return this.encounterIdField; }
            set { this.encounterIdField = value; }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool encounterIdSpecified {
            get { return this.encounterIdFieldSpecified; }
            set { this.encounterIdFieldSpecified = value; }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getServerTime", WrapperNamespace="http://ws.bridge.ixberio.com", IsWrapped=true)]
    public partial class getServerTime {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getServerTimeResponse", WrapperNamespace="http://ws.bridge.ixberio.com", IsWrapped=true)]
    public partial class getServerTimeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.bridge.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string currentServerTime;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="findPatientById", WrapperNamespace="http://ws.bridge.ixberio.com", IsWrapped=true)]
    public partial class findPatientById {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.bridge.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public PatientRequestMessage request;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="findPatientByIdResponse", WrapperNamespace="http://ws.bridge.ixberio.com", IsWrapped=true)]
    public partial class findPatientByIdResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.bridge.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public PatientResponseMessage patient;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="findEncounterById", WrapperNamespace="http://ws.bridge.ixberio.com", IsWrapped=true)]
    public partial class findEncounterById {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.bridge.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public EncounterRequestMessage request;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="findEncounterByIdResponse", WrapperNamespace="http://ws.bridge.ixberio.com", IsWrapped=true)]
    public partial class findEncounterByIdResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.bridge.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public EncounterResponseMessage encounter;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchToken", WrapperNamespace="http://ws.bridge.ixberio.com", IsWrapped=true)]
    public partial class searchTokenRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.bridge.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string token;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.bridge.ixberio.com", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string webAppUsername;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchTokenResponse", WrapperNamespace="http://ws.bridge.ixberio.com", IsWrapped=true)]
    public partial class searchTokenResponse1 {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.bridge.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public long patientId;
        
        // Null when the reply carries no encounterId element.
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.bridge.ixberio.com", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public System.Nullable<long> encounterId;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface bridgeChannel : bridge, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class bridgeClient : System.ServiceModel.ClientBase<bridge>, bridge {
        
        public bridgeClient() {
        }
        
        public bridgeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public bridgeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public bridgeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public bridgeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getServerTimeResponse bridge.getServerTime(getServerTime request) {
            return base.Channel.getServerTime(request);
        }
        
        public string getServerTime() {
            getServerTime inValue = new getServerTime();
            getServerTimeResponse retVal = ((bridge)(this)).getServerTime(inValue);
            return retVal.currentServerTime;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findPatientByIdResponse bridge.findPatientById(findPatientById request) {
            return base.Channel.findPatientById(request);
        }
        
        public PatientResponseMessage findPatientById(PatientRequestMessage request) {
            findPatientById inValue = new findPatientById();
            inValue.request = request;
            findPatientByIdResponse retVal = ((bridge)(this)).findPatientById(inValue);
            return retVal.patient;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findEncounterByIdResponse bridge.findEncounterById(findEncounterById request) {
            return base.Channel.findEncounterById(request);
        }
        
        public EncounterResponseMessage findEncounterById(EncounterRequestMessage request) {
            findEncounterById inValue = new findEncounterById();
            inValue.request = request;
            findEncounterByIdResponse retVal = ((bridge)(this)).findEncounterById(inValue);
            return retVal.encounter;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        searchTokenResponse1 bridge.searchToken(searchTokenRequest request) {
            return base.Channel.searchToken(request);
        }
        
        public searchTokenResponse searchToken(string token, string webAppUsername) {
            searchTokenRequest inValue = new searchTokenRequest();
            inValue.token = token;
            inValue.webAppUsername = webAppUsername;
            searchTokenResponse1 retVal = ((bridge)(this)).searchToken(inValue);
            searchTokenResponse result = new searchTokenResponse();
            result.patientId = retVal.patientId;
            result.encounterIdSpecified = retVal.encounterId.HasValue;
            result.encounterId = retVal.encounterId.GetValueOrDefault();
            return result;
        }
    }
}
