/*
 * Kinds of USB device notification: a device appearing or being removed.
 */
namespace MadWizard.WinUSBNet
{
    internal enum USBEventType
    {
        DeviceArrival,
        DeviceRemoval
    }
}
