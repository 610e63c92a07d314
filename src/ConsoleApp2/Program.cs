/*
 * Watches a folder, given as the first argument or a fixed default, for new CSV files and prints
 * one label per semicolon-separated row on a USB Zebra printer. For each new file it skips the
 * header and short rows and fills a ZPL template with each row's three fields. The file is deleted
 * only after every row has printed; the first failed print stops processing and leaves the file in
 * place.
 */
using System;
using System.IO;
using System.Threading;
using Zebra.Sdk.Comm;
using Zebra.Sdk.Printer.Discovery;

namespace ConsoleApp2
{
    class Program
    {
        static void Main(string[] args)
        {
            FileSystemWatcher watcher = new FileSystemWatcher()
            {
                Path = args.Length > 0 ? args[0] : @"C:\Users\Station User\Desktop\Blood Lab 1 FTP\Bloodsuite",
                Filter = "*.csv"
            };
            watcher.Created += OnChanged;
            watcher.EnableRaisingEvents = true;
            // Blocks the main thread so the watcher keeps raising events until Enter is pressed.
            Console.ReadLine();
        }
        static void OnChanged(object source, FileSystemEventArgs e)
        {
            Console.WriteLine($@"File: {e.FullPath} {e.ChangeType}");
            // Waits a second because Created can fire before the writer has finished the file.
            Thread.Sleep(1000);
            var allLines = File.ReadAllLines(e.FullPath);
            foreach (string line in allLines)
            {
                if (line == "Labornummer;Test-ID;Test")
                {
                    continue;
                }
                var parts = line.Split(';');
                if (parts.Length < 3)
                {
                    continue;
                }
                // A row "A1;B2;C3" gives number A1, ID B2 and test C3; fields past the third are
                // ignored.
                var pNumber = parts[0];
                var activationCode = parts[1];
                var panel = parts[2];
                if (!SendZplOverUsb(pNumber, activationCode, panel))
                {
                    return;
                }
            }
            File.Delete(e.FullPath);
        }
        static bool SendZplOverUsb(string pNumber, string activationCode, string panel)
        {
            Connection printerConnection = null;
            try
            {
                // Uses the first discovered USB printer; if none is found, the indexer throws and
                // the method returns false.
                printerConnection = new UsbConnection(UsbDiscoverer.GetZebraUsbPrinters()[0].ToString());
                printerConnection.Open();

                var zpl = "^XA^PW319^FT29,106^A0N,29,28^FH\\^FD%Test%^FS^FT210,43^A0N,33,33^FH\\^FDHS^FS^BY2,3,30^FT29,77^BCN,,N,N^FD>:%Labornummer%^FS^FT29,43^A0N,33,33^FH\\^FD%Labornummer%^FS^FT177,106^A0N,29,28^FH\\^FD%Test-ID%^FS^PQ1,0,1,Y^XZ";

                zpl = zpl.Replace("%Test%", panel);
                zpl = zpl.Replace("%Test-ID%", activationCode);
                // Replace swaps every occurrence, so the number fills both the barcode and the
                // text field.
                zpl = zpl.Replace("%Labornummer%", pNumber);
                printerConnection.Write(System.Text.Encoding.UTF8.GetBytes(zpl));
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            finally
            {
                printerConnection?.Close();
            }
            return false;
        }
    }
}
