/*
 * Callback signature for USB events, receiving the sender and a USBEvent argument.
 */
namespace MadWizard.WinUSBNet
{
    internal delegate void USBEventHandler(object sender, USBEvent e);
}
