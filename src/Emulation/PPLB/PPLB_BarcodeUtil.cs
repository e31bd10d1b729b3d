/*
 * Builds printer command text for one-dimensional barcodes and for MaxiCode, QR, PDF417, Aztec,
 * RSS and Data Matrix symbols, and appends it to the queue buffer of the PPLB emulation given to
 * the constructor. Each public method logs its arguments when logging is enabled, then checks
 * ranges and enum membership, throwing BarcodePrinterIllegalArgumentException before anything
 * reaches the queue. Each method then makes three Out.CopyToBuffer calls: a header string, the raw
 * data bytes, and a closing line end. The two PrintOneDBarcode overloads share __PrintOneDBarcode,
 * which maps the barcode type to its code; one quotes literal data and the other writes a variable
 * or counter name as it is.
 */
using System;
using System.Linq;
using System.Text;

using System.Runtime.InteropServices;
using System.Globalization;

using BarcodePrinter_API.Util;

namespace BarcodePrinter_API.Emulation.PPLB
{
    /// <summary>
    /// AutoDispatch makes the runtime expose the public members to late-bound COM clients through
    /// IDispatch.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDispatch )]
    public class PPLB_BarcodeUtil
    {
        /// <summary>
        /// Owning emulation; every command built here is appended to its queueBuf. The constructor
        /// sets it and never leaves it null, so the methods below dereference it without checks.
        /// </summary>
        private PPLB parent = null;

        /// <summary>
        /// The arguments are logged before the null check, so a rejected call still appears in the
        /// log, with "(NULL)" in place of the emulation.
        /// </summary>
        public PPLB_BarcodeUtil( PPLB emulation )
        {
if( LogFile.Enabled )
{
 string msg = "PPLB.PPLB_BarcodeUtil.PPLB_BarcodeUtil()\r\n";
 msg += "\temulation : ";
 if( null == emulation )
  msg += "(NULL)";
 else
  msg += emulation.ToString();
 msg += "\r\n";
 LogFile.Append( msg );
}
            if( null == emulation )
                throw new BarcodePrinterIllegalArgumentException();

            this.parent = emulation;
        }

        internal bool __wide2narrow_ratio( float ratio )
        {
            return true;
        }

        /// <summary>
        /// Gives the character used as the human-readable field of the 1D and RSS commands: 'B'
        /// when text is printed under the bars, 'N' otherwise.
        /// </summary>
        internal char __ConvertHumanCommand( bool humanReadable )
        {
            return humanReadable ? 'B' : 'N';
        }

        /// <summary>
        /// Maps an RSS type to the symbology field of PrintRSS's command. A value outside the six
        /// cases returns an empty string, which leaves that field empty between its commas.
        /// </summary>
        internal string __ConvertRSSTypeCommand( PPLBRSSType type )
        {
            switch( type )
            {
                case PPLBRSSType.RSS_14:                    return "R14";
                case PPLBRSSType.RSS_Limited:               return "RL";
                case PPLBRSSType.RSS_Stacked:               return "RS";
                case PPLBRSSType.RSS_Stacked_Omnidirectional:    return "RSO";
                case PPLBRSSType.RSS_Truncated:             return "RT";
                case PPLBRSSType.RSS_Expanded:              return "REX";
            }

            return "";
        }

