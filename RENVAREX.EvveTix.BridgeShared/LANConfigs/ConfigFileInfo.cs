/*
 * A data contract that carries a file name and its length in an Int64. Both members are required
 * and are serialized in that order under fixed member names.
 */
namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://emr-vendor.example/services/evvetix/lanconfigs/", Name = "ConfigFileInfo")]
    public class ConfigFileInfo
    {
        #region Properties

        [DataMember(IsRequired = true, Order = 1, Name = "Filename")]
        public String Filename { get; set; }

        [DataMember(IsRequired = true, Order = 2, Name = "Length")]
        public Int64 Length { get; set; }

        #endregion

        #region Constructors

        public ConfigFileInfo()
        {

        }

        #endregion
    }
}
