/*
 * Handler shape that carries validation results in ValidationEventArgs, with an untyped sender.
 */
namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public delegate void SettingsValidatedHandler(object sender, ValidationEventArgs e);
}
