using System;
using log4net;

/// This is an entity that represents some sort of status/post-complete
/// messages that may be generated during when processing a particular work item as it travels 
/// through the various ItemStatuses. These messages will be attached to items in the output queue that's
/// monitored by the logged-in user, through which the user can tell the progress and status of the processing  
/// of their work item.

namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    /// <summary>
    /// Serializable so messages can be copied or stored along with the output queue the user
    /// monitors.
    /// </summary>
    [Serializable]
    public class SendToRevQueueMessage
    {

        /// <summary>
        /// Each new message gets a fresh id; deserializing or setting MessageId can replace it.
        /// </summary>
        private Guid _messageId = Guid.NewGuid();

        private WorkflowItemStatuses _status;

        private WorkFlowItemTypes _itemType;

        private Guid _workFlowItemId;

        private string _messageText = string.Empty;

        /// <summary>
        /// Both timestamps use local time, not UTC, and are captured when the object is
        /// constructed.
        /// </summary>
        private DateTime _createdDateTime = DateTime.Now;

        private DateTime _updatedDateTime = DateTime.Now;


        #region Constructors

        /// <summary>
        /// Parameterless constructor leaves status and item type at their enum defaults and
        /// WorkFlowItemId empty.
        /// </summary>
        public SendToRevQueueMessage()
        {}

        public SendToRevQueueMessage(
            WorkflowItemStatuses status,
            WorkFlowItemTypes itemType,
            Guid workFlowItemId,
            string messageText)
        {
            _status = status;
            _itemType = itemType;
            _workFlowItemId = workFlowItemId;
            // A null messageText is stored as null, replacing the empty-string default.
            _messageText = messageText;

        }
        #endregion

        #region Properties

        public WorkflowItemStatuses Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        public WorkFlowItemTypes ItemType
        {
            get
            {
                return _itemType;
            }
            set
            {
                _itemType = value;
            }
        }
        public Guid MessageId
        {
            get
            {
                return _messageId;
            }
            set
            {
                _messageId = value;
            }
        }

        public Guid WorkFlowItemId
        {
            get
            {
                return _workFlowItemId;
            }
            set
            {
                _workFlowItemId = value;
            }
        }
        

        public string MessageText
        {
            get
            {
                return _messageText;
            }
            set
            {
                _messageText = value;
            }
        }

        public DateTime CreatedDateTime
        {
            get
            {
                return _createdDateTime;
            }
            set
            {
                _createdDateTime = value;
            }
        }
        
        public DateTime UpdatedDateTime
        {
            get
            {
                return _updatedDateTime;
            }
            set
            {
                _updatedDateTime = value;
            }
        }



        #endregion
    }
}
