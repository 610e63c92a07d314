// Stands in for Zebra's Link-OS SDK and the USB printer: the file that ZEBRA_USB_PRINTER names
// (default /dev/usb/lp0), which takes raw ZPL.
using System;
using System.IO;

namespace Zebra.Sdk.Comm
{
    public class ConnectionException : Exception
    {
        public ConnectionException(Exception inner) : base(inner.Message, inner)
        {
        }
    }

    public interface Connection
    {
        void Open();
        void Write(byte[] data);
        void Close();
    }

    public class UsbConnection : Connection
    {
        readonly string address;
        FileStream stream;

        public UsbConnection(string address)
        {
            this.address = address;
        }

        public void Open()
        {
            try
            {
                stream = new FileStream(address, FileMode.Append);
            }
            catch (Exception e)
            {
                throw new ConnectionException(e);
            }
        }

        public void Write(byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        public void Close()
        {
            stream?.Close();
        }
    }
}

namespace Zebra.Sdk.Printer.Discovery
{
    public class UsbDiscoverer
    {
        public static string[] GetZebraUsbPrinters()
        {
            var path = Environment.GetEnvironmentVariable("ZEBRA_USB_PRINTER") ?? "/dev/usb/lp0";
            return File.Exists(path) ? new[] { path } : new string[0];
        }
    }
}
