/*
 * Parses two command-line arguments, a label language and a connection spec, builds a one-label
 * job in that language and sends it over the chosen connection. Main checks the language and lets
 * Connect turn the spec into an IPrinterConnection. It then queues text, a Code 128 barcode and a
 * box on a PPLB or PPLZ emulation. Finally it opens the connection, binds the emulation to a
 * BarcodePrinter and prints. Exit code 2 means bad arguments or no connection, and 0 means the
 * label was sent.
 */
using System;
using System.Text;
using System.Windows.Forms;
using BarcodePrinter_API;
using BarcodePrinter_API.Comm;
using BarcodePrinter_API.Emulation;
using BarcodePrinter_API.Emulation.PPLB;
using BarcodePrinter_API.Emulation.PPLZ;

// Prints one small label: Example <PPLB|PPLZ> <TCP:host:port|FILE:path|COMn|LPTn|USB|TCPDIALOG|USBDIALOG>
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        IPrinterConnection connection = null;
        try
        {
            // Connect runs only with exactly two arguments and a known language. An exception from
            // a malformed spec, such as "TCP" with no host part, is reported here and then falls
            // through to the usage message.
            connection = (args.Length == 2 && (args[0] == "PPLB" || args[0] == "PPLZ")) ? Connect(args[1]) : null;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
        }
        if (connection == null)
        {
            Console.Error.WriteLine("usage: Example <PPLB|PPLZ> <TCP:host:port|FILE:path|COMn|LPTn|USB|TCPDIALOG|USBDIALOG>");
            return 2;
        }

        var printer = new BarcodePrinter { Connection = connection };
        byte[] text = Encoding.ASCII.GetBytes("BarcodePrinter_API"), code = Encoding.ASCII.GetBytes("12345678");
        IEmulation label;
        if (args[0] == "PPLB")
        {
            var pplb = new PPLB();
            // PPLB output adds nothing around the queue, so the job itself starts by clearing the
            // image buffer and ends with SetPrintOut(1, 1).
            pplb.SetUtil.SetClearImageBuffer();
            pplb.TextUtil.PrintText(20, 20, PPLBOrient.Clockwise_0_Degrees, PPLBFont.Font_3, 1, 1, false, text);
            pplb.BarcodeUtil.PrintOneDBarcode(20, 60, PPLBOrient.Clockwise_0_Degrees, PPLBBarCodeType.Code_128_Auto_Mode, 2, 4, 80, true, code);
            pplb.GraphicsUtil.PrintBox(10, 10, 400, 190, 2);
            pplb.SetUtil.SetPrintOut(1, 1);
            label = pplb;
        }
        else
        {
            var pplz = new PPLZ();
            pplz.TextUtil.PrintText(20, 20, PPLZOrient.Clockwise_0_Degrees, PPLZFont.Font_A, 20, 30, text, 0);
            pplz.BarcodeUtil.PrintOneDBarcode(20, 60, PPLZOrient.Clockwise_0_Degrees, 2, 6, 80, PPLZBarCodeType.Code_128, 0, code, 'Y', 'N', 'N', 'N', 'N');
            pplz.GraphicsUtil.PrintBox(10, 10, 400, 190, 2);
            label = pplz;
        }

        // Open comes before binding and printing because PrintOut writes straight to the
        // connection. Close runs in the finally even if the write throws.
        connection.Open();
        try
        {
            label.Parent = printer;
            label.PrintOut();
        }
        finally
        {
            connection.Close();
        }
        Console.WriteLine(label + " label printed to " + connection);
        return 0;
    }

    static IPrinterConnection Connect(string name)
    {
        string[] parts = name.Split(new[] { ':' }, 2);
        // Only the part before the first colon picks the case, and it is upper-cased, so "tcp:..."
        // also matches. COMn and LPTn fall through the switch and are matched case-sensitively
        // below.
        switch (parts[0].ToUpperInvariant())
        {
            case "TCP":
                // The last colon splits host from port, so a host containing colons stays whole:
                // "TCP:host:9100" gives host "host" and port 9100.
                int colon = parts[1].LastIndexOf(':');
                return new TCPConnection(parts[1].Substring(0, colon), int.Parse(parts[1].Substring(colon + 1)));
            case "FILE":
                return new FileStreamConnection(parts[1]);
            case "USB":
                string[] hardwareIds = new string[0], modelNames = new string[0];
                string[] paths = USBConnection.GetDevicePaths(ref hardwareIds, ref modelNames);
                // Takes the first USB printer found. When none is present the result is null,
                // which leads to the usage message.
                return (paths.Length != 0) ? new USBConnection(paths[0]) : null;
            case "TCPDIALOG":
                var tcpDialog = new TCPDialog { MultiSelect = false };
                return (tcpDialog.ShowDialog() == DialogResult.OK) ? new TCPConnection(tcpDialog.Address, tcpDialog.Port) : null;
            case "USBDIALOG":
                var usbDialog = new USBDialog();
                // An empty device path from the dialog is treated like a cancel.
                return (usbDialog.ShowDialog() == DialogResult.OK && usbDialog.DevicePath != "") ? new USBConnection(usbDialog.DevicePath) : null;
        }
        if (name.StartsWith("COM")) return new SerialConnection(name);
        if (name.StartsWith("LPT")) return new ParallelConnection(name);
        return null;
    }
}
