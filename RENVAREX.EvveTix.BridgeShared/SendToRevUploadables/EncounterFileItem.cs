/*
 * Extends FileItem with an encounterBasic value and passes the file and config profile straight to
 * the FileItem constructor. Setting Encounter raises a change notification named "Encounter"
 * through the base class.
 */
using log4net;
using System.IO;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;

namespace RENVAREX.EvveTix.BridgeShared.SendToRevUploadables
{
    public class EncounterFileItem : FileItem
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(EncounterFileItem).Name);

        private encounterBasic _encounter;

        #region Constructors
        public EncounterFileItem(FileInfo fileInfo, ConfigProfileBase configProfile)
            : base(fileInfo, configProfile)
        {
        }

        #endregion

        #region Public Properties

        public encounterBasic Encounter
        {
            get
            {
                return _encounter;
            }

            set
            {
                // The field is assigned before the notification so that listeners reading
                // Encounter see the new value.
                _encounter = value;
                RaisePropertyChanged("Encounter");
            }
        }

        #endregion
    }
}
