/*
 * Gathers a snapshot of the local machine and user for the system-information block that
 * InfoLogger.CloseLog writes. The constructor fills every field once, reading the environment, the
 * Windows principal and two WMI queries in turn, and the properties only return those values. A
 * failure at any step skips the remaining steps and leaves their fields at the defaults of empty
 * string and false.
 */
using System;
using System.Management;
using System.Security.Principal;
using System.Threading;

namespace ZALLETIA.Products.Platform.Logging
{
    /// <summary>
    ///  This class contains static hardware and software information about the computer 
    ///  on which the current process is executing.
    /// </summary>
    class SystemInfo
    {
        private bool hasAdminRights;
        internal String MachineName{get{return machineName;}}
        internal String OSName{get{return osName;}}
        internal String OSVersion{get{return osVersion;}}
        internal String UserName{get{return userName;}}
        internal bool HasAdminRights{get{return hasAdminRights;}}
        internal String DriveCapacity{get{return drivecapacity;}}

        private String machineName = "";
        private String osVersion = "";
        private String userName = "";
        private String osName = "";
        private String drivecapacity = "";
        
        internal SystemInfo()
        {
            try
            {
                this.machineName = System.Environment.MachineName;
                this.userName = System.Environment.UserName;

                // Does the current user have admin rights
                AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
                // This cast relies on the principal policy set above, which has the application
                // domain attach Windows principals to its threads; IsInRole then checks membership
                // of the built-in Administrators group.
                WindowsPrincipal myPrincipal = (WindowsPrincipal) Thread.CurrentPrincipal;
                WindowsIdentity myIdentity = (WindowsIdentity) myPrincipal.Identity;
                hasAdminRights = myPrincipal.IsInRole(WindowsBuiltInRole.Administrator);

                // OS information via Management System
                ConnectionOptions connection = new ConnectionOptions();
                // The query scope is the cimv2 namespace on this machine, addressed by its own
                // name, with default connection options.
                ManagementScope scope = new ManagementScope("\\\\" + MachineName + "\\root\\cimv2", connection);
                ObjectQuery objectQuery = new ObjectQuery("SELECT * FROM Win32_OperatingSystem");
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(scope, objectQuery);
                ManagementObjectCollection ManagementObjectCollection = managementObjectSearcher.Get();
                // If several instances come back, the last one's values are kept; a missing
                // Caption or Version throws and ends the gathering early.
                foreach (ManagementObject item in ManagementObjectCollection)
                {
                    this.osName = item["Caption"].ToString();
                    this.osVersion = item["Version"].ToString();
                }
                objectQuery = new ObjectQuery("SELECT * FROM Win32_ComputerSystem");
                managementObjectSearcher = new ManagementObjectSearcher(scope, objectQuery);
                ManagementObjectCollection = managementObjectSearcher.Get();
                foreach (ManagementObject item in ManagementObjectCollection)
                {
                    // Stores the TotalPhysicalMemory property, in bytes, parsed as a long and
                    // written back as plain digits.
                    this.drivecapacity = long.Parse(item["totalphysicalmemory"].ToString()).ToString();
                }
            }
            catch { }
        }
    }
}
