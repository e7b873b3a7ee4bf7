/*
 * Holds one ordered post-processing entry as a short sequence number, a name and an action stored
 * as free text.
 */
using System;

namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    [Serializable()]
    public class PostProcessingItem
    {
        public short ItemSequence { get; set; }    
        public string Name { get; set; }
        public string Action { get; set; }

        public PostProcessingItem()
        {

        }
    }
}