        /// <summary>
        /// Shared 1D builder: the data bytes are written exactly as given, so the caller decides
        /// whether they are quoted. Example: x 10, y 20, Code_39, narrow 2, wide 5, height 100,
        /// human-readable on, data "ABC" already quoted gives B10,20,o,3,2,5,100,B,"ABC" plus CRLF.
        /// Here o is Convert.ToChar of the orientation's underlying enum value.
        /// </summary>
        internal void __PrintOneDBarcode( int x, int y, PPLBOrient orient, 
            PPLBBarCodeType type, int narrow, int wide, int height, bool humanReadable, byte[] data ) 
        {
            string cmd = "";
            // Float division, so a narrow of 0 yields infinity or NaN rather than an exception;
            // the public callers keep narrow at 1 or more. Example: wide 5, narrow 2 gives 2.5.
            // Only the Interleaved 2 of 5, Matrix 2 of 5, Code 39 and Codabar cases use the value.
            float ratio = ((float)wide) / ((float)narrow);
            switch( type )
            {
                case PPLBBarCodeType.Code_128_UCC:                                    cmd = "0";      break;
                case PPLBBarCodeType.Code_128_Auto_Mode:                          cmd = "1";      break;
                case PPLBBarCodeType.Code_128_Mode_A:                                 cmd = "1A";     break;
                case PPLBBarCodeType.Code_128_Mode_B:                                 cmd = "1B";     break;
                case PPLBBarCodeType.Code_128_Mode_C:                                 cmd = "1C";     break;
                case PPLBBarCodeType.UCC_EAN_128:                               cmd = "1E";     break;
                case PPLBBarCodeType.Interleaved_2_of_5:                            if( !__wide2narrow_ratio( ratio ) ) throw new BarcodePrinterIllegalArgumentException(); cmd = "2";      break;
                case PPLBBarCodeType.Interleaved_2_of_5_With_Mod_10_Check_Digit:    if( !__wide2narrow_ratio( ratio ) ) throw new BarcodePrinterIllegalArgumentException(); cmd = "2C";     break;
                case PPLBBarCodeType.Interleaved_2_of_5_With_Human_Readable_Check_Digit: if( !__wide2narrow_ratio( ratio ) ) throw new BarcodePrinterIllegalArgumentException(); cmd = "2D";     break;
                case PPLBBarCodeType.German_Post_Code:                                cmd = "2G";     break;
                case PPLBBarCodeType.Matrix_2_of_5:                                   if( !__wide2narrow_ratio( ratio ) ) throw new BarcodePrinterIllegalArgumentException(); cmd = "2M";     break;
                case PPLBBarCodeType.UPC_Interleaved_2_of_5:                        if( !__wide2narrow_ratio( ratio ) ) throw new BarcodePrinterIllegalArgumentException(); cmd = "2U";     break;
                case PPLBBarCodeType.Code_39:                                         if( !__wide2narrow_ratio( ratio ) ) throw new BarcodePrinterIllegalArgumentException(); cmd = "3";      break;
                case PPLBBarCodeType.Code_39_With_Check_Digit:                        cmd = "3C";     break;
                case PPLBBarCodeType.Code_93:                                         cmd = "9";      break;
                case PPLBBarCodeType.EAN_13:                                          cmd = "E30";    break;
                case PPLBBarCodeType.EAN_13_2_Digit_Add_on:                           cmd = "E32";    break;
                case PPLBBarCodeType.EAN_13_5_Digit_Add_on:                           cmd = "E35";    break;
                case PPLBBarCodeType.EAN_8:                                           cmd = "E80";    break;
                case PPLBBarCodeType.EAN_8_2_Digit_Add_on:                            cmd = "E82";    break;
                case PPLBBarCodeType.EAN_8_5_Digit_Add_on:                            cmd = "E85";    break;
                case PPLBBarCodeType.Codabar:                                         if( !__wide2narrow_ratio( ratio ) ) throw new BarcodePrinterIllegalArgumentException(); cmd = "K";      break;
                case PPLBBarCodeType.Postnet:                                         cmd = "P";      break;
                case PPLBBarCodeType.UPC_A:                                           cmd = "UA0";    break;
                case PPLBBarCodeType.UPC_A_2_Digit_Add_on:                            cmd = "UA2";    break;
                case PPLBBarCodeType.UPC_A_5_Digit_Add_on:                            cmd = "UA5";    break;
                case PPLBBarCodeType.UPC_E:                                           cmd = "UE0";    break;
                case PPLBBarCodeType.UPC_E_2_Digit_Add_on:                            cmd = "UE2";    break;
                case PPLBBarCodeType.UPC_E_5_Digit_Add_on:                            cmd = "UE5";    break;

                // Any type without a case is rejected here, so cmd is never left empty when the
                // header is built.
                default:
                    throw new BarcodePrinterIllegalArgumentException();


            }

            // Header field order: position, orientation character, type code, narrow, wide,
            // height, then the human-readable flag, with a trailing comma before the data.
            string buf = "B" + x.ToString() + "," + y.ToString();
            buf += "," + Convert.ToChar( orient).ToString();
            buf += "," + cmd;
            buf += "," + narrow.ToString() + "," + wide.ToString() + 
                "," + height.ToString() + "," +
                __ConvertHumanCommand( humanReadable ).ToString() + ",";
            // Header, data and CRLF are appended as three separate writes; the data goes in as raw
            // bytes, so any binary content passes through unchanged.
            Out.CopyToBuffer( buf, parent.queueBuf );

            Out.CopyToBuffer( data, 0, data.Length, parent.queueBuf );
            buf = "\r\n";
            Out.CopyToBuffer( buf, parent.queueBuf );
        }

