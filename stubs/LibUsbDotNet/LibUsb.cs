// Stand-in for the LibUsbDotNet package (not served on these machines): only the members that
// Quadatix's USB link calls. Its one device, VID 49745 / PID 5893, exists only while the
// environment variable QUADATIX_USB_CONCENTRADOR names the stand-in controller's address
// ("127.0.0.1:PORT"); the endpoint writes and reads are carried to it over TCP. Without the
// variable no device is found.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    public enum Error
    {
        Success = 0,
        Io = -1,
        Timeout = -7
    }
}

namespace LibUsbDotNet.Main
{
    public enum WriteEndpointID : byte
    {
        Ep01 = 0x01
    }

    public enum ReadEndpointID : byte
    {
        Ep01 = 0x81
    }
}

namespace LibUsbDotNet.LibUsb
{
    public interface IUsbDevice
    {
        int VendorId { get; }
        int ProductId { get; }
        void Open();
        void Close();
        bool ClaimInterface(int interfaceID);
        bool ReleaseInterface(int interfaceID);
        void ResetDevice();
        UsbEndpointWriter OpenEndpointWriter(WriteEndpointID endpointID);
        UsbEndpointReader OpenEndpointReader(ReadEndpointID endpointID);
    }

    public class UsbContext : IDisposable
    {
        public const string VariavelDoEndereco = "QUADATIX_USB_CONCENTRADOR";

        public IEnumerable<IUsbDevice> List()
        {
            List<IUsbDevice> dispositivos = new List<IUsbDevice>();
            string endereco = Environment.GetEnvironmentVariable(VariavelDoEndereco);
            if (!string.IsNullOrEmpty(endereco))
                dispositivos.Add(new UsbDevice(endereco));
            return dispositivos;
        }

        /// <summary>
        /// This stub's Dispose does nothing, whereas LibUsbDotNet's UsbContext releases its libusb
        /// context when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UsbDevice : IUsbDevice
    {
        private readonly string endereco;
        private TcpClient cliente;

        internal UsbDevice(string endereco)
        {
            this.endereco = endereco;
        }

        public int VendorId { get { return 49745; } }
        public int ProductId { get { return 5893; } }

        public void Open()
        {
            string[] partes = endereco.Split(':');
            cliente = new TcpClient();
            cliente.Connect(partes[0], int.Parse(partes[1]));
        }

        public void Close()
        {
            if (cliente != null) cliente.Close();
            cliente = null;
        }

        /// <summary>
        /// In this stub claiming only checks that Open has connected, while LibUsbDotNet claims the
        /// interface through libusb and reports its result.
        /// </summary>
        public bool ClaimInterface(int interfaceID) { return cliente != null; }

        public bool ReleaseInterface(int interfaceID) { return cliente != null; }

        /// <summary>
        /// A reset drops the link; the device opens again on the next Open.
        /// </summary>
        public void ResetDevice()
        {
            Close();
        }

        public UsbEndpointWriter OpenEndpointWriter(WriteEndpointID endpointID) { return new UsbEndpointWriter(cliente); }

        public UsbEndpointReader OpenEndpointReader(ReadEndpointID endpointID) { return new UsbEndpointReader(cliente); }
    }

    public class UsbEndpointWriter
    {
        private readonly TcpClient cliente;

        internal UsbEndpointWriter(TcpClient cliente) { this.cliente = cliente; }

        /// <summary>
        /// This stub always reports Success with the whole buffer as sent, while LibUsbDotNet
        /// returns the libusb result and the count actually transferred.
        /// </summary>
        public Error Write(byte[] buffer, int timeout, out int transferLength)
        {
            cliente.SendTimeout = timeout;
            cliente.GetStream().Write(buffer, 0, buffer.Length);
            transferLength = buffer.Length;
            return Error.Success;
        }
    }

    public class UsbEndpointReader
    {
        private readonly TcpClient cliente;

        internal UsbEndpointReader(TcpClient cliente) { this.cliente = cliente; }

        public Error Read(byte[] buffer, int timeout, out int transferLength)
        {
            transferLength = 0;
            if (!cliente.Client.Poll(timeout * 1000, SelectMode.SelectRead)) return Error.Timeout;
            transferLength = cliente.GetStream().Read(buffer, 0, buffer.Length);
            return transferLength > 0 ? Error.Success : Error.Io;
        }
    }
}
