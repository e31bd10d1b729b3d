/*
 * Native-layout pipe descriptor for WinUSB interop calls.
 */
using System.Runtime.InteropServices;

namespace MadWizard.WinUSBNet.API
{
    /// <summary>
    /// With Pack = 1 the fields take 4 + 1 + 2 + 1 = 8 bytes, which matches Size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8, Pack = 1)]
    internal struct WINUSB_PIPE_INFORMATION
    {
        public USBD_PIPE_TYPE PipeType;
        public byte PipeId;
        public ushort MaximumPacketSize;
        public byte Interval;
    }
}