        /// <summary>
        /// Literal-data overload: the bytes are wrapped in double quotes before the shared builder
        /// runs.
        /// </summary>
        public void PrintOneDBarcode( int x, int y, PPLBOrient orient,
            PPLBBarCodeType type, int narrow, int wide, int height, bool humanReadable, byte[] data )
        {
if( LogFile.Enabled )
{
 string msg = "PPLB.PPLB_BarcodeUtil.PrintOneDBarcode()\r\n";
 msg += "\tx: " + x.ToString() + "\r\n";
 msg += "\ty: " + y.ToString() + "\r\n";
 msg += "\torient: " + orient.ToString() + "\r\n";
 msg += "\ttype: " + type.ToString() + "\r\n";
 msg += "\tnarrow: " + narrow.ToString() + "\r\n";
 msg += "\twide: " + wide.ToString() + "\r\n";
 msg += "\theight: " + height.ToString() + "\r\n";
 msg += "\thumanReadable: " + humanReadable.ToString() + "\r\n";
 msg += "\tdata: ";
 if( null == data )
 {
  msg += "(NULL)";
  LogFile.Append( msg );
 }
 else
 {
  LogFile.Append( msg );
  LogFile.Append( data, 0, data.Length );
 }
 msg = "\r\n";
 LogFile.Append( msg );
}
            // Coordinates may equal PPLB.MAX_LABEL_WH, since both bounds are inclusive. A null or
            // empty data array is rejected here, after the logging block has already handled null.
            if( ! ( ( x >= 0 && x <= PPLB.MAX_LABEL_WH ) &&
                    ( y >= 0 && y <= PPLB.MAX_LABEL_WH ) &&
                    ( narrow >= 1 && narrow <= 40 ) &&
                    ( data != null && data.Length != 0 ) &&
                    ( Enum.IsDefined( typeof( PPLBOrient ), orient ) ) ) )
                throw new BarcodePrinterIllegalArgumentException();

            if( ! ( Enum.IsDefined( typeof( PPLBBarCodeType ), type ) ) )
                throw new BarcodePrinterIllegalArgumentException();

            // Two extra bytes hold the quotes. Example: data {65, 66} becomes {34, 65, 66, 34},
            // which is "AB" with its quotes.
            byte[] buf = new byte[data.Length + 2];
            buf[0] = 34;
            Array.Copy( data, 0, buf, 1, data.Length );
            buf[data.Length + 1] = 34;

            __PrintOneDBarcode( x, y, orient, type, narrow, wide, height, humanReadable, buf );
            return;
        }

