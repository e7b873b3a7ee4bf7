/*
 * A ClaimsIdentity that keeps username, location id and idle timeout as properties and also adds
 * them as claims. SessionManager reads the "username" and "locationid" claims to authenticate. The
 * claims are added once, in the constructor, so changing a property later does not update them.
 */
namespace RENVAREX.EvveTix.BridgeShared.Security
{
    using System;
    using System.Security.Claims;

    public class UserGenericIdentity : ClaimsIdentity
    {
        private string _username = String.Empty;
        private Int64 _locationId;
        private Int32 _idleTimeout;

        public String Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
            }
        }

        public Int64 LocationId
        {
            get
            {
                return _locationId;
            }
            set
            {
                _locationId = value;
            }
        }

        public Int32 IdleTimeout
        {
            get
            {
                return _idleTimeout;
            }
            set
            {
                _idleTimeout = value;
            }
        }

        /// <summary>
        /// The parameterless base constructor sets no authentication type, so this identity reports
        /// IsAuthenticated as false.
        /// </summary>
        public UserGenericIdentity(String username, Int64 locationId, Int32 idleTimeout)
        {
            this.Username = username;
            this.LocationId = locationId;
            this.IdleTimeout = idleTimeout;

            this.AddClaim(new Claim("username", this.Username));
            // The id is stored as text, so 42 becomes "42", and SessionManager converts it back
            // with Convert.ToInt64.
            this.AddClaim(new Claim("locationid", Convert.ToString(this.LocationId)));
            this.AddClaim(new Claim("idleTimeout", Convert.ToString(idleTimeout)));
        }

    }
}
