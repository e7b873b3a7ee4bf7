/*
 * Carries a profile together with a status that tells event handlers what happened to it; the
 * profile can be null, as when the profile wizard raises NONCREATED.
 */
using System;

namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    public class ProfileEventArgs : EventArgs
    {
        #region enums
        public enum ProfileStatus : int
        {
            UNKNOWN = 0,
            NONCREATED = 1,
            CREATED = 2,
            UPDATED = 3,
            DELETED = 4,
        }
        #endregion enums

        #region properties
        public ProfileStatus CurrentStatus { get; set; }
        public ConfigProfileBase CurrentProfile { get; set; }
        #endregion properties

        #region constructors
        public ProfileEventArgs(ProfileStatus status, ConfigProfileBase profile)
        {
            CurrentStatus = status;
            CurrentProfile = profile;
        }
        #endregion constructors
    }
}