        /// <summary>
        /// Name overload: the name's bytes are written without quotes, unlike the literal overload.
        /// It is accepted only when the PPLB_InternalFun checks recognise it as a variable name or
        /// a counter name.
        /// </summary>
        public void PrintOneDBarcode( int x, int y, PPLBOrient orient,
            PPLBBarCodeType type, int narrow, int wide, int height, bool humanReadable, string variableName )
        {
if( LogFile.Enabled )
{
 string msg = "PPLB.PPLB_BarcodeUtil.PrintOneDBarcode()\r\n";
 msg += "\tx: " + x.ToString() + "\r\n";
 msg += "\ty: " + y.ToString() + "\r\n";
 msg += "\torient: " + orient.ToString() + "\r\n";
 msg += "\ttype: " + type.ToString() + "\r\n";
 msg += "\tnarrow: " + narrow.ToString() + "\r\n";
 msg += "\twide: " + wide.ToString() + "\r\n";
 msg += "\theight: " + height.ToString() + "\r\n";
 msg += "\thumanReadable: " + humanReadable.ToString() + "\r\n";
 // Both null and empty names are logged as "(NULL)".
 msg += "\tvariableName: " + (string.IsNullOrEmpty(variableName)?"(NULL)":variableName ) + "\r\n";
 LogFile.Append( msg );
}

            if( !( ( x >= 0 && x <= PPLB.MAX_LABEL_WH ) &&
                    ( y >= 0 && y <= PPLB.MAX_LABEL_WH ) &&
                    ( narrow >= 1 && narrow <= 40 ) &&
                    ( Enum.IsDefined( typeof( PPLBOrient ), orient ) ) &&
                    ( Enum.IsDefined( typeof( PPLBBarCodeType ), type ) ) ) )
                throw new BarcodePrinterIllegalArgumentException();

            if (!(PPLB_InternalFun.__IsVariableName(variableName) || PPLB_InternalFun.__IsCounterName(variableName)))
                throw new BarcodePrinterIllegalArgumentException();

            // Encoding.ASCII replaces any character outside ASCII with '?'.
            __PrintOneDBarcode( x, y, orient, type, narrow, wide, height, humanReadable,
                System.Text.Encoding.ASCII.GetBytes( variableName ) );
        }


        /// <summary>
        /// MaxiCode uses the lowercase "b" command with an M field and the mode character. Service,
        /// country, zipcode and the data all sit inside a single quoted field. Example: mode 2,
        /// service 5, country 840, zipcode "123456789" gives b10,20,M,mo,"005,840,123456789,data"
        /// plus CRLF, where o is the mode character.
        /// </summary>
        public void PrintMaxiCode( int x, int y, PPLBMaxiCodeMode mode, int service, int country,
            string zipcode, byte[] data )
        {
 if( LogFile.Enabled )
{
 string msg = "PPLB.PPLB_BarcodeUtil.PrintMaxiCode()\r\n";
 msg += "\tx: " + x.ToString() + "\r\n";
 msg += "\ty: " + y.ToString() + "\r\n";
 msg += "\tmode: " + mode.ToString() + "\r\n";
 msg += "\tservice: " + service.ToString() + "\r\n";
 msg += "\tcountry: " + country.ToString() + "\r\n";
 msg += "\tzipcode: " + (string.IsNullOrEmpty(zipcode)?"(NULL)":zipcode) + "\r\n";
 msg += "\tdata: ";
 if( null == data )
 {
  msg += "(NULL)";
  LogFile.Append( msg );
 }
 else
 {
  LogFile.Append( msg );
  LogFile.Append( data, 0, data.Length );
 }
 msg = "\r\n";
 LogFile.Append( msg );
}
            // Service and country are limited to 0–999 so that the three-digit padding below never
            // widens either field.
            if( ! ( ( x >= 0 && x <= PPLB.MAX_LABEL_WH ) &&
                    ( y >= 0 && y <= PPLB.MAX_LABEL_WH ) &&
                    ( ( service >= 0 && service <= 999 ) ) &&
                    ( ( country >= 0 && country <= 999 ) ) &&
                    ( data != null && data.Length != 0 ) ) )
                throw new BarcodePrinterIllegalArgumentException();

            if( ! ( Enum.IsDefined( typeof( PPLBMaxiCodeMode ), mode ) ) )
                throw new BarcodePrinterIllegalArgumentException();

            // The zipcode rule depends on the mode: Mode_2 needs exactly nine digits, and every
            // other mode needs exactly six letters or digits.
            if( mode == PPLBMaxiCodeMode.Mode_2 )
            {
                if( ! ( CharCheck.IsDigit( zipcode ) && ( 9 == zipcode.Length ) ) )
                    throw new BarcodePrinterIllegalArgumentException();
            }
            else
            {
                if( ! ( CharCheck.IsLetterOrDigit( zipcode ) && ( 6 == zipcode.Length ) ) )
                    throw new BarcodePrinterIllegalArgumentException();
            }

            string buf = "b" + x.ToString() + "," + y.ToString();
            buf += ",M,m" + Convert.ToChar( mode ).ToString();
            buf += ",\"";
            // Service and country are padded to three digits with the invariant culture. For
            // example, service 5 and country 840 give "005,840". The range check keeps both to
            // three digits.
            buf += service.ToString("000", System.Globalization.CultureInfo.InvariantCulture) + "," +
                    country.ToString("000", System.Globalization.CultureInfo.InvariantCulture) + "," +
                    zipcode + ",";
            Out.CopyToBuffer( buf, parent.queueBuf );

            // The data follows the zipcode's trailing comma inside the still-open quote; the
            // closing quote comes with the CRLF.
            Out.CopyToBuffer( data, 0, data.Length, parent.queueBuf );
            buf = "\"\r\n";
            Out.CopyToBuffer( buf, parent.queueBuf );
        }

