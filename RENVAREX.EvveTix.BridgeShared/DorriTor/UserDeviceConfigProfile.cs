/*
 * Adds an enable flag, false until set, to a device profile. DirectoryWatchers watches the folder
 * of a profile only when this flag is true.
 */
using System;

using log4net;
using Newtonsoft.Json;

namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    [Serializable()]
    public class UserDeviceConfigProfile:DeviceConfigProfile
    {
        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public UserDeviceConfigProfile():base()
        {

        }
    }
}
