namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Port, interval and target address for LAN broadcasting with validation for WPF bindings;
    /// defaults are port 12840, 10 seconds and 255.255.255.255.
    /// </summary>
    public class BroadcastSettings : BindableBase, IDataErrorInfo
    {
        #region Fields

        private Int32 _broadcastPort = 12840;
        private Int32 _broadcastInterval = 10;
        private string _broadcastAddress = "255.255.255.255";
        private string _validationMessage = String.Empty;

        #endregion

        #region Properties

        public Int32 BroadcastPort
        {
            get
            {
                return _broadcastPort;
            }
            set
            {
                _broadcastPort = value;
                RaisePropertyChanged("BroadcastPort");
            }
        }

        public Int32 BroadcastInterval
        {
            get
            {
                return _broadcastInterval;
            }
            set
            {
                _broadcastInterval = value;
                RaisePropertyChanged("BroadcastInterval");
            }
        }

        /// <summary>
        /// The address the broadcast is sent to; 127.0.0.1 keeps it on this machine.
        /// </summary>
        public string BroadcastAddress
        {
            get
            {
                return _broadcastAddress;
            }
            set
            {
                _broadcastAddress = value;
                RaisePropertyChanged("BroadcastAddress");
            }
        }

        public string ValidationMessage
        {
            get
            {
                return _validationMessage;
            }
            set
            {
                _validationMessage = value;
                RaisePropertyChanged("ValidationMessage");
            }
        }

        #endregion

        #region Constructors

        public BroadcastSettings()
        {
        }

        public BroadcastSettings(Int32 broadcastPort, Int32 broadcastInterval)
        {
            this.BroadcastPort = broadcastPort;
            this.BroadcastInterval = broadcastInterval;
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Errors collection holds any error messages from the validation processing.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get
            {
                return ValidationMessage;
            }
        }

        /// <summary>
        /// This function should individually evaluate the property passed for validation values.
        /// </summary>
        /// <param name="propertyName">Property value to check.</param>
        /// <returns>The validation error message to output, an empty string if there are no validation errors.</returns>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                string validationMessage = string.Empty;

                // The shared message is cleared on every lookup, so it only holds the error of the
                // property checked last.
                ValidationMessage = string.Empty;
                switch (propertyName)
                {
                    case ("BroadcastPort"):
                        // Ports above 49151 are rejected, so the dynamic range cannot be chosen.
                        if (this.BroadcastPort < 1 || this.BroadcastPort > 49151)
                        {
                            validationMessage = "The BroadcastPort must be an integer between 1 and 49151.";
                            ValidationMessage += validationMessage;
                        }
                        break;

                    case ("BroadcastInterval"):
                        // The interval is in seconds, at most 300, which is five minutes.
                        if (this.BroadcastInterval < 1 || this.BroadcastInterval > 300)
                        {
                            validationMessage = "The BroadcastInterval (in seconds) must be between 1 and 300 (which is 5 minutes).";
                            ValidationMessage += validationMessage;
                        }
                        break;

                    default:
                        break;
                }

                return validationMessage;
            }
        }

        #endregion
    }
}
