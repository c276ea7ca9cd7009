/*
 * Collects environment details for the log and for reporting. Startup logging writes the arguments
 * at once and the version, build, OS and settings path from a background task that is not awaited,
 * so that line may land after later entries. The OS, hardware and software lookups use WMI and
 * fall back to a simple value or an empty string on failure.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using System.Management;
using Microsoft.VisualBasic.Devices;
using System.Collections.Generic;
using System.Linq;

namespace Daltaria
{
    public class Diagnostics
    {
        public static void LogStartup(string[] args)
        {
            Log.File("Startup. args.length: {0}; cmdline: {1}",
                     args.Length, Environment.CommandLine);

            Task.Run(() =>
            {
                Log.File("Startup. app.Version: {0} ({1}), System: {2}, Settings: {3}",
                     Application.Version, Build.Name, WindowsVersion(), SettingsLocation());
            });
        }

        public static string SettingsLocation()
        {
            // Path of the per-user, local-profile configuration file that holds the user settings.
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
        }

        public static string WindowsVersion()
        {
            try
            {
                var utility = new ManagementObjectSearcher("SELECT Caption, Version, CSDVersion, OSArchitecture, CountryCode FROM Win32_OperatingSystem");
                // Only the first WMI row is used; "Unknown" is returned when the query yields
                // none.
                foreach (ManagementObject info in utility.Get())
                {
                    return String.Format("{0} ({1}), ServicePack: {2}, {3}, (lang: {4})",
                        info["Caption"], info["Version"], info["CSDVersion"], info["OSArchitecture"], info["CountryCode"]);
                }
                return "Unknown";
            }
            catch (Exception)
            {
                // Any WMI failure falls back to the shorter .NET version string.
                return Environment.OSVersion.VersionString;
            }
        }

        public static async Task<string> HardwareInfoAsync()
        {
            return await Task.Run(() =>
            {
                var list = new List<string>();

                try
                {
                    var cpuUtility = new ManagementObjectSearcher("SELECT Name FROM Win32_Processor");
                    foreach (ManagementObject info in cpuUtility.Get())
                    {
                        list.Add(String.Format("Processor: {0}", info["Name"]));
                    }

                    var computer = new ComputerInfo();
                    // Integer division floors to whole GB, e.g. 17179869184 bytes gives 16 and 8.9
                    // GB gives 8; the label is Polish for total and available memory.
                    list.Add(String.Format("Pamięć całkowita: {0}GB; Dostępna: {1}GB",
                                           computer.TotalPhysicalMemory / 1024 / 1024 / 1024,
                                           computer.AvailablePhysicalMemory / 1024 / 1024 / 1024));

                    return String.Join("; ", list);
                }
                catch
                {
                    // Any failure discards the entries gathered so far and returns an empty string
                    // rather than partial data.
                    return String.Empty;
                }
            });
        }

        public static async Task<string> SoftwareListAsync()
        {
            return await Task.Run(() =>
            {
                var list = new List<string>();

                try
                {
                    // Lists installed products as "Name (Version)" entries joined with "; ".
                    var software = new ManagementObjectSearcher("SELECT Name, Version FROM Win32_Product");
                    foreach (ManagementObject info in software.Get())
                    {
                        list.Add(String.Format("{0} ({1})",
                                               info["Name"],
                                               info["Version"]));
                    }

                    return String.Join("; ", list);
                }
                catch
                {
                    return String.Empty;
                }
            });
        }
    }
}
