using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace BarcodePrinter_API.Comm
{
    /// <summary>
    /// Lists the serial or parallel ports present, from the devices of the Ports setup class.
    /// </summary>
    internal class EnumPort
    {
        /// <summary>
        /// Setup class of serial and parallel ports.
        /// </summary>
        internal const String PortsClassUUID = "4d36e978-e325-11ce-bfc1-08002be10318";

        internal enum SearchType
        {
            Serial,
            Parallel
        }

        /// <summary>
        /// A port's name is the COMn or LPTn in brackets at the end of its friendly name, e.g.
        /// "Communications Port (COM1)" gives COM1. descriptions gets the friendly names and
        /// deviceIds the first hardware ID of each port (ACPI\PNP0501 for an on-board serial
        /// port), index-aligned with the names. No port present gives empty arrays.
        /// </summary>
        internal static string[] GetPortNames(SearchType type, ref string[] descriptions, ref string[] deviceIds)
        {
            Regex regex = new Regex(@"\(((" + ((type == SearchType.Serial) ? "COM" : "LPT") + @")\d+)\)$");
            List<string> names = new List<string>();
            List<string> friendlyNames = new List<string>();
            List<string> hardwareIDs = new List<string>();

            Guid portsGuid = new Guid(PortsClassUUID);
            IntPtr deviceInfoSet = DeviceManagementApiDeclarations.SetupDiGetClassDevs(ref portsGuid, null, IntPtr.Zero,
                DeviceManagementApiDeclarations.DIGCF_PRESENT);
            if (deviceInfoSet == DeviceManagementApiDeclarations.INVALID_HANDLE_VALUE) throw APIException.Win32("Failed to enumerate ports.");

            try
            {
                for (UInt32 memberIndex = 0; ; memberIndex++)
                {
                    DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData = new DeviceManagementApiDeclarations.SP_DEVINFO_DATA();
                    deviceInfoData.cbSize = (UInt32)Marshal.SizeOf(deviceInfoData);

                    if (!DeviceManagementApiDeclarations.SetupDiEnumDeviceInfo(deviceInfoSet, memberIndex, ref deviceInfoData))
                    {
                        if (Marshal.GetLastWin32Error() == DeviceManagementApiDeclarations.ERROR_NO_MORE_ITEMS)
                        {
                            break;
                        }
                        throw APIException.Win32("Failed to get port information.");
                    }

                    String friendlyName = DeviceManagement.GetDeviceStringProperty(deviceInfoSet, ref deviceInfoData, DeviceManagementApiDeclarations.SPDRP_FRIENDLYNAME);
                    Match match = regex.Match(friendlyName ?? "");
                    if (!match.Success)
                        continue;

                    String[] ids = DeviceManagement.GetDeviceMultiStringProperty(deviceInfoSet, ref deviceInfoData, DeviceManagementApiDeclarations.SPDRP_HARDWAREID);
                    names.Add(match.Groups[1].Value);
                    friendlyNames.Add(friendlyName);
                    hardwareIDs.Add((ids.Length != 0) ? ids[0] : "");
                }
            }
            finally
            {
                DeviceManagementApiDeclarations.SetupDiDestroyDeviceInfoList(deviceInfoSet);
            }

            descriptions = friendlyNames.ToArray();
            deviceIds = hardwareIDs.ToArray();
            return names.ToArray();
        }
    }
}
