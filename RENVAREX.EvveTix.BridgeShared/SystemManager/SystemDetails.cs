/*
 * Builds a plain-text report on the local machine's network setup once, when the object is
 * constructed. The constructor calls Initialize, which appends sections in a fixed order: computer
 * name, network adapters, domain, workgroup, then the raw output of the "net share" command. The
 * domain section also sets IsDomainMember and DomainName. Nothing refreshes the report later, so
 * StatusDetails shows a snapshot. Every new instance runs all the adapter, Active Directory and
 * WMI queries and the shell command again.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.DirectoryServices.ActiveDirectory;
using System.Management;

namespace RENVAREX.EvveTix.BridgeShared.SystemManager
{
    #region SystemDetails
    /// <summary>
    /// SystemDetails class is used to store the system details of the current machine.
    /// </summary>
    public class SystemDetails
    {
        #region Fields

        /// <summary>
        /// Filled only during construction; StatusDetails renders it on each read.
        /// </summary>
        private StringBuilder _statusDetails = new StringBuilder();
        /// <summary>
        /// Stays false unless GetDomainInfo finds a domain or a caller sets it.
        /// </summary>
        private bool _isDomainMember;
        private string _domainName = string.Empty;

        #endregion
        #region Properties
        public string StatusDetails
        {
            get
            {
                return _statusDetails.ToString();
            }
        }

        public bool IsDomainMember
        {
            get { return _isDomainMember; }
            // Setting this does not change the report text, so the two can disagree.
            set { _isDomainMember = value; }
        }

        public string DomainName
        {
            get
            {
                return _domainName;
            }
            set
            {
                _domainName = value;
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemDetails"/> class.
        /// </summary>
        public SystemDetails()
        {
            Initialize();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Ititializes this instance.
        /// </summary>
        private void Initialize()
        {
            _statusDetails.AppendLine("System Details");
            // Ends with "\n", while AppendLine uses Environment.NewLine, so this line's ending
            // differs from the others.
            _statusDetails.AppendFormat("Computer name: {0}\n", Environment.MachineName);
            GetNetworkInfo();
            // The order of these calls is the order of the sections in the report.
            GetDomainInfo();
            GetWorkgroupInfo();
            GetSharesInfo();
            _statusDetails.AppendLine("**End of system details**");
        }

        /// <summary>
        /// Gets the network info.
        /// </summary>
        private void GetNetworkInfo()
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var ni in interfaces)
            {
                _statusDetails.AppendLine("Network Adapter Name-Description: " +
                        ni.Name + "-" + ni.Description);

                // Loopback adapters are still listed by name, but their addresses are skipped.
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                    {
                        _statusDetails.AppendLine(
                            string.Format("  IP address: {0}, subnet: {1}",
                            ip.Address, ip.IPv4Mask));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the domain info.
        /// </summary>
        private void GetDomainInfo()
        {
            try
            {
                // Only ActiveDirectoryObjectNotFoundException is caught below, so any other
                // failure here propagates out of the constructor.
                Domain domain = Domain.GetComputerDomain();
                if (domain != null)
                {
                    _isDomainMember = true;
                    _domainName = domain.Name;
                    _statusDetails.AppendLine("Domain: " + domain.Name);
                }

            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                // Leaves IsDomainMember false and DomainName empty.
                _statusDetails.AppendLine("No domain found.");
            }
        }

        /// <summary>
        /// Gets the Windows Management Instrumentation(WMI)
        /// workgroup info.
        /// </summary>
        private void GetWorkgroupInfo()
        {
            // Windows Management Instrumentation (WMI) libraries object that holds
            // info about the system
            ManagementObjectSearcher manScope = new ManagementObjectSearcher(
                                    @"root\CIMV2", "SELECT * FROM Win32_ComputerSystem");

            // Each returned row appends its own workgroup line.
            foreach (ManagementObject mo in manScope.Get())
            {
                // Convert.ToString gives an empty string for a null value, so a missing Workgroup
                // reports "No workgroup found.".
                string workgroupName = System.Convert.ToString(mo["Workgroup"]);

                if (string.IsNullOrEmpty(workgroupName))
                {
                    _statusDetails.AppendLine("No workgroup found.");
                }
                else
                {
                    _statusDetails.AppendLine("Workgroup name: " + workgroupName);
                }
            }
        }

        /// <summary>
        /// Gets our network share info using a command line.
        /// The results are appended unparsed.
        /// </summary>
        private void GetSharesInfo()
        {
            _statusDetails.AppendLine("Getting current shared directories...");
            // The command output is appended unparsed with Append, so the end marker follows
            // directly after whatever text it returns.
            _statusDetails.Append(
                    SystemHelper.ExecuteCommandWithResults("net share"));
        }
        #endregion
    }
    #endregion
}