        /// <summary>
        /// QR builds b, then Q, then m with the model character, s with the magnification, and e
        /// with the error-correction character, followed by the quoted data. Example: magnification
        /// 4 at 10,20 gives b10,20,Q,mM,s4,eE,"data" plus CRLF, where M and E are the enums'
        /// characters.
        /// </summary>
        public void PrintQRCode( int x, int y, PPLBQRCodeModel model, 
            int magnification, PPLBQRCodeErrCorrect errCorrect, byte[] data )
        {
             if( LogFile.Enabled )
{
 string msg = "PPLB.PPLB_BarcodeUtil.PrintQRCode()\r\n";
 msg += "\tx: " + x.ToString() + "\r\n";
 msg += "\ty: " + y.ToString() + "\r\n";
 msg += "\tmodel: " + model.ToString() + "\r\n";
 msg += "\tmagnification: " + magnification.ToString() + "\r\n";
 msg += "\terrCorrect: " + errCorrect.ToString() + "\r\n";
 msg += "\tdata: ";
 if( null == data )
 {
  msg += "(NULL)";
  LogFile.Append( msg );
 }
 else
 {
  LogFile.Append( msg );
  LogFile.Append( data, 0, data.Length );
 }
 msg = "\r\n";
 LogFile.Append( msg );
}
           // Magnification must be between 1 and 99. The model's enum membership is checked
           // together with the ranges, and the error-correction level is checked on its own.
           if( ! ( ( x >= 0 && x <= PPLB.MAX_LABEL_WH ) &&
                    ( y >= 0 && y <= PPLB.MAX_LABEL_WH ) &&
                    ( magnification >= 1 && magnification <= 99 ) &&
                    ( data != null && data.Length != 0 ) &&
                    ( Enum.IsDefined( typeof( PPLBQRCodeModel ), model ) ) ) )
                throw new BarcodePrinterIllegalArgumentException();

            if( ! ( Enum.IsDefined( typeof( PPLBQRCodeErrCorrect ), errCorrect ) ) )
                throw new BarcodePrinterIllegalArgumentException();

            string buf = "b" + x.ToString() + "," + y.ToString();
            buf += ",Q,m" + Convert.ToChar( model ).ToString();
            buf += ",s" + magnification.ToString();
            buf += ",e" + Convert.ToChar( errCorrect ).ToString();
            buf += ",\"";
            Out.CopyToBuffer( buf, parent.queueBuf );

            Out.CopyToBuffer( data, 0, data.Length, parent.queueBuf );
            buf = "\"\r\n";
            Out.CopyToBuffer( buf, parent.queueBuf );
        }

