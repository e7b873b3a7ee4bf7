/*
 * Holds one mapping of a ServiceTypes value and an EnvironmentTypes value to an endpoint name, as
 * three get/set properties over private fields with no validation or events.
 */
using System.Xml.Serialization; 


namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    /// <summary>
    /// This class identifies the relationship between a ServiceType and a EnvironmentType
    /// with a service endpoint name.
    /// </summary>
    public class ServiceEnvironment
    {
        /// <summary>
        /// Starts empty rather than null; the setter stores whatever it is given, including null.
        /// </summary>
        private string _endPointname = string.Empty;
        private ServiceTypes _serviceType;
        private EnvironmentTypes _environmentType;

        public ServiceTypes ServiceType
        {
            get
            {
                return this._serviceType;
            }
            set
            {
                this._serviceType = value;
            }
        }

        public EnvironmentTypes EnvironmentType
        {
            get
            {
                return this._environmentType;
            }
            set
            {
                this._environmentType = value;
            }
        }

        public string EndPointName
        {
            get
            {
                return this._endPointname;
            }
            set
            {
                this._endPointname = value;
            }
        }

        /// <summary>
        /// Instances start with an empty endpoint name and the default value of each enum.
        /// </summary>
        public ServiceEnvironment()
        {

        }
    }
}
