/*
 * Declares the wrapped request and reply bodies that deviceClient sends and receives through its
 * channel. Each convenience method on the client fills one request class field by field, calls the
 * matching explicit device method, and returns one field from the reply class. Every class's
 * MessageContract names a wrapper element in the service namespace. Its body members are written
 * inside that wrapper in ascending Order, as namespace-qualified elements. The XmlElement
 * attributes apply when the contract is serialized with XmlSerializer. Under it, a null reference
 * member is left out of the XML, while a value-type member is always written.
 */
namespace RENVAREX.EvveTix.BridgeShared.DeviceServiceReference {
    using System;
    
    
    // Request and reply bodies of the device contract. Only the operations the code calls carry
    // their parts; the others are declared so that the contract loads.
    [System.ServiceModel.MessageContractAttribute(WrapperName="getOffices", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getOffices {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getOfficesResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getOfficesResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchPatients", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchPatients {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchPatientsResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchPatientsResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="saveEncounterFile", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class saveEncounterFile {
        /// <summary>
        /// First element in the wrapper. deviceClient.saveEncounterFile copies its five parameters
        /// into these fields in the same sequence as their Order values. Being a long, it is always
        /// serialized, so an unset field goes out as 0 rather than being omitted.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public long encounterId;
        
        /// <summary>
        /// Declared int, whereas workflowTestTemplate.masterId in deviceTypes is long, so a long
        /// value needs an explicit cast to be assigned here. An unchecked cast of anything above
        /// 2,147,483,647 wraps around to a negative number instead of failing.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int masterTestId;
        
        /// <summary>
        /// A string part, so a null deviceId produces no element at all instead of an empty one.
        /// The receiving side then sees it as absent.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string deviceId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public @file file;
        
        /// <summary>
        /// Last part of this request, at Order 4. The Order values fix the element sequence on the
        /// wire, so renumbering or reordering these members changes the XML the service receives.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=4)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string username;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="saveEncounterFileResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class saveEncounterFileResponse {
        /// <summary>
        /// The reply's only part. deviceClient.saveEncounterFile returns this string unchanged, so
        /// any meaning in its content is left to whoever calls the client.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string result;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getProviders", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getProviders {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getProvidersResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getProvidersResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchTodaysInProgressEncountersWithPhoto", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchTodaysInProgressEncountersWithPhoto {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchTodaysInProgressEncountersWithPhotoResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchTodaysInProgressEncountersWithPhotoResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="authenticate", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class authenticate {
        /// <summary>
        /// Written first in the wrapper, ahead of password and locationId.
        /// deviceClient.authenticate fills all three fields from its arguments.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string username;
        
        /// <summary>
        /// A plain string body part like the others, so it is written into the message XML as
        /// element text. Any protection it gets comes from the binding the client was created with.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string password;
        
        /// <summary>
        /// A long value type, so it is always sent; passing 0 sends an explicit 0 element. Here it
        /// follows username, while in searchTodaysInProgressEncounters the same two parts appear
        /// the other way round.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public long locationId;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="authenticateResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class authenticateResponse {
        /// <summary>
        /// The reply holds a single deviceSession object, which deviceClient.authenticate hands
        /// back as its result. The user id, names and idle timeout inside it are deserialized from
        /// nested elements defined in deviceTypes.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public deviceSession deviceSession;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchRefractions", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchRefractions {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchRefractionsResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchRefractionsResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="echo", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class echo {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="echoResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class echoResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchTodaysAppointments", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchTodaysAppointments {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchTodaysAppointmentsResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchTodaysAppointmentsResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="logout", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class logout {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="logoutResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class logoutResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="saveDeviceDataForPatient", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class saveDeviceDataForPatient {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="saveDeviceDataForPatientResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class saveDeviceDataForPatientResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getWorkflowTestTemplates", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getWorkflowTestTemplates {
        /// <summary>
        /// The request's only part. The client's getWorkflowTestTemplates(string) puts its single
        /// argument here.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string username;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getWorkflowTestTemplatesResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getWorkflowTestTemplatesResponse {
        /// <summary>
        /// The named XmlElement makes the array unwrapped: each category is a separate
        /// workflowTestTemplates element placed directly in the reply wrapper, with no enclosing
        /// list element. For example, a reply with two such sibling elements deserializes into an
        /// array of length 2, in the order they appear.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("workflowTestTemplates", Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public workflowTestTemplateCategory[] workflowTestTemplates;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchTodaysInProgressAppointments", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchTodaysInProgressAppointments {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchTodaysInProgressAppointmentsResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchTodaysInProgressAppointmentsResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="saveTask", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class saveTask {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="saveTaskResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class saveTaskResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getPatientPhoto", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getPatientPhoto {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getPatientPhotoResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getPatientPhotoResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchTodaysInProgressEncounters", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchTodaysInProgressEncounters {
        /// <summary>
        /// Comes before username here (Order 0 and 1), the reverse of authenticate's layout. Each
        /// message's Order values apply only within that message.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public long locationId;
        
        /// <summary>
        /// Second and last part of this request. It is filled from the client method's username
        /// argument.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string username;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchTodaysInProgressEncountersResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchTodaysInProgressEncountersResponse {
        /// <summary>
        /// Unwrapped in the same way as workflowTestTemplates: every encounterBasic is its own
        /// encounterList element directly inside the reply wrapper.
        /// deviceClient.searchTodaysInProgressEncounters returns the resulting array as is.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("encounterList", Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public encounterBasic[] encounterList;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="saveDeviceMeasurement", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class saveDeviceMeasurement {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="saveDeviceMeasurementResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class saveDeviceMeasurementResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchAppointments", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchAppointments {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchAppointmentsResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchAppointmentsResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchTodaysEncounters", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchTodaysEncounters {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="searchTodaysEncountersResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class searchTodaysEncountersResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getRevConnectorVersion", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getRevConnectorVersion {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getRevConnectorVersionResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getRevConnectorVersionResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="saveDeviceData", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class saveDeviceData {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="saveDeviceDataResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class saveDeviceDataResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getServerTime", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getServerTime {
        /// <summary>
        /// The only part of this request, filled by deviceClient.getServerTime from its argument.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string username;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getServerTimeResponse", WrapperNamespace="http://ws.device.ixberio.com", IsWrapped=true)]
    public partial class getServerTimeResponse {
        /// <summary>
        /// Typed as a string, and the client returns it unparsed. Its format is therefore whatever
        /// the service writes, and any conversion to a date or time is up to the caller.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://ws.device.ixberio.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string currentServerTime;
    }
}
