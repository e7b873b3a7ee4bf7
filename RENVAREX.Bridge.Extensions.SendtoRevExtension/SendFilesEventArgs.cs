using System;
using RENVAREX.EvveTix.BridgeShared.SendToRev;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// Carries the file work item that is sent, cancelled or uploaded.
    /// </summary>
    public class SendFilesEventArgs : EventArgs
    {
        public FileWorkFlowItem FileWorkFlowItem { get; }

        public SendFilesEventArgs(FileWorkFlowItem fileWorkFlowItem)
        {
            FileWorkFlowItem = fileWorkFlowItem;
        }
    }
}