        /// <summary>
        /// PDF417 sends the maximum width and height, the fixed field f0, and orientation, security
        /// level, compression, narrow width, row height and the truncate flag, each tagged by its
        /// letter. Rows and columns are optional fields.
        /// </summary>
        public void PrintPDF417( int x, int y, PPLBOrient orient,
            int maxWidth, int maxHeight, int security, PPLBPDF417CompressionMode compressionMode, 
            int narrow, int height,
            int columns, int rows, bool isTruncate,
            byte[] data )
        {
             if( LogFile.Enabled )
{
 string msg = "PPLB.PPLB_BarcodeUtil.PrintPDF417()\r\n";
 msg += "\tx: " + x.ToString() + "\r\n";
 msg += "\ty: " + y.ToString() + "\r\n";
 msg += "\torient: " + orient.ToString() + "\r\n";
 msg += "\tmaxWidth: " + maxWidth.ToString() + "\r\n";
 msg += "\tmaxHeight: " + maxHeight.ToString() + "\r\n";
 msg += "\tsecurity: " + security.ToString() + "\r\n";
 msg += "\tcompressionMode: " + compressionMode.ToString() + "\r\n";
 msg += "\tnarrow: " + narrow.ToString() + "\r\n";
 msg += "\theight: " + height.ToString() + "\r\n";
 msg += "\tcolumns: " + columns.ToString() + "\r\n";
 msg += "\trows: " + rows.ToString() + "\r\n";
 msg += "\tisTruncate: " + isTruncate.ToString() + "\r\n";
 msg += "\tdata: ";
 if( null == data )
 {
  msg += "(NULL)";
  LogFile.Append( msg );
 }
 else
 {
  LogFile.Append( msg );
  LogFile.Append( data, 0, data.Length );
 }
 msg = "\r\n";
 LogFile.Append( msg );
}
            // Rows may be 0 or 3–90, and columns 0–30. A value of 0 means the field is left out of
            // the command below rather than sent as zero.
            if( !( ( x >= 0 && x <= PPLB.MAX_LABEL_WH ) &&
                ( y >= 0 && y <= PPLB.MAX_LABEL_WH ) &&
                ( maxWidth >= 1 && maxWidth <= PPLB.MAX_LABEL_WH ) && 
                ( maxHeight >= 1 && maxHeight <= PPLB.MAX_LABEL_WH ) && 
                ( security >= 0 && security <= 8 ) &&
                ( narrow >= 2 && narrow <= 9 ) &&
                ( height >= 4 && height <= 99 ) &&
                ( columns >= 0 && columns <= 30 ) &&
                ( ( rows == 0 ) || ( rows>=3 && rows <=90 ) ) && 
                ( Enum.IsDefined( typeof( PPLBOrient ), orient ) ) && 
                ( Enum.IsDefined( typeof( PPLBPDF417CompressionMode ), compressionMode ) ) && 
                ( data != null && data.Length != 0 ) ) )
                throw new BarcodePrinterIllegalArgumentException();

            string buf = "b" + x.ToString() + "," + y.ToString();
            buf += ",P," + maxWidth.ToString() + "," + maxHeight.ToString();
            buf += ",f0";
            buf += ",o" + Convert.ToChar( orient ).ToString();
            buf += ",s" + security.ToString();
            buf += ",c" + Convert.ToChar( compressionMode ).ToString();
            buf += ",x" + narrow.ToString() + ",y" + height.ToString();
            // The truncate flag is sent as the character '1' or '0'.
            buf += ",t" + (isTruncate ? '1' : '0');
            // Rows come before columns when both are set. Example: rows 0 and columns 5 add only
            // ",l5"; rows 10 and columns 5 add ",r10,l5".
            if( rows != 0 ) buf += ",r" + rows.ToString();
            if( columns != 0 ) buf += ",l" + columns.ToString();
            buf += ",\"";

            Out.CopyToBuffer( buf, parent.queueBuf );

            Out.CopyToBuffer( data, 0, data.Length, parent.queueBuf );
            buf = "\"\r\n";
            Out.CopyToBuffer( buf, parent.queueBuf );
        }

