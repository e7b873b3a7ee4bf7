/*
 * Handler shape for data arriving at a BroadcastReceiver.
 */
using System;

namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    public delegate void ReceivedDataDelegate(BroadcastReceiver sender, EventArgs e);

}
