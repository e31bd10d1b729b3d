/*
 * Writes the commands that store, recall and delete label formats into the queue buffer of the
 * PPLZ object given to the constructor. Each method logs its arguments when LogFile is enabled,
 * then appends one or two CRLF-terminated command lines. The methods that take a name first check
 * it with PPLZ_InternalFun.__IsObjectName and the storage value with Enum.IsDefined, and throw
 * BarcodePrinterIllegalArgumentException before anything is written. StoreFormatStart opens a ^DF
 * definition that the commands buffered after it fill, and StoreFormatEnd closes it, so the two
 * are called as a pair around the format content.
 */
using System;

using BarcodePrinter_API.Util;

namespace  BarcodePrinter_API.Emulation.PPLZ
{
    /// <summary>
    /// 
    /// PPLZ_Format utility method implement
    /// 
    /// The PPLZ_Format utility issues PPLZ printer emulation format management commands
    /// to the buffer of the parent PPLZ object.
    /// 
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
    public class PPLZ_FormatUtil
    {
        #region Internal_Fields

        // parent PPLZ object instance referrence
        private PPLZ parent;

        #endregion

        #region Constructors_and_Destructors

        /// <summary>
        /// Keeps the PPLZ object whose queueBuf receives every command built here. A null argument
        /// is still logged as "(NULL)" and then rejected, so no instance ever holds a null parent.
        /// </summary>
        public PPLZ_FormatUtil(PPLZ emulation)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_FormatUtil.PPLZ_FormatUtil()\r\n";

                LogData += "\temulation : ";
                if (emulation == null)
                {
                    LogData += "(NULL)";
                }
                else
                {
                    LogData += emulation.ToString();
                }
                LogData += "\r\n";

                LogFile.Append(LogData);
            }

            if (emulation == null)
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            this.parent = emulation;
        }

        #endregion

        #region Public_Methods

        /// <summary>
        /// 
        /// store format start
        /// </summary>
        public void StoreFormatStart(PPLZStorage storageType, string name)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_FormatUtil.StoreFormatStart()\r\n";

                LogData += "\tstorageType: " + storageType.ToString() + "\r\n";
                LogData += "\tname: " + (String.IsNullOrEmpty(name) ? "(NULL)" : name) + "\r\n";

                LogFile.Append(LogData);
            }

            // The name and the storage value must both pass, or nothing reaches the buffer.
            // Enum.IsDefined also rejects integers cast to PPLZStorage that match no declared
            // member.
            if (!PPLZ_InternalFun.__IsObjectName(name) ||
                    !Enum.IsDefined(typeof(PPLZStorage), storageType))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Convert.ToChar turns the enum's underlying value into the character placed before
            // the colon, so the PPLZStorage values act as character codes. The name gets a fixed
            // ".ZPL" extension, which DeleteStoreFormat and PrintStoreFormat add in the same way
            // to reach the same object.
            string out_str = "^DF" + Convert.ToChar(storageType) + ":" + name + ".ZPL\r\n";
            Out.CopyToBuffer(out_str, parent.queueBuf);
        }

        /// <summary>
        /// 
        /// store format end
        /// </summary>
        public void StoreFormatEnd()
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_FormatUtil.StoreFormatEnd()\r\n";

                LogFile.Append(LogData);
            }

            // ^XZ ends the label that holds the ^DF definition. It must come before ^XA, so that
            // the commands buffered after this call go into a new label and not into the stored
            // format.
            string out_str = "^XZ\r\n";
            Out.CopyToBuffer(out_str, parent.queueBuf);

            out_str = "^XA\r\n";
            Out.CopyToBuffer(out_str, parent.queueBuf);
        }

        /// <summary>
        /// 
        /// delete format
        /// </summary>
        public void DeleteStoreFormat(PPLZStorage storageType, string name)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_FormatUtil.DeleteStoreFormat()\r\n";

                LogData += "\tstorageType: " + storageType.ToString() + "\r\n";
                LogData += "\tname: " + (String.IsNullOrEmpty(name) ? "(NULL)" : name) + "\r\n";

                LogFile.Append(LogData);
            }

            // Unlike the store and print checks, this passes true as a second argument to
            // __IsObjectName, the same way DeleteStoreGraphic does.
            if (!PPLZ_InternalFun.__IsObjectName(name, true) ||
                    !Enum.IsDefined(typeof(PPLZStorage), storageType))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            string out_str = "^ID" + Convert.ToChar(storageType) + ":" + name + ".ZPL\r\n";
            Out.CopyToBuffer(out_str, parent.queueBuf);
        }

        /// <summary>
        /// 
        /// print stored form
        /// </summary>
        public void PrintStoreFormat(PPLZStorage storageType, string name)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_FormatUtil.PrintStoreFormat()\r\n";

                LogData += "\tstorageType: " + storageType.ToString() + "\r\n";
                LogData += "\tname: " + (String.IsNullOrEmpty(name) ? "(NULL)" : name) + "\r\n";

                LogFile.Append(LogData);
            }

            if (!PPLZ_InternalFun.__IsObjectName(name) ||
                    !Enum.IsDefined(typeof(PPLZStorage), storageType))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Recalls the format stored under the same storage character and name.ZPL that
            // StoreFormatStart used.
            string out_str = "^XF" + Convert.ToChar(storageType) + ":" + name + ".ZPL\r\n";
            Out.CopyToBuffer(out_str, parent.queueBuf);
        }

        #endregion
    }
}
