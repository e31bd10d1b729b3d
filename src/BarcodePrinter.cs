using System.Runtime.InteropServices;
using BarcodePrinter_API.Comm;

namespace BarcodePrinter_API
{
    /// <summary>
    /// The printer an emulation is bound to through IEmulation.Parent. The emulation's PrintOut
    /// writes its queued commands to Connection, which the caller opens and closes.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class BarcodePrinter
    {
        public IPrinterConnection Connection { get; set; }
    }
}