        /// <summary>
        /// Aztec sends the magnification after d and the error-correction number after e, with an
        /// optional r field when reverseImage is set.
        /// </summary>
        public void PrintAztecCode( int x, int y, 
            int magnification, int errCorrect, bool reverseImage, byte[] data )
        {
     if( LogFile.Enabled )
{
 string msg = "PPLB.PPLB_BarcodeUtil.PrintAztecCode()\r\n";
 msg += "\tx: " + x.ToString() + "\r\n";
 msg += "\ty: " + y.ToString() + "\r\n";
 msg += "\tmagnification: " + magnification.ToString() + "\r\n";
 msg += "\terrCorrect: " + errCorrect.ToString() + "\r\n";
 msg += "\treverseImage: " + reverseImage.ToString() + "\r\n";
 msg += "\tdata: ";
 if( null == data )
 {
  msg += "(NULL)";
  LogFile.Append( msg );
 }
 else
 {
  LogFile.Append( msg );
  LogFile.Append( data, 0, data.Length );
 }
 msg = "\r\n";
 LogFile.Append( msg );
}
            // The three errCorrect conditions together accept 0–99, 101–104, 201–232 and 300.
            // Example: 100 fails the first, 150 fails the second, and 250 fails the third because
            // it is neither 232 or less nor 300.
            if( ! ( ( x >= 0 && x <= PPLB.MAX_LABEL_WH ) &&
                ( y >= 0 && y <= PPLB.MAX_LABEL_WH ) &&
                ( magnification >= 1 && magnification <= 55 ) &&
                ( errCorrect >= 0 && errCorrect != 100 ) &&
                ( errCorrect <= 104 || errCorrect >= 201 ) &&
                ( errCorrect <= 232 || errCorrect == 300 ) && 
                ( data != null && data.Length != 0 ) )
                )
                throw new BarcodePrinterIllegalArgumentException();

            string buf = "b" + x.ToString() + "," + y.ToString();
            buf += ",A,d" + magnification.ToString() ;
            buf += ",e" + errCorrect.ToString();
            // The reverse flag has to come before the opening quote of the data, so the two
            // branches differ only in that field.
            if( reverseImage )
            {
                buf += ",r,\"";
            }
            else
            {
                buf += ",\"";
            }

            Out.CopyToBuffer( buf, parent.queueBuf );

            Out.CopyToBuffer( data, 0, data.Length, parent.queueBuf );
            buf = "\"\r\n";
            Out.CopyToBuffer( buf, parent.queueBuf );
        }

        /// <summary>
        /// RSS uses the uppercase "B" command like the 1D barcodes. Field order: orientation, type
        /// code, magnification, segment, height, human-readable flag, then the quoted data.
        /// Example: RSS_14, magnification 2, segment 0, height 50, no text gives
        /// B10,20,o,R14,2,0,50,N,"data" plus CRLF.
        /// </summary>
        public void PrintRSS( int x, int y, PPLBOrient orient, PPLBRSSType type,
            int magnification, int height, int segment, bool humanReadable, byte[] data )
        {
      if( LogFile.Enabled )
{
 string msg = "PPLB.PPLB_BarcodeUtil.PrintRSS()\r\n";
 msg += "\tx: " + x.ToString() + "\r\n";
 msg += "\ty: " + y.ToString() + "\r\n";
 msg += "\torient: " + orient.ToString() + "\r\n";
 msg += "\ttype: " + type.ToString() + "\r\n";
 msg += "\tmagnification: " + magnification.ToString() + "\r\n";
 msg += "\theight: " + height.ToString() + "\r\n";
 msg += "\tsegment: " + segment.ToString() + "\r\n";
 msg += "\thumanReadable: " + humanReadable.ToString() + "\r\n";
 msg += "\tdata: ";
 if( null == data )
 {
  msg += "(NULL)";
  LogFile.Append( msg );
 }
 else
 {
  LogFile.Append( msg );
  LogFile.Append( data, 0, data.Length );
 }
 msg = "\r\n";
 LogFile.Append( msg );
}
            // Magnification must be between 1 and 10, and height between 1 and PPLB.MAX_LABEL_WH.
            if( ! ( ( x >= 0 && x <= PPLB.MAX_LABEL_WH ) &&
                ( y >= 0 && y <= PPLB.MAX_LABEL_WH ) &&
                ( magnification >= 1 && magnification <= 10 ) &&
                ( height >= 1 && height <= PPLB.MAX_LABEL_WH ) &&
                ( data != null && data.Length != 0 ) && 
                ( Enum.IsDefined( typeof( PPLBOrient ), orient ) ) ) )
                throw new BarcodePrinterIllegalArgumentException();

            if ( !( Enum.IsDefined( typeof( PPLBRSSType ), type) ) )
                throw new BarcodePrinterIllegalArgumentException();

            // Only RSS_Expanded has a segment check, which requires an even number from 0 to 22.
            // For every other type, any segment value is written as given.
            if( type == PPLBRSSType.RSS_Expanded )
            {
                if( ! ( segment >= 0 && segment <= 22 && ( 0 == ( segment%2 ) ) ) ) 
                    throw new BarcodePrinterIllegalArgumentException();
            }

            string buf = "B" + x.ToString() + "," + y.ToString();
            buf += "," + Convert.ToChar( orient ).ToString();
            buf += "," + __ConvertRSSTypeCommand( type );
            buf += "," + magnification.ToString() + "," + 
                segment.ToString() + "," + height.ToString() + "," +
                __ConvertHumanCommand( humanReadable ).ToString();
            buf += ",\"";

            Out.CopyToBuffer( buf, parent.queueBuf );

            Out.CopyToBuffer( data, 0, data.Length, parent.queueBuf );
            buf = "\"\r\n";
            Out.CopyToBuffer( buf, parent.queueBuf );
        }

