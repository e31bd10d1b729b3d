/*
 * Contract for a printer emulation: a settable parent printer, PrintOut and ToString.
 */
namespace BarcodePrinter_API.Emulation
{
    public interface IEmulation
    {
        BarcodePrinter Parent { get; set; }

        void PrintOut();
        string ToString();
    }
}
