namespace RENVAREX.EvveTix.BridgeShared.DeviceServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface deviceChannel : device, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class deviceClient : System.ServiceModel.ClientBase<device>, device {
        
        public deviceClient() {
        }
        
        public deviceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public deviceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public deviceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public deviceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getOfficesResponse device.getOffices(getOffices request) {
            return base.Channel.getOffices(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        searchPatientsResponse device.searchPatients(searchPatients request) {
            return base.Channel.searchPatients(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        saveEncounterFileResponse device.saveEncounterFile(saveEncounterFile request) {
            return base.Channel.saveEncounterFile(request);
        }
        
        public string saveEncounterFile(long encounterId, int masterTestId, string deviceId, @file file, string username) {
            saveEncounterFile inValue = new saveEncounterFile();
            inValue.encounterId = encounterId;
            inValue.masterTestId = masterTestId;
            inValue.deviceId = deviceId;
            inValue.file = file;
            inValue.username = username;
            saveEncounterFileResponse retVal = ((device)(this)).saveEncounterFile(inValue);
            return retVal.result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getProvidersResponse device.getProviders(getProviders request) {
            return base.Channel.getProviders(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        searchTodaysInProgressEncountersWithPhotoResponse device.searchTodaysInProgressEncountersWithPhoto(searchTodaysInProgressEncountersWithPhoto request) {
            return base.Channel.searchTodaysInProgressEncountersWithPhoto(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        authenticateResponse device.authenticate(authenticate request) {
            return base.Channel.authenticate(request);
        }
        
        public deviceSession authenticate(string username, string password, long locationId) {
            authenticate inValue = new authenticate();
            inValue.username = username;
            inValue.password = password;
            inValue.locationId = locationId;
            authenticateResponse retVal = ((device)(this)).authenticate(inValue);
            return retVal.deviceSession;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        searchRefractionsResponse device.searchRefractions(searchRefractions request) {
            return base.Channel.searchRefractions(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        echoResponse device.echo(echo request) {
            return base.Channel.echo(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        searchTodaysAppointmentsResponse device.searchTodaysAppointments(searchTodaysAppointments request) {
            return base.Channel.searchTodaysAppointments(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        logoutResponse device.logout(logout request) {
            return base.Channel.logout(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        saveDeviceDataForPatientResponse device.saveDeviceDataForPatient(saveDeviceDataForPatient request) {
            return base.Channel.saveDeviceDataForPatient(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getWorkflowTestTemplatesResponse device.getWorkflowTestTemplates(getWorkflowTestTemplates request) {
            return base.Channel.getWorkflowTestTemplates(request);
        }
        
        public workflowTestTemplateCategory[] getWorkflowTestTemplates(string username) {
            getWorkflowTestTemplates inValue = new getWorkflowTestTemplates();
            inValue.username = username;
            getWorkflowTestTemplatesResponse retVal = ((device)(this)).getWorkflowTestTemplates(inValue);
            return retVal.workflowTestTemplates;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        searchTodaysInProgressAppointmentsResponse device.searchTodaysInProgressAppointments(searchTodaysInProgressAppointments request) {
            return base.Channel.searchTodaysInProgressAppointments(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        saveTaskResponse device.saveTask(saveTask request) {
            return base.Channel.saveTask(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getPatientPhotoResponse device.getPatientPhoto(getPatientPhoto request) {
            return base.Channel.getPatientPhoto(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        searchTodaysInProgressEncountersResponse device.searchTodaysInProgressEncounters(searchTodaysInProgressEncounters request) {
            return base.Channel.searchTodaysInProgressEncounters(request);
        }
        
        public encounterBasic[] searchTodaysInProgressEncounters(long locationId, string username) {
            searchTodaysInProgressEncounters inValue = new searchTodaysInProgressEncounters();
            inValue.locationId = locationId;
            inValue.username = username;
            searchTodaysInProgressEncountersResponse retVal = ((device)(this)).searchTodaysInProgressEncounters(inValue);
            return retVal.encounterList;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        saveDeviceMeasurementResponse device.saveDeviceMeasurement(saveDeviceMeasurement request) {
            return base.Channel.saveDeviceMeasurement(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        searchAppointmentsResponse device.searchAppointments(searchAppointments request) {
            return base.Channel.searchAppointments(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        searchTodaysEncountersResponse device.searchTodaysEncounters(searchTodaysEncounters request) {
            return base.Channel.searchTodaysEncounters(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getRevConnectorVersionResponse device.getRevConnectorVersion(getRevConnectorVersion request) {
            return base.Channel.getRevConnectorVersion(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        saveDeviceDataResponse device.saveDeviceData(saveDeviceData request) {
            return base.Channel.saveDeviceData(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getServerTimeResponse device.getServerTime(getServerTime request) {
            return base.Channel.getServerTime(request);
        }
        
        public string getServerTime(string username) {
            getServerTime inValue = new getServerTime();
            inValue.username = username;
            getServerTimeResponse retVal = ((device)(this)).getServerTime(inValue);
            return retVal.currentServerTime;
        }
    }
}
