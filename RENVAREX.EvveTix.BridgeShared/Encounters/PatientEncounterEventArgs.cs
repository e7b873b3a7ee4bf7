/*
 * Carries one encounterBasic from the device service reference to the handlers of an event. The
 * constructor stores it and the Encounter property reads or replaces it, with no copy and no
 * check, so a null passes through unchanged.
 */
using System;

using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;

namespace RENVAREX.EvveTix.BridgeShared.Encounters
{
    public class PatientEncounterEventArgs : EventArgs
    {
        #region fields
        private encounterBasic _encounterBasic;
        #endregion fields

        #region properties
        public encounterBasic Encounter
        {
            get { return _encounterBasic; }
            set { _encounterBasic = value; }
        }
        #endregion properties

        #region constructors
        public PatientEncounterEventArgs(encounterBasic encounterBasic)
        {
            _encounterBasic = encounterBasic;
        }
        #endregion constructors
    }
}
