/*
 * A selectable workflow entry, file or folder, whose next processing step follows from
 * CurrentStatus.
 */
namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public interface IWorkFlowItem
    {
        bool IsSelected { get; set; }
        WorkflowItemStatuses CurrentStatus { get; set; }
        WorkFlowItemTypes CurrentItemType { get; set; }
        void ProcessByCurrentStatus();

    }
}
