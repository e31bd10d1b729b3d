/*
 * Builds text commands that store, print and delete label forms and that declare form variables
 * and counters, and appends each one to the owning emulation's queue buffer instead of sending it.
 * Each public method first logs its arguments when the log file is enabled. Most methods then
 * validate their input and throw BarcodePrinterIllegalArgumentException before anything is queued,
 * so a rejected call leaves the queue unchanged. A form is recorded by calling StoreFormStart,
 * then queuing its content and its variable or counter declarations, then calling StoreFormEnd.
 * The class keeps no state, so it does not enforce that pairing.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;


using BarcodePrinter_API.Util;

namespace BarcodePrinter_API.Emulation.PPLB
{
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class PPLB_FormUtil
    {
        /// <summary>
        /// Emulation whose queueBuf collects every command this class builds; it is set once in the
        /// constructor and is non-null after construction succeeds.
        /// </summary>
        private PPLB parent;

        public PPLB_FormUtil(PPLB emulation)
        {
            // Logging runs before the null check, so a rejected null argument is still recorded.
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_FormUtil.PPLB_FormUtil()\r\n";
                message += "\temulation : ";
                if (null == emulation)
                {
                    message += "(NULL)";
                }
                else
                {
                    message += emulation.ToString();
                }
                message += "\r\n";
                LogFile.Append(message);
            }

            if (null == emulation)
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            this.parent = emulation;
        }

        public void StoreFormStart(string name)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_FormUtil.StoreFormStart()\r\n";
                message += "\tname: " + (String.IsNullOrEmpty(name) ? "(NULL)" : name) + "\r\n";
                LogFile.Append(message);
            }

            // This uses the one-argument name check, which has no '*' option, unlike the check in
            // DeleteStoreForm.
            if (!PPLB_InternalFun.__IsObjectName(name))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Example: name LBL1 queues FS"LBL1" followed by CRLF.
            string buffer = "FS\"" + name + "\"\r\n";
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
        }

        public void StoreFormEnd()
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_FormUtil.StoreFormEnd()\r\n";
                LogFile.Append(message);
            }

            string buffer = "FE\r\n";
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
        }

        public void DeleteStoreForm(string name)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_FormUtil.DeleteStoreForm()\r\n";
                message += "\tname: " + (String.IsNullOrEmpty(name) ? "(NULL)" : name) + "\r\n";
                LogFile.Append(message);
            }

            // Passing true lets '*' appear in the name, so a wildcard such as "*" passes here but
            // fails in StoreFormStart and PrintStoreForm.
            if (!PPLB_InternalFun.__IsObjectName(name, true))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            string buffer = "FK\"" + name + "\"\r\n";
            // String != compares by value. For any name other than exactly "*", the command text
            // is appended to itself, so the same FK line is queued twice in one CopyToBuffer call.
            if ("*" != name)
            {
                buffer += buffer;
            }
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
        }

        public void PrintStoreForm(string name)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_FormUtil.PrintStoreForm()\r\n";
                message += "\tname: " + (String.IsNullOrEmpty(name) ? "(NULL)" : name) + "\r\n";
                LogFile.Append(message);
            }

            if (!PPLB_InternalFun.__IsObjectName(name))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            string buffer = "FR\"" + name + "\"\r\n";
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
        }

        public void SetVariable(string name, int maxNumber, PPLBFieldJustification fieldJustify, string prompt)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_FormUtil.SetVariable()\r\n";
                message += "\tname: " + (String.IsNullOrEmpty(name) ? "(NULL)" : name) + "\r\n";
                message += "\tmaxNumber: " + maxNumber.ToString() + "\r\n";
                message += "\tfieldJustify: " + fieldJustify.ToString() + "\r\n";
                message += "\tprompt: " + (String.IsNullOrEmpty(prompt) ? "(NULL)" : prompt) + "\r\n";
                LogFile.Append(message);
            }

            // A variable name passes only as 'V' followed by at most two digits. maxNumber must be
            // 1 to 99. Enum.IsDefined rejects integers cast to PPLBFieldJustification that name no
            // member.
            if (!PPLB_InternalFun.__IsVariableName(name) || 1 > maxNumber || 99 < maxNumber
                || !Enum.IsDefined(typeof(PPLBFieldJustification), fieldJustify))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Convert.ToChar writes the enum's underlying value as one character. Example: V00
            // with maxNumber 10 and prompt Name gives V00,10,c,"Name" plus CRLF, where c is that
            // character. The prompt is not validated, so a null prompt gives empty quotes.
            string buffer = name + "," + maxNumber.ToString() + "," + Convert.ToChar(fieldJustify).ToString() + ",";
            buffer += "\"" + prompt + "\"\r\n";
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
        }

        public void SetCounter(string name, int maxNumber, PPLBFieldJustification fieldJustify, int step, string prompt)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_FormUtil.SetCounter()\r\n";
                message += "\tname: " + (String.IsNullOrEmpty(name) ? "(NULL)" : name) + "\r\n";
                message += "\tmaxNumber: " + maxNumber.ToString() + "\r\n";
                message += "\tfieldJustify: " + fieldJustify.ToString() + "\r\n";
                message += "\tstep: " + step.ToString() + "\r\n";
                message += "\tprompt: " + (String.IsNullOrEmpty(prompt) ? "(NULL)" : prompt) + "\r\n";
                LogFile.Append(message);
            }

            // Counter names allow only 'C' plus at most one digit, and maxNumber is capped at 29
            // rather than the 99 allowed for variables.
            if (!PPLB_InternalFun.__IsCounterName(name) || 1 > maxNumber || 29 < maxNumber
            || !Enum.IsDefined(typeof(PPLBFieldJustification), fieldJustify))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            string buffer = name + "," + maxNumber.ToString() + "," + Convert.ToChar(fieldJustify).ToString() + ",";
            // A non-negative step gets an explicit '+'; a negative step already carries '-' from
            // ToString. So step 1 gives +1, step 0 gives +0 and step -5 gives -5.
            if (0 <= step)
                buffer += "+";
            buffer += step.ToString() + ",\"" + prompt + "\"\r\n";
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
        }

        public void SetDownloadVariable(byte[] data)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_FormUtil.SetDownloadVariable()\r\n";
                message += "\tdata: ";
                if (null == data)
                {
                    message += "(NULL)";
                    LogFile.Append(message);
                }
                else
                {
                    LogFile.Append(message);
                    LogFile.Append(data, 0, data.Length);
                }
                message = "\r\n";
                LogFile.Append(message);
            }

            // Three writes queue a '?' line, then the raw bytes exactly as given, then CRLF.
            // Nothing converts or checks the bytes in between.
            BarcodePrinter_API.Util.Out.CopyToBuffer("?\r\n", parent.queueBuf);
            BarcodePrinter_API.Util.Out.CopyToBuffer(data, 0, data.Length, parent.queueBuf);
            BarcodePrinter_API.Util.Out.CopyToBuffer("\r\n", parent.queueBuf);
        }
    }
}
