/*
 * Carries one validation result, a status plus a list of message lines, to SettingsValidated
 * handlers.
 */
using System;
using System.Collections.Specialized;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public class ValidationEventArgs : EventArgs
    {
        public ValidationStatusTypes ValidationStatusType { get; set; }
        private StringCollection _validationMessageCollection = new StringCollection();
        public StringCollection ValidationMessageCollection
        {
            get
            {
                return _validationMessageCollection;
            }
            set
            {
                _validationMessageCollection = value;
            }
        }

        public ValidationEventArgs(){ }
        /// <summary>
        /// Stores the given collection as it is, so a null argument leaves
        /// ValidationMessageCollection null, whereas the parameterless constructor starts with an
        /// empty collection.
        /// </summary>
        public ValidationEventArgs(ValidationStatusTypes statusType, StringCollection messageCollection)
        {
            ValidationStatusType = statusType;
            _validationMessageCollection = messageCollection;
        }
    }
}
