namespace BarcodePrinter_API.Comm
{
    /// <summary>
    /// Summary description for comm.
    /// </summary>
    class NamespaceDoc
    {
        /// <summary>
        /// Summary description for NamespaceDoc.
        /// </summary>
        public NamespaceDoc()
        {
        }
    }
}
