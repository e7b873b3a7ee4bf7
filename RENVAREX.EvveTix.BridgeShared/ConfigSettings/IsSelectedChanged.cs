/*
 * Handler shape for selection changes, typed to a UserServiceSetting sender.
 */
using System;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public delegate void IsSelectedChanged(UserServiceSetting sender, EventArgs e);

}
