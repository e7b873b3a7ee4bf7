/*
 * Hands workflow items to the SendToRevQueue given at construction, adding no checks of its own
 * before queuing.
 */
using RENVAREX.EvveTix.BridgeShared.DorriTor;


namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public class SendToRevController
    {
        private SendToRevQueue _queue;

        public SendToRevController(SendToRevQueue queue)
        {
            _queue = queue;
        }

        public void AddWorkItemToQueue(IWorkFlowItem wfItem) {
            _queue.AddToQueue(wfItem);
        }
    }
}
