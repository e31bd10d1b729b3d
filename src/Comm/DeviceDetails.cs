using System.Management;

namespace BarcodePrinter_API.Comm {
    /// <summary>
    /// Device Details - properties of a specific device & driver.
    /// </summary>
    class DeviceDetails {
        /// <summary>
        /// Manufacturer - provided by driver
        /// </summary>
        public string Manufacturer;

        /// <summary>
        /// Device / kernel service name
        /// </summary>
        public string DeviceService;

        /// <summary>
        /// Device description
        /// </summary>
        public string DeviceDescription;

        /// <summary>
        /// Device Path - uniquely identifies the device name
        /// </summary>
        public string DevicePath;

        /// <summary>
        /// A human-readable Model Name
        /// </summary>
        public string ModelName;

        /// <summary>
        /// Hardware ID - includes VID and PID
        /// </summary>
        public string HardwareID;

        /// <summary>
        /// USB vendor ID
        /// </summary>
        public ushort VID;

        /// <summary>
        /// USB product ID
        /// </summary>
        public ushort PID;
    }
}
