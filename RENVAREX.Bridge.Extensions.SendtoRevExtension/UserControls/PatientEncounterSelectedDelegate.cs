/*
 * Delegate type for event handlers that take a sender and a PatientEncounterEventArgs.
 */
using System.Windows;
using System.Web;
using System.Windows.Controls;

using RENVAREX.EvveTix.BridgeShared.Encounters;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    public delegate void PatientEncounterSelectedDelegate(object sender, PatientEncounterEventArgs e);
}
