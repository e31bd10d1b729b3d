/*
 * Declares the Win32 constants, structures and entry points used to enumerate device setup classes
 * and interfaces, read device properties and register for device-arrival notifications. Callers
 * follow the SetupAPI pattern: get a device information set and enumerate its members by
 * increasing index until ERROR_NO_MORE_ITEMS. Each property is queried twice, first for its size
 * and then into a buffer, and the set is destroyed at the end. Every import sets SetLastError, so
 * Marshal.GetLastWin32Error is meaningful right after a failed call.
 */
using System;
using System.Runtime.InteropServices;

namespace BarcodePrinter_API.Comm
{
    /// <summary>
    /// Entry points of setupapi.dll and user32.dll used by DeviceManagement and EnumPort. The
    /// Unicode entry points are used, so paths and properties come back as UTF-16.
    /// </summary>
    internal static class DeviceManagementApiDeclarations
    {
        #region Constants

        /// <summary>
        /// A size query returns false with this error and fills RequiredSize; callers treat it as
        /// the expected outcome, not as a failure.
        /// </summary>
        internal const int ERROR_INSUFFICIENT_BUFFER = 122;
        /// <summary>
        /// Returned by the enumeration functions once MemberIndex passes the last member; EnumPort
        /// ends its loop on it.
        /// </summary>
        internal const int ERROR_NO_MORE_ITEMS = 259;

        /// <summary>
        /// Limits the set to devices currently present.
        /// </summary>
        internal const uint DIGCF_PRESENT = 0x00000002;
        /// <summary>
        /// Makes SetupDiGetClassDevs read the GUID as a device interface class rather than a setup
        /// class.
        /// </summary>
        internal const uint DIGCF_DEVICEINTERFACE = 0x00000010;

        /// <summary>
        /// SPDRP_ codes name the registry property to read with SetupDiGetDeviceRegistryProperty.
        /// </summary>
        internal const uint SPDRP_DEVICEDESC = 0x00000000;
        internal const uint SPDRP_HARDWAREID = 0x00000001;
        internal const uint SPDRP_SERVICE = 0x00000004;
        internal const uint SPDRP_MFG = 0x0000000B;
        internal const uint SPDRP_FRIENDLYNAME = 0x0000000C;
        internal const uint SPDRP_LOCATION_INFORMATION = 0x0000000D;

        /// <summary>
        /// Registry data types reported in PropertyRegDataType. REG_MULTI_SZ holds null-terminated
        /// strings followed by one extra null.
        /// </summary>
        internal const uint REG_SZ = 1;
        internal const uint REG_MULTI_SZ = 7;

        /// <summary>
        /// Filter type for RegisterDeviceNotification, written to dbcc_devicetype.
        /// </summary>
        internal const uint DBT_DEVTYP_DEVICEINTERFACE = 5;
        /// <summary>
        /// Tells RegisterDeviceNotification that hRecipient is a window handle, so notifications
        /// arrive as window messages.
        /// </summary>
        internal const uint DEVICE_NOTIFY_WINDOW_HANDLE = 0;

        /// <summary>
        /// SetupDiGetClassDevs returns this value, not zero, on failure.
        /// </summary>
        internal static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        #endregion

        #region Structures

        /// <summary>
        /// cbSize must be set to Marshal.SizeOf of the struct before each call. Reserved is
        /// pointer-sized, so the size differs between 32- and 64-bit processes and must not be
        /// hard-coded.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SP_DEVICE_INTERFACE_DATA
        {
            public UInt32 cbSize;
            public Guid InterfaceClassGuid;
            public UInt32 Flags;
            public IntPtr Reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct SP_DEVINFO_DATA
        {
            public UInt32 cbSize;
            public Guid ClassGuid;
            /// <summary>
            /// Device-instance handle of the member. cbSize above follows the same sizing rule as
            /// SP_DEVICE_INTERFACE_DATA.
            /// </summary>
            public UInt32 DevInst;
            public IntPtr Reserved;
        }

        /// <summary>
        /// Names a unified device property as a property-set GUID plus an index within that set.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct DEVPROPKEY
        {
            public Guid fmtid;
            public UInt32 pid;
        }

        /// <summary>
        /// {540b947e-8b40-45bc-a8a2-6a0b894cbda2}, 4: the description the device reports on its bus.
        /// </summary>
        internal static readonly DEVPROPKEY DEVPKEY_Device_BusReportedDeviceDesc = new DEVPROPKEY
        {
            fmtid = new Guid("540b947e-8b40-45bc-a8a2-6a0b894cbda2"),
            pid = 4
        };

        /// <summary>
        /// Common header at the start of every device-broadcast message; dbch_devicetype tells
        /// which larger layout follows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class DEV_BROADCAST_HDR
        {
            public UInt32 dbch_size;
            public UInt32 dbch_devicetype;
            public UInt32 dbch_reserved;
        }

        /// <summary>
        /// The fixed part of the notification filter; the name is a single UTF-16 character here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class DEV_BROADCAST_DEVICEINTERFACE
        {
            /// <summary>
            /// Must hold the size of the whole filter before it is marshaled for
            /// RegisterDeviceNotification.
            /// </summary>
            public UInt32 dbcc_size;
            public UInt32 dbcc_devicetype;
            public UInt32 dbcc_reserved;
            public Guid dbcc_classguid;
            /// <summary>
            /// Leaves room only for a terminating null, so the filter carries no name.
            /// </summary>
            public Int16 dbcc_name;
        }

        /// <summary>
        /// The same layout with room for the device path as raw UTF-16 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class DEV_BROADCAST_DEVICEINTERFACE_1
        {
            public UInt32 dbcc_size;
            public UInt32 dbcc_devicetype;
            public UInt32 dbcc_reserved;
            public Guid dbcc_classguid;
            /// <summary>
            /// The 512 bytes hold at most 256 UTF-16 characters, terminator included.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public byte[] dbcc_name;
        }

        #endregion

        #region setupapi.dll

        /// <summary>
        /// A null Enumerator takes devices from every enumerator. The returned set must be freed
        /// with SetupDiDestroyDeviceInfoList.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevsW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr SetupDiGetClassDevs(
            ref Guid ClassGuid,
            string Enumerator,
            IntPtr hwndParent,
            uint Flags);

