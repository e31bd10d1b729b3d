using System;
using System.IO;
using System.Text;

namespace BarcodePrinter_API.Util
{
    /// <summary>
    /// The call log. While Enabled, every public call of the emulations writes its name and
    /// arguments here, and the data bytes it sends; each Append adds to the end of FilePath.
    /// </summary>
    public static class LogFile
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// Off by default.
        /// </summary>
        public static bool Enabled { get; set; }

        /// <summary>
        /// A relative path is taken from the working directory.
        /// </summary>
        public static string FilePath { get; set; } = "BarcodePrinter_API.log";

        public static void Append(string text)
        {
            if (String.IsNullOrEmpty(text))
                return;

            byte[] data = Encoding.UTF8.GetBytes(text);
            Append(data, 0, data.Length);
        }

        /// <summary>
        /// The bytes are written as they are, so the log holds exactly what is sent.
        /// </summary>
        public static void Append(byte[] data, int offset, int count)
        {
            lock (fileLock)
            {
                using (FileStream fs = new FileStream(FilePath, FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    fs.Write(data, offset, count);
                }
            }
        }
    }
}
