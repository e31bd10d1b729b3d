/*
 * Enumerates present device interfaces through SetupAPI, turns each one into a DeviceDetails
 * record, and decodes window messages whose LParam points at a device broadcast.
 * FindDevicesFromGuid opens a device information set for one interface class and walks it by
 * index. It resolves each interface to its path with GetInterfaceDetail, then passes that path and
 * the filled SP_DEVINFO_DATA to a GetDeviceDetails overload, which filters by driver service or by
 * exact path before GetDeviceDetailsEx reads properties and parses VID and PID. Every property
 * reader first queries the size, then allocates and reads, and all of them must run while the
 * method that opened the information set still holds it. RegisterForDeviceNotifications and
 * UnregisterDeviceNotifications bracket the period in which a window receives the broadcasts that
 * the message helpers parse.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;  //for Marshal
using System.Text;
using System.Windows.Forms;  //for Message
using BarcodePrinter_API.Comm;
using System.Text.RegularExpressions;

namespace BarcodePrinter_API.Comm
{
    /// <summary>
    /// Wrapper methods to work with device management API in user mode.
    /// </summary>
    static class DeviceManagement
    {
        /// <summary>
        /// Device interface class GUID.
        /// </summary>
        internal const String USBDeviceUUID = "a5dcbf10-6530-11d2-901f-00c04fb951ed";
        #region PnP Support
        // Functions

        internal static String GetInterfaceDetail(
            IntPtr deviceInfoSet,
            ref DeviceManagementApiDeclarations.SP_DEVICE_INTERFACE_DATA deviceInterfaceData,
            ref DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData)
        {
            // Returns the path of one interface and, as a side effect, fills deviceInfoData for
            // the device behind it; callers rely on that side effect to read properties
            // afterwards. The unmanaged buffer is freed in finally whether the calls succeed or
            // throw.
            IntPtr deviceDetailDataBuffer = IntPtr.Zero;

            try
            {
                //Size the buffer using first call to SetupDiGetDeviceInterfaceDetail.
                uint requiredSize = 0;
                // This call passes no buffer only to learn requiredSize, so failing with
                // ERROR_INSUFFICIENT_BUFFER is the expected outcome; any other error aborts.
                bool result = DeviceManagementApiDeclarations.SetupDiGetDeviceInterfaceDetail(
                    deviceInfoSet,
                    ref deviceInterfaceData,
                    IntPtr.Zero,
                    0,
                    ref requiredSize,
                    IntPtr.Zero);
                if (!result) {
                    //fail
                    if (Marshal.GetLastWin32Error() != DeviceManagementApiDeclarations.ERROR_INSUFFICIENT_BUFFER) throw APIException.Win32("Failed to get interface details buffer size.");
                }

                //ignore "failed" result there, or buffer will be unalloc

                deviceDetailDataBuffer = Marshal.AllocHGlobal((int)requiredSize);

                //very important for pass later to API
                Marshal.WriteInt32(deviceDetailDataBuffer, (IntPtr.Size == 4) ? (4 + Marshal.SystemDefaultCharSize) : 8);

                // The cbSize written just above must be the size of the fixed detail header, not
                // of the whole buffer. On 32-bit that is 4 for the size field plus one character
                // (6 with 2-byte characters); on 64-bit it is 8 because the header is padded. A
                // wrong value makes this call fail. This second call is also the one that fills
                // deviceInfoData.
                result = DeviceManagementApiDeclarations.SetupDiGetDeviceInterfaceDetail(
                    deviceInfoSet,
                    ref deviceInterfaceData,
                    deviceDetailDataBuffer,
                    requiredSize,
                    ref requiredSize,
                    ref deviceInfoData);

                if (!result) throw APIException.Win32("Failed to get device interface details.");

                // DevicePath is at offset 4, right after the cbSize field
                IntPtr pDevicePathName = new IntPtr(deviceDetailDataBuffer.ToInt64() + 4);
                // The path starts right after the 4-byte cbSize field and is read as UTF-16 up to
                // its NUL terminator.
                return Marshal.PtrToStringUni(pDevicePathName);
            }
            finally
            {
                if (deviceDetailDataBuffer != IntPtr.Zero) {
                    Marshal.FreeHGlobal(deviceDetailDataBuffer);
                    deviceDetailDataBuffer = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Reads a DEVPROPKEY device property as a UTF-16 string: the first call gets the size,
        /// then the buffer is allocated and read. Returns null when the second call fails, or when
        /// the first fails for any reason other than an insufficient buffer. propertyRegDataType is
        /// not checked, so any property type is decoded as text.
        /// </summary>
        internal static String GetProperty(IntPtr deviceInfoSet, ref DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData, DeviceManagementApiDeclarations.DEVPROPKEY propertyKey)
        {
            uint propertyRegDataType;
            uint requiredLength;

            if (!DeviceManagementApiDeclarations.SetupDiGetDeviceProperty(deviceInfoSet,
                ref deviceInfoData,
                propertyKey,
                out propertyRegDataType,
                IntPtr.Zero,
                0,
                out requiredLength,
                0))
            {
                if (Marshal.GetLastWin32Error() != DeviceManagementApiDeclarations.ERROR_INSUFFICIENT_BUFFER)
                {
                    return null;
                }
            }

            // The buffer is sized exactly by requiredLength from the first call.
            byte[] propertyBuffer = new byte[requiredLength];

            if (!DeviceManagementApiDeclarations.SetupDiGetDeviceProperty(deviceInfoSet,
                ref deviceInfoData,
                propertyKey,
                out propertyRegDataType,
                propertyBuffer,
                (uint)propertyBuffer.Length,
                out requiredLength,
                0))
            {
                return null;
            }

            // The last two bytes are the UTF-16 NUL terminator and are dropped. For example, a
            // 12-byte buffer holds five characters plus NUL and yields a five-character string.
            return Encoding.Unicode.GetString(propertyBuffer, 0, propertyBuffer.Length - 2);
        }

        /// <summary>
        /// Uses the same two-call pattern for SPDRP_ registry properties and also returns the
        /// registry value type. regType is forced to 0 on failure, so callers that check the type
        /// treat a failure like a type mismatch.
        /// </summary>
        internal static String GetRegistryProperty(IntPtr deviceInfoSet,
            ref DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData,
            uint property,
            out uint regType)
        {
            uint requiredLength;

            if (!DeviceManagementApiDeclarations.SetupDiGetDeviceRegistryProperty(
                deviceInfoSet,
                ref deviceInfoData,
                property,
                out regType,
                IntPtr.Zero,
                0,
                out requiredLength))
            {
                if (Marshal.GetLastWin32Error() != DeviceManagementApiDeclarations.ERROR_INSUFFICIENT_BUFFER)
                {
                    regType = 0;
                    return null;
                }
            }

            byte[] propertyBuffer = new byte[requiredLength];

            if (!DeviceManagementApiDeclarations.SetupDiGetDeviceRegistryProperty(
                deviceInfoSet,
                ref deviceInfoData,
                property,
                out regType,
                propertyBuffer,
                (uint)propertyBuffer.Length,
                out requiredLength))
            {
                regType = 0;
                return null;
            }

            // Drop the trailing NUL of the string.
            return Encoding.Unicode.GetString(propertyBuffer, 0, propertyBuffer.Length - 2);
        }

        /// <summary>
        /// Returns the bus-reported description, which GetDeviceDetailsEx uses as the second
        /// fallback for ModelName.
        /// </summary>
        internal static String GetDeviceStringDeviceDesc(IntPtr deviceInfoSet,
            ref DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData)
        {
            return GetProperty(deviceInfoSet, ref deviceInfoData, DeviceManagementApiDeclarations.DEVPKEY_Device_BusReportedDeviceDesc);
        }

        /// <summary>
        /// Returns the property only when it is REG_SZ. Any other type, or a failure (regType 0),
        /// yields null.
        /// </summary>
        internal static String GetDeviceStringProperty(IntPtr deviceInfoSet,
            ref DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData, uint property)
        {
            uint regType;
            String value = GetRegistryProperty(deviceInfoSet, ref deviceInfoData, property, out regType);
            if (regType != DeviceManagementApiDeclarations.REG_SZ) {
                value = null;
            }
            return value;
        }
        /// <summary>
        /// Returns a REG_MULTI_SZ property as its separate strings, or an empty array on failure or
        /// wrong type, so callers can iterate without null checks. GetRegistryProperty drops only
        /// the final NUL, so the remaining separator produces an empty entry that
        /// RemoveEmptyEntries discards. For example, "A\0B\0\0" becomes "A\0B\0" and splits to
        /// {"A","B"}.
        /// </summary>
        internal static String[] GetDeviceMultiStringProperty(IntPtr deviceInfoSet,
            ref DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData, uint property)
        {
            uint regType;
            String value = GetRegistryProperty(deviceInfoSet, ref deviceInfoData, property, out regType);
            if (regType != DeviceManagementApiDeclarations.REG_MULTI_SZ) {
                value = null;
            }
            if (value == null) {
                return new String[0];
            }

            return value.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
        }
        /// <summary>
        /// A device driven by usbser is accepted only if its interface path contains one of these
        /// substrings; GetDeviceDetails compares them ignoring case.
        /// </summary>
        internal static readonly string[] SupportUsbserList = new string[] {
            @"vid_03eb&pid_6124"
        };
        /// <summary>
        /// Builds DeviceDetails from an already-resolved path and service. ModelName falls back
        /// from the friendly name to the bus-reported description to the location information, and
        /// can still end up null. Throws APIException when no hardware ID has the USB VID/PID form,
        /// and that exception ends the whole enumeration in FindDevicesFromGuid.
        /// </summary>
        internal static DeviceDetails GetDeviceDetailsEx(IntPtr deviceInfoSet,
            String devicePath, String deviceService,
            ref DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData)
        {
            DeviceDetails details = new DeviceDetails();

            //We support "usbprint", "usbser", "winusb"
            details.DevicePath = devicePath;
            details.DeviceService = deviceService;

            //Description
            details.DeviceDescription = GetDeviceStringProperty(deviceInfoSet, ref deviceInfoData, DeviceManagementApiDeclarations.SPDRP_DEVICEDESC);

            //Manufacturer
            details.Manufacturer = GetDeviceStringProperty(deviceInfoSet, ref deviceInfoData, DeviceManagementApiDeclarations.SPDRP_MFG);

            //Model
            details.ModelName = GetDeviceStringProperty(deviceInfoSet, ref deviceInfoData, DeviceManagementApiDeclarations.SPDRP_FRIENDLYNAME);
            if (details.ModelName == null)
            {
                details.ModelName = GetDeviceStringDeviceDesc(deviceInfoSet, ref deviceInfoData);
                if (details.ModelName == null)
                {
                    details.ModelName = GetDeviceStringProperty(deviceInfoSet, ref deviceInfoData, DeviceManagementApiDeclarations.SPDRP_LOCATION_INFORMATION);
                }
            }

            //Hardware ID

            String[] hardwareIDs = GetDeviceMultiStringProperty(deviceInfoSet, ref deviceInfoData, DeviceManagementApiDeclarations.SPDRP_HARDWAREID);
            // Matches IDs such as USB\VID_03EB&PID_6124&REV_0100, ignoring case, and captures the
            // two four-digit hex fields; the first matching entry wins.
            Regex regex = new Regex(@"^USB\\VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
            bool hardwareIDParsed = false;
            foreach (String id in hardwareIDs)
            {
                Match match = regex.Match(id);
                if (match.Success)
                {
                    details.HardwareID = id;
                    // With that example, VID becomes 0x03EB and PID becomes 0x6124. The regex
                    // guarantees exactly four hex digits, so the value always fits a ushort.
                    details.VID = ushort.Parse(match.Groups[1].Value, System.Globalization.NumberStyles.AllowHexSpecifier);
                    details.PID = ushort.Parse(match.Groups[2].Value, System.Globalization.NumberStyles.AllowHexSpecifier);
                    hardwareIDParsed = true;
                    break;
                }
            }
            if (!hardwareIDParsed) throw new APIException("Failed to find VID and PID for USB device. No hardware ID could be parsed.");


            Debug.WriteLine("Device Service = " + details.DeviceService);
            Debug.WriteLine("Device Description = " + details.DeviceDescription);
            Debug.WriteLine("Device Path = " + details.DevicePath);
            Debug.WriteLine("Model Name = " + details.ModelName);
            Debug.WriteLine("Hardware ID = " + details.HardwareID);
            Debug.WriteLine("VID = 0x" + details.VID.ToString("X4"));
            Debug.WriteLine("PID = 0x" + details.PID.ToString("X4"));

            return details;
        }

        /// <summary>
        /// Filter used when enumerating without a target path. It accepts usbprint and winusb
        /// devices, and accepts usbser devices only when their path is listed in SupportUsbserList.
        /// It returns null for everything else, including a null service, since string.Compare
        /// never reports null as equal to a non-null string.
        /// </summary>
        internal static DeviceDetails GetDeviceDetails(IntPtr deviceInfoSet,
            String devicePath,
            ref DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData)
        {
            bool is_wanted = false;
            String deviceService = GetDeviceStringProperty(deviceInfoSet, ref deviceInfoData, DeviceManagementApiDeclarations.SPDRP_SERVICE);
            if( 0 == string.Compare(deviceService, "usbprint", true)
                || 0 == string.Compare(deviceService, "usbser", true)
                || 0 == string.Compare(deviceService, "winusb", true))
            {
                is_wanted = true;
                if( 0 == string.Compare(deviceService, "usbser", true))
                {
                    is_wanted = false;
                    foreach (string legacy in SupportUsbserList)
                    { 
                        if (-1 != devicePath.IndexOf(legacy, StringComparison.OrdinalIgnoreCase))
                        {
                            is_wanted = true;
                            break;
                        }
                    }
                }
            }
            if ( is_wanted)
            {
                return GetDeviceDetailsEx(deviceInfoSet, devicePath, deviceService, ref deviceInfoData);
            }

            return null;
        }
        /// <summary>
        /// Filter used when a target path is given: only the interface whose path equals
        /// mydevicePathName, ignoring case, is described, whatever its service.
        /// </summary>
        internal static DeviceDetails GetDeviceDetails(IntPtr deviceInfoSet,
            String devicePath,
            ref DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData,
            string mydevicePathName)
        {
            if( 0 == string.Compare(devicePath, mydevicePathName, true))
            {
                String deviceService = GetDeviceStringProperty(deviceInfoSet, ref deviceInfoData, DeviceManagementApiDeclarations.SPDRP_SERVICE);
                return GetDeviceDetailsEx(deviceInfoSet, devicePath, deviceService, ref deviceInfoData);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Returns the interface path from a device broadcast, or null unless the message is a
        /// device-interface broadcast and, when checkGuid is not Guid.Empty, belongs to that
        /// interface class. The header is read first because only its device type tells which
        /// larger structure LParam points at.
        /// </summary>
        public static String GetNotifyMessageDeviceName(Message m, Guid checkGuid)
        {
            var header = new DeviceManagementApiDeclarations.DEV_BROADCAST_HDR();
            Marshal.PtrToStructure(m.LParam, header);
            if (header.dbch_devicetype == DeviceManagementApiDeclarations.DBT_DEVTYP_DEVICEINTERFACE)
            {
                // The name length in bytes is the total broadcast size reported by the sender
                // minus the marshalled size of the fixed DEV_BROADCAST_DEVICEINTERFACE. It is used
                // as the byte count decoded from dbcc_name.
                int devicePathSize = Convert.ToInt32(header.dbch_size - Marshal.SizeOf(typeof(DeviceManagementApiDeclarations.DEV_BROADCAST_DEVICEINTERFACE)));

                var deviceInterface = new DeviceManagementApiDeclarations.DEV_BROADCAST_DEVICEINTERFACE_1();
                Marshal.PtrToStructure(m.LParam, deviceInterface);
                // Passing Guid.Empty turns off the class filter, which is how GetMessageDeviceName
                // accepts any class.
                if (Guid.Empty != checkGuid && deviceInterface.dbcc_classguid != checkGuid)
                    return null;

                return Encoding.Unicode.GetString(deviceInterface.dbcc_name, 0, devicePathSize);
            }
            return null;
        }
        /// <summary>
        /// Returns true when the message names the given path, ignoring case, and belongs to the
        /// USBDeviceUUID class. A message of another type or class yields null, which never equals
        /// a non-null path.
        /// </summary>
        public static bool GetMessageDeviceNameMatch(Message m, string mydevicePathName)
        {
            var messageDevicePath = GetNotifyMessageDeviceName(m, new Guid(USBDeviceUUID));

            return string.Compare (messageDevicePath, mydevicePathName, true) == 0;
        }
        public static String GetMessageDeviceName(Message m)
        {
            return GetNotifyMessageDeviceName(m, Guid.Empty);
        }

        /// <summary>
        /// Returns details of present devices that expose the interface class myGuid. When
        /// mydevicePathName is null, devices are filtered by driver service; otherwise only the
        /// interface with that path is described. It never returns null: an empty array means
        /// nothing matched.
        /// </summary>
        public static DeviceDetails[] FindDevicesFromGuid(Guid myGuid, string mydevicePathName)
        {
            IntPtr deviceInfoSet = IntPtr.Zero;
            List<DeviceDetails> devices = new List<DeviceDetails>();
            Debug.WriteLine("+FindDevicesFromGuid");
            try
            {
                deviceInfoSet = DeviceManagementApiDeclarations.SetupDiGetClassDevs(ref myGuid, null, IntPtr.Zero,
                    DeviceManagementApiDeclarations.DIGCF_PRESENT | DeviceManagementApiDeclarations.DIGCF_DEVICEINTERFACE);
                if (deviceInfoSet == DeviceManagementApiDeclarations.INVALID_HANDLE_VALUE) throw APIException.Win32("Failed to enumerate devices.");

                UInt32 memberIndex = 0;

                // Indexes interfaces from 0 upward until the enumerator reports
                // ERROR_NO_MORE_ITEMS; any other failure throws.
                while (true)
                {
                    DeviceManagementApiDeclarations.SP_DEVICE_INTERFACE_DATA deviceInterfaceData = new DeviceManagementApiDeclarations.SP_DEVICE_INTERFACE_DATA();
                    // cbSize must be set to the struct's marshalled size before each call, or
                    // SetupAPI rejects the structure.
                    deviceInterfaceData.cbSize = (UInt32)Marshal.SizeOf(deviceInterfaceData);

                    bool result = DeviceManagementApiDeclarations.SetupDiEnumDeviceInterfaces(
                        deviceInfoSet,
                        IntPtr.Zero,
                        ref myGuid,
                        memberIndex,
                        ref deviceInterfaceData);

                    if (!result)
                    {
                        //ERROR_NO_MORE_ITEMS 259
                        if (Marshal.GetLastWin32Error() == DeviceManagementApiDeclarations.ERROR_NO_MORE_ITEMS)
                        {
                            break;
                        }
                        throw APIException.Win32("Failed to get device interface.");
                    }

                    DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData = new DeviceManagementApiDeclarations.SP_DEVINFO_DATA();
                    deviceInfoData.cbSize = (UInt32)Marshal.SizeOf(deviceInfoData);

                    // This call also fills deviceInfoData, which both GetDeviceDetails overloads
                    // need.
                    String devicePathName = GetInterfaceDetail(deviceInfoSet, ref deviceInterfaceData, ref deviceInfoData);
                    Debug.WriteLine("GetInterfaceDetail:" + devicePathName);

                    DeviceDetails details = (mydevicePathName == null) ? GetDeviceDetails(deviceInfoSet, devicePathName, ref deviceInfoData)
                        : GetDeviceDetails(deviceInfoSet, devicePathName, ref deviceInfoData, mydevicePathName);
                    if (details != null)
                        devices.Add(details);

                    memberIndex++;
                }
            }
            finally
            {
                // The check covers both a handle that was never assigned and the invalid value
                // returned by a failed open.
                if (deviceInfoSet != IntPtr.Zero && deviceInfoSet != DeviceManagementApiDeclarations.INVALID_HANDLE_VALUE)
                {
                    DeviceManagementApiDeclarations.SetupDiDestroyDeviceInfoList(deviceInfoSet);
                }
                Debug.WriteLine("-FindDevicesFromGuid");
            }

            return devices.ToArray();
        }

        /// <summary>
        /// Opens the single interface named by mydevicePathName in a new, empty device information
        /// set and reports whether its driver service is winusb, ignoring case. Throws if the path
        /// cannot be opened.
        /// </summary>
        public static bool IsWinUSBDevice(string mydevicePathName)
        {
            IntPtr deviceInfoSet = IntPtr.Zero;
            try
            {
                deviceInfoSet = DeviceManagementApiDeclarations.SetupDiCreateDeviceInfoList(IntPtr.Zero, IntPtr.Zero);
                if (deviceInfoSet == DeviceManagementApiDeclarations.INVALID_HANDLE_VALUE) throw APIException.Win32("Failed to create device information set.");

                DeviceManagementApiDeclarations.SP_DEVICE_INTERFACE_DATA deviceInterfaceData = new DeviceManagementApiDeclarations.SP_DEVICE_INTERFACE_DATA();
                deviceInterfaceData.cbSize = (UInt32)Marshal.SizeOf(deviceInterfaceData);

                bool result = DeviceManagementApiDeclarations.SetupDiOpenDeviceInterface(deviceInfoSet,
                    mydevicePathName, 0, ref deviceInterfaceData);
                if (!result)
                {
                    throw APIException.Win32("Failed to open device interface.");
                }

                DeviceManagementApiDeclarations.SP_DEVINFO_DATA deviceInfoData = new DeviceManagementApiDeclarations.SP_DEVINFO_DATA();
                deviceInfoData.cbSize = (UInt32)Marshal.SizeOf(deviceInfoData);
                // The returned path is unused; the call is made only so deviceInfoData is filled
                // for the service lookup below.
                GetInterfaceDetail(deviceInfoSet, ref deviceInterfaceData, ref deviceInfoData);

                String deviceService = GetDeviceStringProperty(deviceInfoSet, ref deviceInfoData, DeviceManagementApiDeclarations.SPDRP_SERVICE);
                return 0 == string.Compare(deviceService, "winusb", true);

            }
            finally
            {
                if (deviceInfoSet != IntPtr.Zero && deviceInfoSet != DeviceManagementApiDeclarations.INVALID_HANDLE_VALUE)
                {
                    DeviceManagementApiDeclarations.SetupDiDestroyDeviceInfoList(deviceInfoSet);
                }
            }
        }

        /// <summary>
        /// Registers formHandle to receive broadcasts for interfaces of classGuid and returns the
        /// registration handle through deviceNotificationHandle; pass that handle to
        /// UnregisterDeviceNotifications when done. The filter structure is copied into unmanaged
        /// memory, which is freed in finally after registration.
        /// </summary>
        public static void RegisterForDeviceNotifications(IntPtr formHandle, Guid classGuid,
            ref IntPtr deviceNotificationHandle)
        {
            DeviceManagementApiDeclarations.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface =
                new DeviceManagementApiDeclarations.DEV_BROADCAST_DEVICEINTERFACE();

            IntPtr devBroadcastDeviceInterfaceBuffer = IntPtr.Zero;

            try
            {
                int size = Marshal.SizeOf(devBroadcastDeviceInterface);
                // dbcc_size tells the system how large the filter structure is.
                devBroadcastDeviceInterface.dbcc_size = (uint)size;
                devBroadcastDeviceInterface.dbcc_devicetype = DeviceManagementApiDeclarations.DBT_DEVTYP_DEVICEINTERFACE;
                devBroadcastDeviceInterface.dbcc_reserved = 0;
                devBroadcastDeviceInterface.dbcc_classguid = classGuid;

                devBroadcastDeviceInterfaceBuffer = Marshal.AllocHGlobal(size);
                Marshal.StructureToPtr(devBroadcastDeviceInterface, devBroadcastDeviceInterfaceBuffer, true);

                // DEVICE_NOTIFY_WINDOW_HANDLE marks the first argument as a window handle, so
                // broadcasts arrive as window messages that GetNotifyMessageDeviceName can decode.
                deviceNotificationHandle =
                    DeviceManagementApiDeclarations.RegisterDeviceNotification(formHandle, devBroadcastDeviceInterfaceBuffer,
                    DeviceManagementApiDeclarations.DEVICE_NOTIFY_WINDOW_HANDLE
                    );

                if (deviceNotificationHandle == IntPtr.Zero)
                    throw APIException.Win32("Failed to register device notification");

                Marshal.PtrToStructure(devBroadcastDeviceInterfaceBuffer, devBroadcastDeviceInterface);
            }
            finally
            {
                if (devBroadcastDeviceInterfaceBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(devBroadcastDeviceInterfaceBuffer);
            }
        }

        /// <summary>
        /// Ends a registration made by RegisterForDeviceNotifications, and throws if the system
        /// refuses the handle.
        /// </summary>
        public static void UnregisterDeviceNotifications(IntPtr deviceNotificationHandle)
        {
            if (!DeviceManagementApiDeclarations.UnregisterDeviceNotification(deviceNotificationHandle))
                throw APIException.Win32("Failed to unregister device notification");
        }
    }
}
