/*
 * Plain value holder for one USB device's path, descriptive strings and vendor and product IDs.
 */
namespace MadWizard.WinUSBNet.API
{
    internal struct DeviceDetails
    {
        public string DevicePath;
        public string Manufacturer;
        public string DeviceDescription;

        public ushort VID;
        public ushort PID;
    }
}
