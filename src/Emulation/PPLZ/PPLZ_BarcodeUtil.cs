/*
 * Builds caret-prefixed printer commands for one-dimensional barcodes, MaxiCode, QR Code, PDF417,
 * MicroPDF417, Aztec, RSS and Data Matrix fields, and appends them to the queue buffer of the
 * owning PPLZ emulation. Every public method follows the same path: it logs its arguments when
 * logging is on, checks ranges and enum values, builds the field header (^FO, optional ^BY, the
 * symbology command, ^FD) as one string, then writes that header, the field data and a closing
 * ^SF/^FS line in that order through Out.CopyToBuffer. The parent emulation is the only shared
 * state; it is set once in the constructor, and its queueBuf receives every write. In every method
 * all argument checks run before the first write, so a call rejected with
 * BarcodePrinterIllegalArgumentException adds nothing to the queue.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization; //cultureinfo
using BarcodePrinter_API.Util; //charcheck

namespace BarcodePrinter_API
{
    namespace Emulation
    {
        namespace PPLZ
        {
            /// <summary>
            /// AutoDispatch gives COM clients only a late-bound IDispatch interface for this class,
            /// so they reach its members by name rather than through a typed class interface.
            /// </summary>
            [ClassInterface(ClassInterfaceType.AutoDispatch)] //create automatically IDispatch only for external use
            public class PPLZ_BarcodeUtil
            {
                /// <summary>
                /// This is the emulation whose queueBuf every print method appends to. The
                /// constructor refuses null, so it is set for the whole life of the object.
                /// </summary>
                private PPLZ parent;

                /// <summary>
                /// The constructor logs first and checks second, so a null emulation is still
                /// written to the log as "(NULL)" before the exception is thrown.
                /// </summary>
                public PPLZ_BarcodeUtil(PPLZ emulation)
                {
                    if (BarcodePrinter_API.Util.LogFile.Enabled)
                    {
                        string __info;
                        __info = "PPLZ.PPLZ_BarcodeUtil.PPLZ_BarcodeUtil()\r\n";
                        __info += "\temulation : ";
                        if (null == emulation) __info += "(NULL)"; else __info += emulation.ToString();
                        __info += "\r\n";
                        BarcodePrinter_API.Util.LogFile.Append(__info);
                    }

                    if (null == emulation)
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    // Later calls read parent.queueBuf through this reference. Nothing in this
                    // class reassigns it.
                    parent = emulation; //link to parent object
                }

                //************************************************************************************
                //
                //                                  private methods
                //
                //************************************************************************************
                //
                // function to check CWh parameter

                internal bool __wide2narrow_ratio(float ratio)
                {
                    return true;
                }

                //************************************************************************************
                //
                //                                  public methods
                //
                //************************************************************************************
                //command "^Bs"

                [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<保留>")]
                public void PrintOneDBarcode(Int32 x, Int32 y, PPLZOrient orient, Int32 narrow, Int32 wide,
                                              Int32 height, PPLZBarCodeType type, Int32 increase, Byte[] data,
                                              char p1, char p2, char p3, char p4, char p5)
                {
                    // Logging runs before any validation, so calls that are later rejected are
                    // still recorded. The data bytes go through a separate Append overload, which
                    // places the raw bytes between the text pieces.
                    if (BarcodePrinter_API.Util.LogFile.Enabled)
                    {
                        string __info;
                        __info = "PPLZ.PPLZ_BarcodeUtil.PrintOneDBarcode()\r\n";
                        __info += "\tx: " + x.ToString() + "\r\n";
                        __info += "\ty: " + y.ToString() + "\r\n";
                        __info += "\torient: " + orient.ToString() + "\r\n";
                        __info += "\tnarrow: " + narrow.ToString() + "\r\n";
                        __info += "\twide: " + wide.ToString() + "\r\n";
                        __info += "\theight: " + height.ToString() + "\r\n";
                        __info += "\ttype: " + type.ToString() + "\r\n";
                        __info += "\tincrease: " + increase.ToString() + "\r\n";
                        __info += "\tdata: ";
                        if (null == data)
                        {
                            __info += "(NULL)";
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                        }
                        else
                        {
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                            BarcodePrinter_API.Util.LogFile.Append(data, 0, data.Length);
                        }
                        // Starts a fresh text chunk with a line break to end the data line written
                        // as raw bytes just before it.
                        __info = "\r\n";
                        __info += "\tp1: " + p1.ToString() + "\r\n";
                        __info += "\tp2: " + p2.ToString() + "\r\n";
                        __info += "\tp3: " + p3.ToString() + "\r\n";
                        __info += "\tp4: " + p4.ToString() + "\r\n";
                        __info += "\tp5: " + p5.ToString() + "\r\n";
                        BarcodePrinter_API.Util.LogFile.Append(__info);
                    }

                    // x and y must lie in 0..PPLZ.MAX_LABEL_WH and narrow in 1..10, and data must
                    // be non-null and non-empty. The null test comes before data.Length in this ||
                    // chain, so a null array is rejected without being dereferenced.
                    if (x < 0 || x > PPLZ.MAX_LABEL_WH || y < 0 || y > PPLZ.MAX_LABEL_WH || narrow < 1 || narrow > 10 || null == data || 0 == data.Length)
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 
                    // Enum.IsDefined rejects integers cast to the enum that match no named member.
                    // Without this check, Convert.ToChar(orient) could put an arbitrary character
                    // into the command.
                    if (!Enum.IsDefined(typeof(PPLZOrient), orient))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    // The ratio is found before the type is checked because several symbologies
                    // pass it to __wide2narrow_ratio. narrow is at least 1 here, so there is no
                    // division by zero; for example wide 5 and narrow 2 give 2.5, written as "2.5"
                    // in ^BY.
                    float __cwh = (float)wide / (float)narrow;
                    // Like the orientation check, this stops an undefined cast value before its
                    // number is turned into the command character.
                    if (!Enum.IsDefined(typeof(PPLZBarCodeType), type))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    // The enum's numeric value is converted to the character that follows ^B. The
                    // height rule and the switch below both branch on this character, not on the
                    // enum member.
                    char __type = Convert.ToChar(type);
                    // Types 'U' and '5' accept heights 1..9999; every other type is limited to
                    // 1..PPLZ.MAX_LABEL_WH.
                    if ('U' == __type || '5' == __type)
                    {
                        if (height < 1 || height > 9999)
                            throw new BarcodePrinterIllegalArgumentException(); //force exit 
                    }
                    else
                    {
                        if (height < 1 || height > PPLZ.MAX_LABEL_WH)
                            throw new BarcodePrinterIllegalArgumentException(); //force exit 
                    }

                    // The flags are upper-cased before any check, so 'y' passes as 'Y' and goes
                    // into the command as 'Y'. The invariant culture keeps this mapping the same
                    // under every thread culture.
                    p1 = Char.ToUpper(p1, CultureInfo.InvariantCulture);
                    p2 = Char.ToUpper(p2, CultureInfo.InvariantCulture);
                    p3 = Char.ToUpper(p3, CultureInfo.InvariantCulture);
                    p4 = Char.ToUpper(p4, CultureInfo.InvariantCulture);
                    p5 = Char.ToUpper(p5, CultureInfo.InvariantCulture);

                    // The whole header is collected in this string and buffered only after the
                    // switch has validated the flags for the chosen type.
                    string __cmd;

                    //s: ^BY default value (2,3,15)
                    //move ^FS to after Send the Data field data command (^FD)
                    __cmd = "^FO" + x.ToString() + "," + y.ToString(); //format : ^FOx,y
                    // Only narrow goes in unchanged; the ratio is formatted with one decimal and a
                    // '.' separator under any culture, so wide 7 with narrow 3 gives 2.333,
                    // written as "2.3", and wide 20 with narrow 10 gives "2.0".
                    __cmd += "^BY" + narrow.ToString() + "," + __cwh.ToString("0.0", CultureInfo.InvariantCulture); //format : ^BYn(w)n(r),b

                    // For type character '3' this appends "^B3", then the orientation character,
                    // then a comma. The per-type parameters follow directly after it.
                    __cmd += "^B" + __type.ToString() + Convert.ToChar(orient).ToString() + ","; //format : ^Bt,o,

                    // Each case group allows its own flag values and writes its own parameter
                    // order. Flags that a group does not use are neither checked nor written; for
                    // example, p4 and p5 are ignored by types '1', '3' and 'P'.
                    switch (__type)
                    {
                        case '1':
                        case '3':
                        case 'P':
                            {
                                // The nested ifs leave __err false only when the ratio check
                                // passes and p1, p2 and p3 are each 'Y' or 'N'. Every other path
                                // sets it true.
                                bool __err = false;
                                if (__wide2narrow_ratio(__cwh))
                                    if (p1 == 'Y' || p1 == 'N')
                                        if (p2 == 'Y' || p2 == 'N')
                                            if (p3 == 'Y' || p3 == 'N')
                                                __err = false;
                                            else
                                                __err = true;
                                        else
                                            __err = true;
                                    else
                                        __err = true;
                                else
                                    __err = true;

                                if (__err)
                                    throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                //execute
                                __cmd += p1.ToString() + "," + height.ToString() + "," + p2.ToString() + "," + p3.ToString(); //format : a,h,f,g                             
                                // This group writes p1 before the height, giving a,h,f,g; the next
                                // groups put the height first.
                                break;
                            }
                        case '2':
                        case '9':
                        case 'A':
                        case 'U':
                            {
                                // In this group only type '2' consults the ratio check. 'A', '9'
                                // and 'U' skip it.
                                if ('2' == __type)
                                    if (!__wide2narrow_ratio(__cwh))
                                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                // The same Y/N rule is applied to p1, p2 and p3, without any ratio
                                // test.
                                bool __err = false;
                                if (p1 == 'Y' || p1 == 'N')
                                    if (p2 == 'Y' || p2 == 'N')
                                        if (p3 == 'Y' || p3 == 'N')
                                            __err = false;
                                        else
                                            __err = true;
                                    else
                                        __err = true;
                                else
                                    __err = true;

                                if (__err)
                                    throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                //execute
                                __cmd += height.ToString() + "," + p1.ToString() + "," + p2.ToString() + "," + p3.ToString(); //format : h,f,g,e
                                // Output order is height followed by p1..p3, so height 50 with
                                // flags N,Y,N gives "50,N,Y,N".
                                break;
                            }
                        case '5':
                        case '8':
                        case 'E':
                        case 'I':
                        case 'J':
                        case 'S':
                            {
                                // In this group only 'I' and 'J' consult the ratio check.
                                if (('I' == __type || 'J' == __type))
                                    if (!__wide2narrow_ratio(__cwh))
                                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                // Only p1 and p2 are checked and written here; p3 is ignored for
                                // these six types.
                                if (!((p1 == 'Y' || p1 == 'N') && (p2 == 'Y' || p2 == 'N')))
                                    throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                //execute
                                __cmd += height.ToString() + "," + p1.ToString() + "," + p2.ToString(); //format : h,f,g
                                break;
                            }
                        case 'Z':
                            {
                                // For this type p3 is a mode character rather than a Y/N flag, and
                                // only '0', '1' or '3' are accepted.
                                if (!((p1 == 'Y' || p1 == 'N') && (p2 == 'Y' || p2 == 'N') && (p3 == '0' || p3 == '1' || p3 == '3')))
                                    throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                // When p3 is '3', data must be 20 to 31 bytes long inclusive: 19
                                // bytes is rejected and 31 is accepted.
                                if ('3' == p3)
                                    if (data.Length < 20 || data.Length > 31)
                                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                __cmd += height.ToString() + "," + p1.ToString() + "," + p2.ToString() + "," + p3.ToString(); //format : h,f,g,e
                                break;
                            }
                        case 'C':
                            {
                                // p4 must be 'N', 'U' or 'A' and is written as the fifth
                                // parameter.
                                if (!((p1 == 'Y' || p1 == 'N') && (p2 == 'Y' || p2 == 'N') && (p3 == 'Y' || p3 == 'N') && (p4 == 'N' || p4 == 'U' || p4 == 'A')))
                                    throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                __cmd += height.ToString() + "," + p1.ToString() + "," + p2.ToString() + "," + p3.ToString() + "," + p4.ToString(); //format : h,f,g,e,m
                                break;
                            }
                        case 'K':
                            {
                                if (!__wide2narrow_ratio(__cwh))
                                    throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                // p1 must be exactly 'N'. p4 and p5 are checked against the same
                                // eight characters, and p5 is used only by this type.
                                if (!(p1 == 'N' && (p2 == 'Y' || p2 == 'N') && (p3 == 'Y' || p3 == 'N') &&
                                       (p4 == 'A' || p4 == 'B' || p4 == 'C' || p4 == 'D' || p4 == '*' || p4 == 'N' || p4 == 'E' || p4 == 'T') &&
                                       (p5 == 'A' || p5 == 'B' || p5 == 'C' || p5 == 'D' || p5 == '*' || p5 == 'N' || p5 == 'E' || p5 == 'T')))
                                    throw new BarcodePrinterIllegalArgumentException(); //force exit

                                __cmd += p1.ToString() + "," + height.ToString() + "," + p2.ToString() + "," + p3.ToString() + "," + p4.ToString() + "," + p5.ToString(); //format : a,h,f,g,e,m
                                break;
                            }
                        case 'L':
                            {
                                if (!__wide2narrow_ratio(__cwh))
                                    throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                // Only p1 is checked and written, after the height.
                                if (!(p1 == 'Y' || p1 == 'N'))
                                    throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                __cmd += height.ToString() + "," + p1.ToString(); //format : h,f
                                break;
                            }
                        case 'M':
                            {
                                if (!__wide2narrow_ratio(__cwh))
                                    throw new BarcodePrinterIllegalArgumentException(); //force exit 

                                // p1 must be 'A' to 'D', followed by three Y/N flags. The command
                                // is extended inside the inner branch, so any failing flag throws
                                // before anything is added.
                                if (p1 == 'A' || p1 == 'B' || p1 == 'C' || p1 == 'D')
                                    if (((p2 == 'Y' || p2 == 'N') && (p3 == 'Y' || p3 == 'N') && (p4 == 'Y' || p4 == 'N')))
                                        __cmd += p1.ToString() + "," + height.ToString() + "," + p2.ToString() + "," + p3.ToString() + "," + p4.ToString(); //format : a,h,f,g,e
                                    else
                                        throw new BarcodePrinterIllegalArgumentException(); //force exit 
                                else
                                    throw new BarcodePrinterIllegalArgumentException(); //force exit 
                                break;
                            }
                        // This is reached when the type is a defined enum member whose character
                        // no case lists. It throws before anything has been buffered.
                        default:
                            throw new BarcodePrinterIllegalArgumentException(); //force exit 
                    }

                    //execute
                    __cmd += "^FD"; //format : ^FD
                    // The header, ending in ^FD, is written here, and the field data must follow
                    // it directly in the buffer. This is the first write of the call.
                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FD

                    // Code 128 data starting with ">9" is rewritten: the two marker bytes pass
                    // through and every later byte becomes a two-digit number. Bytes 0x20..0x5F
                    // map to 0..63, so 'A' (0x41) becomes "33"; every other byte gets 0x40 added,
                    // so 0x0D becomes "77". One-byte data such as ">" is sent as it is.
                    if ('C' == __type && (1 < data.Length && 0x3E == data[0] && 0x39 == data[1])) //if data start with ">9"
                    {
                        // i indexes data and ch holds the numeric value that is formatted for each
                        // byte.
                        int i, ch;
                        string __fieldData = "";

                        // The two marker bytes are cast to chars one by one and kept unchanged at
                        // the start of the field.
                        __fieldData += ((Char)data[0]).ToString();
                        __fieldData += ((Char)data[1]).ToString();
                        for (i = 2; i < data.Length; i++)
                        {
                            if (data[i] >= 0x20 && data[i] <= 0x5F)
                                ch = data[i] - 0x20;
                            else
                                ch = data[i] + 0x40;

                            // The "00" format pads single digits, so a space (0x20) maps to 0 and
                            // is written as "00".
                            __fieldData += ch.ToString("00", CultureInfo.InvariantCulture);
                        }
                        // The rewritten text replaces the raw data bytes; the raw copy in the else
                        // branch is skipped.
                        BarcodePrinter_API.Util.Out.CopyToBuffer(__fieldData, parent.queueBuf);
                    }
                    else
                        BarcodePrinter_API.Util.Out.CopyToBuffer(data, 0x00, data.Length, parent.queueBuf); //add data field

                    //execute
                    if (0 != increase)
                    {
                        string __mask, __step;
                        // PPLZ_InternalFun.__SFcommand works out the mask and step text for the
                        // serialization command from the field data and the increase.
                        PPLZ_InternalFun.__SFcommand(data, increase, out __mask, out __step);

                        // This code adds a minus sign before the step when increase is negative,
                        // so a call with increase -1 ends in ",-" plus the step and then ^FS. When
                        // increase is 0, ^SF is left out entirely.
                        __cmd = "^SF" + __mask + "," + ((increase < 0) ? "-" : "") + __step + "^FS\r\n";
                    }
                    else
                        __cmd = "^FS\r\n";

                    // Every field ends with ^FS and a CRLF, so each field takes one line in the
                    // buffer.
                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FS
                }

                //command ^BD
                public void PrintMaxiCode(Int32 x, Int32 y, PPLZMaxiCodeMode mode, Int32 service, Int32 country, string zipcode,
                                           Byte[] data, Int32 increase)
                {
                    // As in the other methods, logging comes before validation. Both a null
                    // zipcode and an empty one are logged as "(NULL)".
                    if (BarcodePrinter_API.Util.LogFile.Enabled)
                    {
                        string __info;
                        __info = "PPLZ.PPLZ_BarcodeUtil.PrintMaxiCode()\r\n";
                        __info += "\tx: " + x.ToString() + "\r\n";
                        __info += "\ty: " + y.ToString() + "\r\n";
                        __info += "\tmode: " + mode.ToString() + "\r\n";
                        __info += "\tservice: " + service.ToString() + "\r\n";
                        __info += "\tcountry: " + country.ToString() + "\r\n";
                        __info += "\tzipcode: " + (string.IsNullOrEmpty(zipcode) ? "(NULL)" : zipcode) + "\r\n";
                        __info += "\tdata: ";
                        if (null == data)
                        {
                            __info += "(NULL)";
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                        }
                        else
                        {
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                            BarcodePrinter_API.Util.LogFile.Append(data, 0, data.Length);
                        }
                        __info = "\r\n";
                        __info += "\tincrease: " + increase.ToString() + "\r\n";
                        BarcodePrinter_API.Util.LogFile.Append(__info);
                    }

                    // service and country must each be 0..999, so each fits in the three-digit
                    // padding used below. Data must be non-empty.
                    if (x < 0 || x > PPLZ.MAX_LABEL_WH || y < 0 || y > PPLZ.MAX_LABEL_WH || service < 0 || service > 999 ||
                         country < 0 || country > 999 || null == data || 0 == data.Length)
                        throw new BarcodePrinterIllegalArgumentException(); //force exit
                    if (!Enum.IsDefined(typeof(PPLZMaxiCodeMode), mode))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    // Mode_2 requires a zipcode of exactly 9 digits. Every other defined mode
                    // requires exactly 6 letters or digits, so "12345" fails on length.
                    if (PPLZMaxiCodeMode.Mode_2 == mode)
                    {
                        if (!CharCheck.IsDigit(zipcode) || 9 != zipcode.Length)
                            throw new BarcodePrinterIllegalArgumentException(); //force exit
                    }
                    else
                    {
                        if (!CharCheck.IsLetterOrDigit(zipcode) || 6 != zipcode.Length)
                            throw new BarcodePrinterIllegalArgumentException(); //force exit
                    }

                    // The mode enum's numeric value becomes the single character placed after ^BD.
                    char __mode = Convert.ToChar(mode);
                    string __cmd = "^FO" + x.ToString() + "," + y.ToString();
                    // ^BD takes only the mode character; the position comes from ^FO, and no ^BY
                    // is written.
                    __cmd += "^BD" + __mode.ToString();

                    //execute
                    __cmd += "^FD"; //format : ^FD
                    // Service and country are padded to three digits, so 7 and 840 become
                    // "007840". The range check keeps both to three digits.
                    __cmd += service.ToString("000", CultureInfo.InvariantCulture) + country.ToString("000", CultureInfo.InvariantCulture) + zipcode;
                    // The header, including the padded service, the country and the zipcode, is
                    // written as text, and the data bytes follow directly after it.
                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FD
                    BarcodePrinter_API.Util.Out.CopyToBuffer(data, 0x00, data.Length, parent.queueBuf); //add data field

                    //execute
                    if (0 != increase)
                    {
                        string __mask, __step;
                        PPLZ_InternalFun.__SFcommand(data, increase, out __mask, out __step);

                        // This line has the same ^SF layout as the one-dimensional method: it
                        // carries a minus sign when increase is negative and is left out when
                        // increase is 0.
                        __cmd = "^SF" + __mask + "," + ((increase < 0) ? "-" : "") + __step + "^FS\r\n";
                    }
                    else
                        __cmd = "^FS\r\n";

                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FS
                }

                //command ^BQ 
                public void PrintQRCode(Int32 x, Int32 y, PPLZQRCodeModel model, Int32 magnification, PPLZQRCodeErrCorrect errCorrect,
                                         Byte[] data, Int32 increase)
                {
                    // The arguments are logged before they are checked, so rejected calls also
                    // show up in the log.
                    if (BarcodePrinter_API.Util.LogFile.Enabled)
                    {
                        string __info;
                        __info = "PPLZ.PPLZ_BarcodeUtil.PrintQRCode()\r\n";
                        __info += "\tx: " + x.ToString() + "\r\n";
                        __info += "\ty: " + y.ToString() + "\r\n";
                        __info += "\tmodel: " + model.ToString() + "\r\n";
                        __info += "\tmagnification: " + magnification.ToString() + "\r\n";
                        __info += "\terrCorrect: " + errCorrect.ToString() + "\r\n";
                        __info += "\tdata: ";
                        if (null == data)
                        {
                            __info += "(NULL)";
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                        }
                        else
                        {
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                            BarcodePrinter_API.Util.LogFile.Append(data, 0, data.Length);
                        }
                        __info = "\r\n";
                        __info += "\tincrease: " + increase.ToString() + "\r\n";
                        BarcodePrinter_API.Util.LogFile.Append(__info);
                    }

                    // magnification must be 1..10, and x and y must be within
                    // 0..PPLZ.MAX_LABEL_WH.
                    if (x < 0 || x > PPLZ.MAX_LABEL_WH || y < 0 || y > PPLZ.MAX_LABEL_WH ||
                         magnification < 1 || magnification > 10 || null == data || 0 == data.Length)
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    if (!Enum.IsDefined(typeof(PPLZQRCodeModel), model))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    // The model enum's numeric value becomes the character written after "^BQN,".
                    char __model = Convert.ToChar(model);
                    if (!Enum.IsDefined(typeof(PPLZQRCodeErrCorrect), errCorrect))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    // The error-correction character is placed in the data field rather than in
                    // ^BQ.
                    char __errCorrect = Convert.ToChar(errCorrect);
                    string __cmd = "^FO" + x.ToString() + "," + y.ToString();
                    // The orientation is the literal 'N' here, because this method takes no
                    // orientation argument.
                    __cmd += "^BQN," + __model.ToString() + "," + magnification.ToString();

                    //execute
                    __cmd += "^FD" + __errCorrect.ToString() + "A,";
                    // The text written here ends with "^FD", the error-correction character and
                    // "A,", so those come right before the raw data bytes.
                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FD
                    BarcodePrinter_API.Util.Out.CopyToBuffer(data, 0x00, data.Length, parent.queueBuf); //add data field

                    //execute
                    if (0 != increase)
                    {
                        string __mask, __step;
                        PPLZ_InternalFun.__SFcommand(data, increase, out __mask, out __step);

                        // This line has the same ^SF/^FS tail as the other methods; with increase
                        // 0 only "^FS\r\n" is written.
                        __cmd = "^SF" + __mask + "," + ((increase < 0) ? "-" : "") + __step + "^FS\r\n";
                    }
                    else
                        __cmd = "^FS\r\n";

                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FS
                }

                //command ^B7
                public void PrintPDF417(Int32 x, Int32 y, PPLZOrient orient, Int32 height, Int32 security,
                                         Int32 columns, Int32 rows, bool isTruncate, Int32 narrow, Byte[] data,
                                         Int32 increase)
                {
                    // Logging happens before the range checks, so calls with bad arguments are
                    // also logged.
                    if (BarcodePrinter_API.Util.LogFile.Enabled)
                    {
                        string __info;
                        __info = "PPLZ.PPLZ_BarcodeUtil.PrintPDF417()\r\n";
                        __info += "\tx: " + x.ToString() + "\r\n";
                        __info += "\ty: " + y.ToString() + "\r\n";
                        __info += "\torient: " + orient.ToString() + "\r\n";
                        __info += "\theight: " + height.ToString() + "\r\n";
                        __info += "\tsecurity: " + security.ToString() + "\r\n";
                        __info += "\tcolumns: " + columns.ToString() + "\r\n";
                        __info += "\trows: " + rows.ToString() + "\r\n";
                        __info += "\tisTruncate: " + isTruncate.ToString() + "\r\n";
                        __info += "\tnarrow: " + narrow.ToString() + "\r\n";
                        __info += "\tdata: ";
                        if (null == data)
                        {
                            __info += "(NULL)";
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                        }
                        else
                        {
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                            BarcodePrinter_API.Util.LogFile.Append(data, 0, data.Length);
                        }
                        __info = "\r\n";
                        __info += "\tincrease: " + increase.ToString() + "\r\n";
                        BarcodePrinter_API.Util.LogFile.Append(__info);
                    }

                    // height must be 1..9999, security 0..8 and columns 0..30, and rows must be 0
                    // or 3..90, so rows 2 is rejected while 0 and 3 pass.
                    if (x < 0 || x > PPLZ.MAX_LABEL_WH || y < 0 || y > PPLZ.MAX_LABEL_WH ||
                        height < 1 || height > 9999 || security < 0 || security > 8 || columns < 0 || columns > 30 ||
                        !(0 == rows || (rows >= 3 && rows <= 90)) || narrow < 1 || narrow > 10 || null == data || 0 == data.Length)
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    if (!Enum.IsDefined(typeof(PPLZOrient), orient))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    // Unlike the one-dimensional method, ^BY here carries only the narrow width,
                    // with no ratio.
                    string __cmd = "^FO" + x.ToString() + "," + y.ToString();

                    //s: ^BY default value (2,3,15)
                    //move ^FS to after Send the Data field data command (^FD)
                    __cmd += "^BY" + narrow.ToString(); //format : ^BY[narrow]

                    //execute
                    __cmd += "^B7" + Convert.ToChar(orient).ToString() + ","; //format : ^B7[orient],
                    // isTruncate is written as 'Y' or 'N' at the end of the ^B7 parameters.
                    __cmd += height.ToString() + "," + security.ToString() + "," + columns.ToString() + "," + rows.ToString() + ","
                          + ((isTruncate) ? 'Y' : 'N').ToString(); //format : [height],[security],[columns],[rows],[isTruncate]
                    __cmd += "^FD"; //format : ^FD
                    // The header is buffered only after all checks, and the data bytes follow it
                    // directly.
                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FD
                    BarcodePrinter_API.Util.Out.CopyToBuffer(data, 0x00, data.Length, parent.queueBuf); //add data field

                    //execute
                    if (0 != increase)
                    {
                        string __mask, __step;
                        PPLZ_InternalFun.__SFcommand(data, increase, out __mask, out __step);

                        // This line has the same serialization tail as the other methods, and the
                        // minus sign depends only on the sign of increase.
                        __cmd = "^SF" + __mask + "," + ((increase < 0) ? "-" : "") + __step + "^FS\r\n";
                    }
                    else
                        __cmd = "^FS\r\n";

                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FS
                }

                //command ^BF
                public void PrintMicroPDF417(Int32 x, Int32 y, PPLZOrient orient, Int32 height, Int32 mode, Int32 narrow, Byte[] data, Int32 increase)
                {
                    // The arguments are logged before validation.
                    if (BarcodePrinter_API.Util.LogFile.Enabled)
                    {
                        string __info;
                        __info = "PPLZ.PPLZ_BarcodeUtil.PrintMicroPDF417()\r\n";
                        __info += "\tx: " + x.ToString() + "\r\n";
                        __info += "\ty: " + y.ToString() + "\r\n";
                        __info += "\torient: " + orient.ToString() + "\r\n";
                        __info += "\theight: " + height.ToString() + "\r\n";
                        __info += "\tmode: " + mode.ToString() + "\r\n";
                        __info += "\tnarrow: " + narrow.ToString() + "\r\n";
                        __info += "\tdata: ";
                        if (null == data)
                        {
                            __info += "(NULL)";
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                        }
                        else
                        {
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                            BarcodePrinter_API.Util.LogFile.Append(data, 0, data.Length);
                        }
                        __info = "\r\n";
                        __info += "\tincrease: " + increase.ToString() + "\r\n";
                        BarcodePrinter_API.Util.LogFile.Append(__info);
                    }

                    // mode must be 0..33 and height 1..9999, with the same position, narrow and
                    // data rules as PDF417.
                    if (x < 0 || x > PPLZ.MAX_LABEL_WH || y < 0 || y > PPLZ.MAX_LABEL_WH ||
                         height < 1 || height > 9999 || mode < 0 || mode > 33 ||
                         narrow < 1 || narrow > 10 || null == data || 0 == data.Length)
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    if (!Enum.IsDefined(typeof(PPLZOrient), orient))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    string __cmd = "^FO" + x.ToString() + "," + y.ToString();

                    //s: ^BY default value (2,3,15)
                    //move ^FS to after Send the Data field data command (^FD)
                    __cmd += "^BY" + narrow.ToString(); //format : ^BY[narrow]

                    //execute
                    __cmd += "^BF" + Convert.ToChar(orient).ToString() + ","; //format : ^BF[orient],
                    // ^BF takes orientation, height and mode, with the module width coming from
                    // the ^BY written before it.
                    __cmd += height.ToString() + "," + mode.ToString();
                    __cmd += "^FD"; //format : ^FD
                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FD
                    // The raw data bytes are copied right after "^FD".
                    BarcodePrinter_API.Util.Out.CopyToBuffer(data, 0x00, data.Length, parent.queueBuf); //add data field

                    //execute
                    if (0 != increase)
                    {
                        string __mask, __step;
                        PPLZ_InternalFun.__SFcommand(data, increase, out __mask, out __step);

                        // This line adds ^SF only when increase is non-zero.
                        __cmd = "^SF" + __mask + "," + ((increase < 0) ? "-" : "") + __step + "^FS\r\n";
                    }
                    else
                        __cmd = "^FS\r\n";

                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FS
                }

                //command ^BO
                public void PrintAztecCode(Int32 x, Int32 y, PPLZOrient orient, Int32 magnification, Int32 errCorrect, Byte[] data, Int32 increase)
                {
                    // The arguments are logged before the checks run.
                    if (BarcodePrinter_API.Util.LogFile.Enabled)
                    {
                        string __info;
                        __info = "PPLZ.PPLZ_BarcodeUtil.PrintAztecCode()\r\n";
                        __info += "\tx: " + x.ToString() + "\r\n";
                        __info += "\ty: " + y.ToString() + "\r\n";
                        __info += "\torient: " + orient.ToString() + "\r\n";
                        __info += "\tmagnification: " + magnification.ToString() + "\r\n";
                        __info += "\terrCorrect: " + errCorrect.ToString() + "\r\n";
                        __info += "\tdata: ";
                        if (null == data)
                        {
                            __info += "(NULL)";
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                        }
                        else
                        {
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                            BarcodePrinter_API.Util.LogFile.Append(data, 0, data.Length);
                        }
                        __info = "\r\n";
                        __info += "\tincrease: " + increase.ToString() + "\r\n";
                        BarcodePrinter_API.Util.LogFile.Append(__info);
                    }

                    // The accepted errCorrect values are 0–99, 101–104, 201–232 and 300; for
                    // example, 100, 150 and 233 are rejected.
                    if (x < 0 || x > PPLZ.MAX_LABEL_WH || y < 0 || y > PPLZ.MAX_LABEL_WH ||
                         magnification < 1 || magnification > 10 ||
                         errCorrect < 0 || errCorrect == 100 || (errCorrect > 104 && errCorrect < 201) || (errCorrect > 232 && errCorrect != 300) ||
                         null == data || 0 == data.Length)
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 
                    if (!Enum.IsDefined(typeof(PPLZOrient), orient))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    // After the orientation the code writes magnification, a literal N,
                    // errCorrect, and the fixed tail ",N,1,0".
                    string __cmd = "^FO" + x.ToString() + "," + y.ToString();
                    __cmd += "^BO" + Convert.ToChar(orient).ToString() + ","; //format : ^BO[orient],

                    //execute
                    __cmd += magnification.ToString() + ",N," + errCorrect.ToString() + ",N,1,0"; //set output format fixed
                    __cmd += "^FD"; //format : ^FD
                    // The header is buffered first so that the data bytes follow "^FD" directly.
                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FD
                    BarcodePrinter_API.Util.Out.CopyToBuffer(data, 0x00, data.Length, parent.queueBuf); //add data field

                    //execute
                    if (0 != increase)
                    {
                        string __mask, __step;
                        PPLZ_InternalFun.__SFcommand(data, increase, out __mask, out __step);

                        // This line has the same ^SF construction as the other methods.
                        __cmd = "^SF" + __mask + "," + ((increase < 0) ? "-" : "") + __step + "^FS\r\n";
                    }
                    else
                        __cmd = "^FS\r\n";

                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FS
                }

                //command ^BR
                public void PrintRSS(Int32 x, Int32 y, PPLZOrient orient, PPLZRSSType type, Int32 magnification, Int32 height, Int32 segment, Byte[] data)
                {
                    // This method takes no increase argument, so the log has no increase line.
                    if (BarcodePrinter_API.Util.LogFile.Enabled)
                    {
                        string __info;
                        __info = "PPLZ.PPLZ_BarcodeUtil.PrintRSS()\r\n";
                        __info += "\tx: " + x.ToString() + "\r\n";
                        __info += "\ty: " + y.ToString() + "\r\n";
                        __info += "\torient: " + orient.ToString() + "\r\n";
                        __info += "\ttype: " + type.ToString() + "\r\n";
                        __info += "\tmagnification: " + magnification.ToString() + "\r\n";
                        __info += "\theight: " + height.ToString() + "\r\n";
                        __info += "\tsegment: " + segment.ToString() + "\r\n";
                        __info += "\tdata: ";
                        if (null == data)
                        {
                            __info += "(NULL)";
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                        }
                        else
                        {
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                            BarcodePrinter_API.Util.LogFile.Append(data, 0, data.Length);
                        }
                        __info = "\r\n";
                        BarcodePrinter_API.Util.LogFile.Append(__info);
                    }

                    // Height may be 0 here, while most other methods require at least 1. The upper
                    // limit is PPLZ.MAX_LABEL_WH.
                    if (x < 0 || x > PPLZ.MAX_LABEL_WH || y < 0 || y > PPLZ.MAX_LABEL_WH ||
                         magnification < 1 || magnification > 10 || height < 0 || height > PPLZ.MAX_LABEL_WH ||
                         null == data || 0 == data.Length)
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 
                    if (!Enum.IsDefined(typeof(PPLZOrient), orient))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    if (!Enum.IsDefined(typeof(PPLZRSSType), type))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    // The type enum's numeric value becomes the type character placed in ^BR.
                    char __type = Convert.ToChar(type);
                    // For type '6', segment must be even and within 0..22: 5 is rejected and 22
                    // accepted. For other types, segment is passed through unchecked.
                    if ('6' == __type && (segment < 0 || segment > 22 || 1 == (segment % 2)))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    string __cmd = "^FO" + x.ToString() + "," + y.ToString();
                    // The parameters are orientation, type, magnification, the fixed 1, height and
                    // segment, in that order.
                    __cmd += "^BR" + Convert.ToChar(orient).ToString() + "," + __type.ToString() + "," + magnification.ToString()
                                       + ",1" //set  radio fixed 1
                                       + "," + height.ToString() + "," + segment.ToString();

                    //execute
                    __cmd += "^FD"; //format : ^FD
                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FD
                    BarcodePrinter_API.Util.Out.CopyToBuffer(data, 0x00, data.Length, parent.queueBuf); //add data field

                    //execute
                    __cmd = "^FS\r\n";
                    // The field always ends with a plain "^FS\r\n", because there is no increase
                    // and so no ^SF.
                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FS
                }

                //command ^BX
                public void PrintDataMatrix(Int32 x, Int32 y, PPLZOrient orient, Int32 height, Int32 columns, Int32 rows, Byte[] data, Int32 increase)
                {
                    // As in the other methods, arguments are logged before validation.
                    if (BarcodePrinter_API.Util.LogFile.Enabled)
                    {
                        string __info;
                        __info = "PPLZ.PPLZ_BarcodeUtil.PrintDataMatrix()\r\n";
                        __info += "\tx: " + x.ToString() + "\r\n";
                        __info += "\ty: " + y.ToString() + "\r\n";
                        __info += "\torient: " + orient.ToString() + "\r\n";
                        __info += "\theight: " + height.ToString() + "\r\n";
                        __info += "\tcolumns: " + columns.ToString() + "\r\n";
                        __info += "\trows: " + rows.ToString() + "\r\n";
                        __info += "\tdata: ";
                        if (null == data)
                        {
                            __info += "(NULL)";
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                        }
                        else
                        {
                            BarcodePrinter_API.Util.LogFile.Append(__info);
                            BarcodePrinter_API.Util.LogFile.Append(data, 0, data.Length);
                        }
                        __info = "\r\n";
                        __info += "\tincrease: " + increase.ToString() + "\r\n";
                        BarcodePrinter_API.Util.LogFile.Append(__info);
                    }

                    // height must be 1..9999; columns and rows are checked separately below.
                    if (x < 0 || x > PPLZ.MAX_LABEL_WH || y < 0 || y > PPLZ.MAX_LABEL_WH ||
                         height < 1 || height > 9999 || null == data || 0 == data.Length)
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    if (!Enum.IsDefined(typeof(PPLZOrient), orient))
                        throw new BarcodePrinterIllegalArgumentException(); //force exit 

                    // columns and rows must each be 0 or an even number from 9 to 49, which means
                    // 10..48; 12 passes, while 11 and 50 fail. A negative value passes the parity
                    // test but fails the range test.
                    if (1 != (columns % 2) && (0 == columns || (columns >= 9 && columns <= 49))) //default is 0
                        if (1 != (rows % 2) && (0 == rows || (rows >= 9 && rows <= 49)))        //default is 0
                        { }
                        else
                            throw new BarcodePrinterIllegalArgumentException(); //force exit
                    else
                        throw new BarcodePrinterIllegalArgumentException(); //force exit

                    string __cmd = "^FO" + x.ToString() + "," + y.ToString();
                    // After the orientation come height, the fixed 200, columns and rows.
                    __cmd += "^BX" + Convert.ToChar(orient).ToString()
                                   + "," + height.ToString() + ",200" //mode non fixed
                                   + "," + columns.ToString() + "," + rows.ToString();

                    //execute
                    __cmd += "^FD"; //format : ^FD
                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FD
                    // The raw data bytes follow the "^FD" written just before.
                    BarcodePrinter_API.Util.Out.CopyToBuffer(data, 0x00, data.Length, parent.queueBuf); //add data field

                    //execute
                    if (0 != increase)
                    {
                        string __mask, __step;
                        PPLZ_InternalFun.__SFcommand(data, increase, out __mask, out __step);

                        // This line has the same ^SF/^FS tail as the other methods; with increase
                        // 0 only "^FS\r\n" is written.
                        __cmd = "^SF" + __mask + "," + ((increase < 0) ? "-" : "") + __step + "^FS\r\n";
                    }
                    else
                        __cmd = "^FS\r\n";

                    BarcodePrinter_API.Util.Out.CopyToBuffer(__cmd, parent.queueBuf); //add command:^FS
                }
            }
        }
    }
}
