/*
 * USB endpoint transfer types, numbered 0 to 3 as in the USB standard.
 */
namespace MadWizard.WinUSBNet.API
{
    internal enum USBD_PIPE_TYPE
    {
        UsbdPipeTypeControl = 0,
        UsbdPipeTypeIsochronous = 1,
        UsbdPipeTypeBulk = 2,
        UsbdPipeTypeInterrupt = 3
    }
}