        /// <summary>
        /// Data Matrix sends columns after c, rows after r and the module height after h, with v
        /// before the quote when reverseImage is set.
        /// </summary>
        public void PrintDataMatrix( int x, int y, 
            int columns, int rows, int height, bool reverseImage,
            byte[] data )
        {
          if( LogFile.Enabled )
{
 string msg = "PPLB.PPLB_BarcodeUtil.PrintDataMatrix()\r\n";
 msg += "\tx: " + x.ToString() + "\r\n";
 msg += "\ty: " + y.ToString() + "\r\n";
 msg += "\tcolumns: " + columns.ToString() + "\r\n";
 msg += "\trows: " + rows.ToString() + "\r\n";
 msg += "\theight: " + height.ToString() + "\r\n";
 msg += "\treverseImage: " + reverseImage.ToString() + "\r\n";
 msg += "\tdata: ";
 if( null == data )
 {
  msg += "(NULL)";
  LogFile.Append( msg );
 }
 else
 {
  LogFile.Append( msg );
  LogFile.Append( data, 0, data.Length );
 }
 msg = "\r\n";
 LogFile.Append( msg );
}
            // Columns and rows must each be 0 or an even number from 8 to 144. Example: 9 gives 9
            // % 2 = 1 and is rejected, 10 passes, and 146 fails the range. A negative odd value
            // gives a remainder of -1, which passes the parity test, but the range test still
            // rejects it.
            if( ! ( ( x >= 0 && x <= PPLB.MAX_LABEL_WH ) &&
                ( y >= 0 && y <= PPLB.MAX_LABEL_WH ) && 
                ( 1 != ( columns % 2 ) ) && 
                ( 1 != ( rows % 2 ) ) && 
                ( columns == 0 || ( 8 <= columns && columns <= 144 ) ) && 
                ( rows == 0 || ( 8 <= rows && rows <= 144 ) ) && 
                ( height >= 1 && height <= 40 ) &&
                ( data != null && data.Length != 0 ) ) )
                throw new BarcodePrinterIllegalArgumentException();


            string buf = "b" + x.ToString() + "," + y.ToString();
            // Columns and rows are always written, even when 0, unlike PDF417's optional fields.
            buf += ",D,c" + columns.ToString() + ",r" + rows.ToString() +
                ",h" + height.ToString() ;
            if( reverseImage )
            {
                buf += ",v,\"";
            }
            else
            {
                buf += ",\"";
            }

            Out.CopyToBuffer( buf, parent.queueBuf );

            // The data is written inside the open quote, and the closing quote and CRLF finish the
            // command in the queue.
            Out.CopyToBuffer( data, 0, data.Length, parent.queueBuf );
            buf = "\"\r\n";
            Out.CopyToBuffer( buf, parent.queueBuf );
        }

    }
}
