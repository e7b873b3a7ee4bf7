/*
 * Implements the workflow item interface with explicit members that read and write private fields
 * for the selection flag, the status and the item type, and the type starts as FILE. Processing by
 * status does nothing, and the config profile is a plain settable property that is not used here.
 */
using log4net;
using RENVAREX.EvveTix.BridgeShared.DorriTor;

namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public class FolderWorkFlowItem : IWorkFlowItem
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(FolderWorkFlowItem).Name);

        public FolderWorkFlowItem()
        {
        }

        #region Properties

        public ConfigProfileBase UserConfigProfile { get; set; }

        private bool _isSelected;


        private WorkflowItemStatuses _currentStatus;

        private WorkFlowItemTypes _currentItemType = WorkFlowItemTypes.FILE;


        #endregion

        #region Methods

        bool IWorkFlowItem.IsSelected { get { return _isSelected; } set { _isSelected = value; } }

        WorkflowItemStatuses IWorkFlowItem.CurrentStatus { get { return _currentStatus; } set { _currentStatus = value; } }

        WorkFlowItemTypes IWorkFlowItem.CurrentItemType { get { return _currentItemType; } set { _currentItemType = value; } }


        void 	IWorkFlowItem.ProcessByCurrentStatus()
        {
        }



        #endregion
    }
}
