/*
 * WCF contract for pulling configuration files over the local network. A client can echo a string
 * back, list the available files, then fetch one file's raw bytes by name. Every operation here is
 * request-reply and may start a session.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Net.Security;

namespace RENVAREX.EvveTix.BridgeShared.LANConfigs 
{
    /// <summary>
    /// The Namespace and Name fix the contract's identity on the wire, so client and server must
    /// declare the same values.
    /// </summary>
    [ServiceContract(Namespace = "http://ixberio.com/services/evvetix/lanconfigs/v1", Name = "ILANConfigService")]
    public interface ILANConfigService
    {
        /// <summary>
        /// Each Action URI is what WCF uses to dispatch a message, so changing one breaks callers
        /// that still send the old value. ProtectionLevel.None means messages are neither signed
        /// nor encrypted.
        /// </summary>
        [OperationContract(IsOneWay = false, 
                           IsInitiating = true, 
                           IsTerminating = false, 
                           AsyncPattern = false, 
                           Action = "http://ixberio.com/services/evvetix/lanconfigs/v1/Echo", 
                           ProtectionLevel = ProtectionLevel.None)]
        String Echo(String inputtoEcho);

        /// <summary>
        /// Returns the descriptions of the available files, so a caller can pick a name for
        /// GetConfigFileBytes.
        /// </summary>
        [OperationContract(IsOneWay = false,
                           IsInitiating = true,
                           IsTerminating = false,
                           AsyncPattern = false,
                           Action = "http://ixberio.com/services/evvetix/lanconfigs/v1/GetConfigFileInfoList",
                           ProtectionLevel = ProtectionLevel.None)]
        List<ConfigFileInfo> GetConfigFileInfoList();

        /// <summary>
        /// Returns the whole file as a single byte array in one reply, rather than as a stream.
        /// </summary>
        [OperationContract(IsOneWay = false,
                           IsInitiating = true,
                           IsTerminating = false,
                           AsyncPattern = false,
                           Action = "http://ixberio.com/services/evvetix/lanconfigs/v1/GetConfigFileBytes",
                           ProtectionLevel = ProtectionLevel.None)]
        byte[] GetConfigFileBytes(String fileName);
    }
}
