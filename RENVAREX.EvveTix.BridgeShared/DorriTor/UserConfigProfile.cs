/*
 * Adds an enable flag, false by default, to the base profile. DirectoryWatchers skips this type
 * and reads the flag only on device profiles.
 */
using log4net;
using Newtonsoft.Json;

namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    public class UserConfigProfile : ConfigProfileBase
    {
        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public UserConfigProfile() : base()
        {

        }
    }
}
