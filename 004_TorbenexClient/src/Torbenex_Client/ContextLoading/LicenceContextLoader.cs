using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Torbenex.Client.ContextLoading
{
    public class LicenceContextLoader : ILicenceContextLoader
    {
        /// <summary>
        /// Once set, every later call returns this same instance, so hardware or user changes while
        /// the process runs are not seen.
        /// </summary>
        private LicenceContext ctx;

        public LicenceContext GetContext()
        {
            return ctx = ctx ?? 
                   new LicenceContext(GetHwId(), GetUserName());
        }

        public async Task<LicenceContext> GetContextAsync()
        {
            return await System.Threading.Tasks.Task.Run<LicenceContext>(() => GetContext());
        }

        private string GetUserName()
        {
            // For example, domain CORP and user alice give CORP\alice.
            return $"{Environment.UserDomainName}\\{Environment.UserName}";
        }
        private string GetHwId()
        {
            string hwid = string.Empty;
            // Each WMI block swallows its errors, so parts can be missing and the id can even be
            // empty, with no sign of which parts were found.
            try
            {
                using (ManagementObjectSearcher mbs = new ManagementObjectSearcher("SELECT ProcessorId, Name FROM Win32_Processor"))
                {
                    using (ManagementObjectCollection mbsList = mbs.Get())
                    {
                        foreach (ManagementObject mo in mbsList)
                        {
                            hwid = (string)mo["ProcessorId"];
                            break;
                        }
                    }
                }
            }
            catch
            {
            }

            bool hardDriveFound = false;
            try
            {
                using (ManagementObjectSearcher searcher2 = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive"))
                {
                    using (ManagementObjectCollection queryCollection2 = searcher2.Get())
                    {
                        foreach (ManagementObject mo in queryCollection2)
                        {
                            // USB disks are skipped; a missing InterfaceType counts as non-USB,
                            // and the match is case-sensitive.
                            if (mo.GetPropertyValue("InterfaceType") is string interfaceType && interfaceType.ToString().Contains("USB"))
                            {
                                // skip if this is a USB device
                                continue;
                            }
                            if (mo.GetPropertyValue("SerialNumber") is string serialnumber)
                            {
                                if (!string.IsNullOrWhiteSpace(serialnumber))
                                {
                                    hardDriveFound = true;
                                    // Only the first qualifying serial is used; for example,
                                    // processor ID ABC and serial XYZ give ABCXYZ.
                                    hwid += serialnumber;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            if (!hardDriveFound)
            {
                try
                {
                    using (ManagementObjectSearcher searcher2 = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter"))
                    {
                        using (ManagementObjectCollection queryCollection2 = searcher2.Get())
                        {
                            foreach (ManagementObject mo in queryCollection2)
                            {
                                // The first adapter WMI returns is taken whatever its state, and a
                                // null MACAddress appends nothing.
                                string mac = mo.GetPropertyValue("MACAddress") as string;
                                hwid += mac;
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    // Reached only when the adapter query throws.
                    hwid += GetMacAddress();
                }
            }

            return hwid;
        }

        private string GetMacAddress()
        {
            string macAddresses = string.Empty;

            // Uses the first interface that is Up. Its address prints as hex digits without
            // separators, and with no interface Up the result is empty.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up)
                {
                    macAddresses += nic.GetPhysicalAddress().ToString();
                    break;
                }
            }

            return macAddresses;
        }
    }
}
