/*
 * Empty internal class whose only member is a no-argument constructor.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{

internal class NamespaceDoc {
	public NamespaceDoc() {
	}
}

}