        /// <summary>
        /// Fills DeviceInfoData for member MemberIndex, counting from 0. A false return with
        /// ERROR_NO_MORE_ITEMS marks the end of the set.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInfo", SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInfo(
            IntPtr DeviceInfoSet,
            uint MemberIndex,
            ref SP_DEVINFO_DATA DeviceInfoData);

        /// <summary>
        /// Passing IntPtr.Zero for DeviceInfoData enumerates the interfaces of every device in the
        /// set, not of one device.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInterfaces", SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInterfaces(
            IntPtr DeviceInfoSet,
            IntPtr DeviceInfoData,
            ref Guid InterfaceClassGuid,
            uint MemberIndex,
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);

        /// <summary>
        /// The IntPtr overload sizes the buffer; the ref overload also fills DeviceInfoData.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetailW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(
            IntPtr DeviceInfoSet,
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,
            IntPtr DeviceInterfaceDetailData,
            uint DeviceInterfaceDetailDataSize,
            ref uint RequiredSize,
            IntPtr DeviceInfoData);

        /// <summary>
        /// Called a second time with a buffer of RequiredSize bytes. That buffer begins with a
        /// cbSize field the caller writes, followed by the UTF-16 device path.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetailW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceInterfaceDetail(
            IntPtr DeviceInfoSet,
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,
            IntPtr DeviceInterfaceDetailData,
            uint DeviceInterfaceDetailDataSize,
            ref uint RequiredSize,
            ref SP_DEVINFO_DATA DeviceInfoData);

        /// <summary>
        /// Reads a property by DEVPROPKEY. The IntPtr overload with size 0 yields RequiredSize in
        /// bytes, and Flags must be 0.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDevicePropertyW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceProperty(
            IntPtr DeviceInfoSet,
            ref SP_DEVINFO_DATA DeviceInfoData,
            DEVPROPKEY PropertyKey,
            out uint PropertyType,
            IntPtr PropertyBuffer,
            uint PropertyBufferSize,
            out uint RequiredSize,
            uint Flags);

        /// <summary>
        /// Fills a managed byte array of PropertyBufferSize bytes; string properties come back as
        /// UTF-16 with a null terminator.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDevicePropertyW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceProperty(
            IntPtr DeviceInfoSet,
            ref SP_DEVINFO_DATA DeviceInfoData,
            DEVPROPKEY PropertyKey,
            out uint PropertyType,
            byte[] PropertyBuffer,
            uint PropertyBufferSize,
            out uint RequiredSize,
            uint Flags);

        /// <summary>
        /// The same two-step size-then-read pattern, for SPDRP_ properties.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceRegistryPropertyW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceRegistryProperty(
            IntPtr DeviceInfoSet,
            ref SP_DEVINFO_DATA DeviceInfoData,
            uint Property,
            out uint PropertyRegDataType,
            IntPtr PropertyBuffer,
            uint PropertyBufferSize,
            out uint RequiredSize);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceRegistryPropertyW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetupDiGetDeviceRegistryProperty(
            IntPtr DeviceInfoSet,
            ref SP_DEVINFO_DATA DeviceInfoData,
            uint Property,
            out uint PropertyRegDataType,
            byte[] PropertyBuffer,
            uint PropertyBufferSize,
            out uint RequiredSize);

        /// <summary>
        /// Creates an empty set. IntPtr.Zero for ClassGuid places no class restriction, so the set
        /// can take an interface opened by path.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiCreateDeviceInfoList", SetLastError = true)]
        internal static extern IntPtr SetupDiCreateDeviceInfoList(
            IntPtr ClassGuid,
            IntPtr hwndParent);

        /// <summary>
        /// Adds the interface named by DevicePath to the set and fills DeviceInterfaceData, so a
        /// known path can be queried without enumerating.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiOpenDeviceInterfaceW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetupDiOpenDeviceInterface(
            IntPtr DeviceInfoSet,
            string DevicePath,
            uint OpenFlags,
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);

        /// <summary>
        /// Frees a set from SetupDiGetClassDevs or SetupDiCreateDeviceInfoList; call it once per
        /// set, after the set's last use.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList", SetLastError = true)]
        internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        #endregion

        #region user32.dll

        /// <summary>
        /// NotificationFilter points to a marshaled DEV_BROADCAST_DEVICEINTERFACE. The result is
        /// zero on failure; otherwise it must later be passed to UnregisterDeviceNotification.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RegisterDeviceNotificationW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr RegisterDeviceNotification(
            IntPtr hRecipient,
            IntPtr NotificationFilter,
            uint Flags);

        [DllImport("user32.dll", EntryPoint = "UnregisterDeviceNotification", SetLastError = true)]
        internal static extern bool UnregisterDeviceNotification(IntPtr Handle);

        #endregion
    }
}
