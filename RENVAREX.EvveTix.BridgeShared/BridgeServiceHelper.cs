/*
 * Wraps calls to the bridge service for patients, encounters, tokens and server time. Each public
 * method reads the selected bridge service setting from the shared config, builds a fresh client
 * through CreateServiceClient and forwards the request, adding the setting's username where the
 * operation takes one. Any failure is logged at error level and rethrown, including a null patient
 * or encounter reply that has been turned into an exception. Callers must therefore handle
 * exceptions rather than check for null, except with SearchToken.
 */
using System;
using System.Reflection;
using RENVAREX.EvveTix.BridgeShared.BridgeServiceReference;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;


namespace RENVAREX.EvveTix.BridgeShared
{
    public static class BridgeServiceHelper
    {
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(BridgeServiceHelper).Name);

        /// <summary>
        /// Sends no request data, so only the endpoint and credentials set in CreateServiceClient
        /// affect the call. The service's string is returned as is, with no parsing into a date.
        /// </summary>
        public static string GetServerTime(SharedConfigSettings sharedConfigSettings)
        {
            string msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            try
            {
                bridgeClient lBridgeClient = CreateServiceClient(sharedConfigSettings);
                return lBridgeClient.getServerTime();
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The selected username travels twice: as the client's credential and as webAppUsername in
        /// the request. A null reply is treated as "not found". Unlike the other public methods,
        /// this one writes no "called" log entry.
        /// </summary>
        public static PatientResponseMessage SearchPatientbyPatiendId(SharedConfigSettings sharedConfigSettings, Int64 PatientId)
        {
            string strMsg = string.Empty;
            try
            {
                UserServiceSetting usersetting = sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting;
                PatientRequestMessage lPatientRequestMessageObj = new PatientRequestMessage();
                lPatientRequestMessageObj.patientId = PatientId;
                lPatientRequestMessageObj.webAppUsername = usersetting.Username;
                bridgeClient lBridgeClient = CreateServiceClient(sharedConfigSettings);

                var lPatientResponseMessage = lBridgeClient.findPatientById(lPatientRequestMessageObj);
                if (lPatientResponseMessage != null)
                    return lPatientResponseMessage;
                else
                {
                    // The not-found exception is thrown inside the try, so the catch below logs it
                    // a second time, at error level, after this warning and then rethrows it.
                    strMsg = string.Format("Unable to locate a SysaZo patient with PatientId {0}.", PatientId);
                    _Logger.Warn(strMsg);
                    throw new Exception(strMsg);
                }

            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The patient and encounter of a token; the service answers an unknown token with a fault,
        /// which is thrown.
        /// </summary>
        public static searchTokenResponse SearchToken(SharedConfigSettings sharedConfigSettings, string token)
        {
            string msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);
            try
            {
                UserServiceSetting usersetting = sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting;
                bridgeClient lBridgeClient = CreateServiceClient(sharedConfigSettings);

                // The token and username are passed as two plain arguments rather than a request
                // object. The reply is returned unchecked, so a null reply reaches the caller as
                // null instead of becoming an exception.
                return lBridgeClient.searchToken(token, usersetting.Username);
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                throw ex;
            }
        }

        public static EncounterResponseMessage SearchEncounterbyId(SharedConfigSettings sharedConfigSettings, Int64 EncounterId)
        {
            string msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);
            try
            {
                UserServiceSetting usersetting = sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting;
                var lRequestMessageObj = new EncounterRequestMessage();

                lRequestMessageObj.encounterId = EncounterId;
                lRequestMessageObj.webAppUsername = usersetting.Username;


                bridgeClient lBridgeClient = CreateServiceClient(sharedConfigSettings);

                // Uses the same not-found handling as the patient lookup: a null reply becomes an
                // exception that is logged as a warning, logged again as an error, and rethrown.
                var responseMsg = lBridgeClient.findEncounterById(lRequestMessageObj);
                if (responseMsg != null)
                    return responseMsg;
                else
                {
                    string errorMessage = string.Format("Unable to locate a SysaZo encounter with EncounterId {0}.", EncounterId);
                    _Logger.Warn(errorMessage);
                    throw new Exception(errorMessage);
                }

            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a client for the endpoint named by the selected setting's environment mapping,
        /// with username and password credentials taken from the same setting. A new client is made
        /// on every call, so a change to the selected setting takes effect on the next request.
        /// </summary>
        private static bridgeClient CreateServiceClient(SharedConfigSettings sharedConfigSettings)
        {
            UserServiceSetting usersetting = sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting;
            bridgeClient lBridgeClient = new BridgeServiceReference.bridgeClient(sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting.ServiceEnvironmentMapping.EndPointName);
            lBridgeClient.ClientCredentials.UserName.UserName = usersetting.Username;
            lBridgeClient.ClientCredentials.UserName.Password = usersetting.Password;
            return lBridgeClient;
        }

    }
}
