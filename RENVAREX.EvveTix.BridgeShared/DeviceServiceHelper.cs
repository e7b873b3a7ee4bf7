/*
 * Wraps calls to the device web service. Every call builds a fresh client from the selected device
 * service setting through CreateServiceClient and logs its own entry. The two List methods keep
 * results in MemoryCache under fixed keys with a sliding expiry from CacheExpirationMinutes. Every
 * method but SaveEncounterFile logs and rethrows failures; SaveEncounterFile logs them and returns
 * "ERROR".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using System.IO;
using System.Runtime.Caching;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;


namespace RENVAREX.EvveTix.BridgeShared
{
    /// <summary>
    /// Calls to the device service, plus a process-wide MemoryCache for today's encounters and
    /// workflow templates; the cache keys are shared by every caller in the process.
    /// </summary>
    public static class DeviceServiceHelper
    {
        /// <summary>
        /// SaveEncounterFile hands back the service's reply unchanged, and callers compare it
        /// against this value.
        /// </summary>
        public const string SUCCESS_RESPONSE = "SUCCESS";

        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(DeviceServiceHelper).Name);
        private static ObjectCache _inMemoryCache = MemoryCache.Default;
        /// <summary>
        /// The keys do not include the location or user, so after the selected setting changes the
        /// cached lists stay in use until refreshCache is passed or the entry expires.
        /// </summary>
        private static string patientEncountersName = "patientEncounters";
        private static string workFlowTestTemplatesName = "workFlowTestTemplates";

        /// <summary>
        /// Asks the service for its time on behalf of the selected setting's user.
        /// </summary>
        public static string GetServerTime(SharedConfigSettings sharedConfigSettings)
        {
            // The log line is built by reflection, for example "Method
            // DeviceServiceHelper.GetServerTime called.".
            string msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            try
            {
                // CreateServiceClient reads the same selected setting, so the user name sent here
                // matches the client's credentials.
                UserServiceSetting lUserServiceSetting = sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting;
                deviceClient lDeviceClient = CreateServiceClient(sharedConfigSettings);
                return lDeviceClient.getServerTime(lUserServiceSetting.Username);
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Always goes to the service and neither reads nor fills the encounter cache.
        /// </summary>
        public static encounterBasic[] SearchTodaysInProgressEncounter(SharedConfigSettings sharedConfigSettings)
        {
            String msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            try
            {
                UserServiceSetting lUserServiceSetting = sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting;
                deviceClient lDeviceClient = CreateServiceClient(sharedConfigSettings);

                // LocationId is converted with Convert.ToInt64, so a non-numeric value throws
                // FormatException, which is logged and rethrown.
                return lDeviceClient.searchTodaysInProgressEncounters(Convert.ToInt64(lUserServiceSetting.LocationId), lUserServiceSetting.Username);
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns cached encounters unless refreshCache is set or the entry is gone; may return
        /// null or an empty array.
        /// </summary>
        public static encounterBasic[] ListTodaysInProgressEncounters(SharedConfigSettings sharedConfigSettings, bool refreshCache = false)
        {
            string msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            try
            {
                encounterBasic[] arrEncounters;
                CacheItem cacheItem = _inMemoryCache.GetCacheItem(patientEncountersName);
                // A null SharedConfigSettings or selected setting throws NullReferenceException
                // here, which is logged and rethrown.
                UserServiceSetting lUserServiceSetting = sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting;


                // Null or empty results are never cached, so every later call goes back to the
                // service until some encounters exist.
                if ((refreshCache) || (cacheItem == null))
                {
                    deviceClient lDeviceClient = CreateServiceClient(sharedConfigSettings);
                    arrEncounters = lDeviceClient.searchTodaysInProgressEncounters(Convert.ToInt64(lUserServiceSetting.LocationId), lUserServiceSetting.Username);
                    // The client is closed right after the one call it makes.
                    lDeviceClient.Close();
                    if (arrEncounters != null)
                    {
                        if (arrEncounters.Length > 0)
                        {
                            CacheItemPolicy policy = new CacheItemPolicy();
                            // The expiry is sliding: each read pushes it back, so with 5 minutes
                            // configured an entry read every minute never expires.
                            policy.SlidingExpiration = TimeSpan.FromMinutes(sharedConfigSettings.CacheExpirationMinutes);
                            // Set replaces any entry already under the key, so a refresh
                            // overwrites the older list.
                            cacheItem = new CacheItem(patientEncountersName, arrEncounters);
                            _inMemoryCache.Set(cacheItem, policy);
                        }
                        else
                        {
                            // An empty result is still returned to the caller, and on a refresh
                            // any older cached list is left in place.
                            msg = "Unable to retrieve Today's Patient Encounters, start a new patient encounter for today.";
                            _Logger.Warn(msg);
                        }
                    }
                    else
                    {
                        msg = "Unable to Search Today's In-Progress Encounters, there might not be any started for today.";
                        _Logger.Warn(msg);
                    }
                }
                else
                {
                    // The as cast gives null if anything other than an encounter array is stored
                    // under the key.
                    arrEncounters = cacheItem.Value as encounterBasic[];
                    if (arrEncounters == null)
                    {
                        msg = "Unable to retrieve Patient Encounters from cache, start a new patient encounter for today.";
                        _Logger.Warn(msg);
                    }
                }

                // This is the fresh array, the cached array, or null.
                return arrEncounters;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Unlike the other calls, this never throws; any failure, including a file read error, is
        /// logged and returned as "ERROR". Compare the result against SUCCESS_RESPONSE.
        /// </summary>
        public static string SaveEncounterFile(SharedConfigSettings sharedConfigSettings, string deviceId, Int64 encounterId, System.IO.FileInfo fileInfo, int masterTestId, string userId, string uploadFilename = "", string uploadNote = "")
        {
            string msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            try
            {
                UserServiceSetting lUserServiceSetting = sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting;

                // The client is created inside the try, so an endpoint or credential error also
                // ends as "ERROR".
                deviceClient lDeviceClient = CreateServiceClient(sharedConfigSettings);

                file lFile = new file();
                // An empty upload name falls back to the local file name.
                lFile.fileName = !string.IsNullOrEmpty(uploadFilename)? uploadFilename : fileInfo.Name;
                // An optional note goes on its own line ahead of the fixed upload text.
                lFile.comment = (!string.IsNullOrEmpty(uploadNote)? uploadNote + "\r\n" : "") + "Uploaded by the RevIntegrator for Imaging";
                // The whole file is read into memory for the upload.
                lFile.data = System.IO.File.ReadAllBytes(fileInfo.FullName);

                // The file goes to the given encounter and master test, sent as the selected
                // setting's user.
                return lDeviceClient.saveEncounterFile(encounterId, masterTestId, deviceId, lFile, lUserServiceSetting.Username);

            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                // "ERROR" never equals SUCCESS_RESPONSE, so the usual comparison treats it as a
                // failure.
                return "ERROR";
            }
        }

        /// <summary>
        /// The credentials and location passed in are sent to authenticate, while the client's own
        /// credentials still come from the selected setting.
        /// </summary>
        public static deviceSession Authenticate(SharedConfigSettings sharedConfigSettings,  string username, string password, Int64 locationId)

        {
            string msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            try
            {

                deviceClient lDeviceClient = CreateServiceClient(sharedConfigSettings);

                return lDeviceClient.authenticate(username, password, locationId);

            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same caching rules as the encounter list: an empty or null template list is not cached
        /// and is returned as is.
        /// </summary>
        public static List<workflowTestTemplateCategory> ListWorkFlowTestTemplates(SharedConfigSettings sharedConfigSettings, bool refreshCache = false)
        {
            string msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            try
            {
                // Stays null when the service returns no array.
                List<workflowTestTemplateCategory> lworkflowTestTemplate = null;
                CacheItem cacheItem = _inMemoryCache.GetCacheItem(workFlowTestTemplatesName);
                UserServiceSetting lUserServiceSetting = sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting;

                if ((refreshCache) || (cacheItem == null))
                {
                    deviceClient lDeviceClient = CreateServiceClient(sharedConfigSettings);
                    // Templates are requested for the selected setting's user only.
                    var lTemplates = lDeviceClient.getWorkflowTestTemplates(lUserServiceSetting.Username);
                    // The array is copied into a List, and the cached object is that List; callers
                    // share it, so changing it changes the cached copy.
                    lworkflowTestTemplate = lTemplates != null ? lTemplates.ToList() : null;
                    if (lworkflowTestTemplate != null)
                    {
                        if (lworkflowTestTemplate.Count > 0)
                        {
                            CacheItemPolicy policy = new CacheItemPolicy();
                            policy.SlidingExpiration = TimeSpan.FromMinutes(sharedConfigSettings.CacheExpirationMinutes);
                            cacheItem = new CacheItem(workFlowTestTemplatesName, lworkflowTestTemplate);
                            // With CacheExpirationMinutes at 10, the list stays cached until 10
                            // minutes pass with no read.
                            _inMemoryCache.Set(cacheItem, policy);
                        }
                        else
                        {
                            // An empty List is returned as is and is not cached.
                            msg = "Unable to retrieve Workflow Tests for this practice.";
                            _Logger.Warn(msg);
                        }
                    }
                    else
                    {
                        msg = "Unable to retrieve Workflow Tests from Rev360's device web services.";
                        // A null result is logged as an error, while the encounter list logs the
                        // same case only as a warning.
                        _Logger.Error(msg);
                    }
                }
                else
                {
                    // The cached List is returned itself, not a copy.
                    lworkflowTestTemplate = cacheItem.Value as List<workflowTestTemplateCategory>;
                }
                return lworkflowTestTemplate;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                throw ex;
            }
        }

		/// <summary>
		/// Builds a client whose endpoint configuration name comes from the selected setting's
		/// ServiceEnvironmentMapping, and whose user name and password come from that same setting.
		/// </summary>
		private static deviceClient CreateServiceClient(SharedConfigSettings sharedConfigSettings)
        {
            UserServiceSetting usersetting = sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting;
            deviceClient lDeviceClient = new DeviceServiceReference.deviceClient(sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting.ServiceEnvironmentMapping.EndPointName);
            lDeviceClient.ClientCredentials.UserName.UserName = usersetting.Username;
            lDeviceClient.ClientCredentials.UserName.Password = usersetting.Password;
            // The client is returned unopened, and the caller decides whether to close it.
            return lDeviceClient;
        }
    }
}
