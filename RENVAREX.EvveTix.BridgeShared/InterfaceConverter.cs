/*
 * Lets Json.NET deserialize a member typed as TInterface by creating a new TConcrete, which the
 * base converter then populates. The requested type is ignored, and each creation is logged.
 */
using System;
using System.Reflection;
using Newtonsoft.Json.Converters;


namespace RENVAREX.EvveTix.BridgeShared
{
  public class InterfaceConverter<TInterface, TConcrete> : CustomCreationConverter<TInterface>
      where TConcrete : TInterface, new()
  {
    private static log4net.ILog _Logger = log4net.LogManager.GetLogger("InterfaceConverter");

    public override TInterface Create(Type objectType)
    {
      string msg = "Class " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
      _Logger.Info(msg);
      return new TConcrete();
    }
  }
}
