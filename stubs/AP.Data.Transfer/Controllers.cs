// Stand-in for the scale vendor's SDK AP.Data.Transfer (on no package registry): the serial and network scale links.
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using AP.Data.Transfer.Common;
using AP.Data.Transfer.Models;
using AP.Data.Transfer.Sdk.Models;
using AP.Data.Transfer.Utils;

namespace AP.Data.Transfer.Services
{
    using AP.Data.Transfer.Controllers;
    using AP.Data.Transfer.Sdk.Services;

    public static class APCommunicationFactory
    {
        public static object GetCommunication(CommunicationType type, FirmwareVersion firmware)
        {
            if (type == CommunicationType.Socket)
                return new APSocketController();
            return new APSerialPortController();
        }
    }
}

namespace AP.Data.Transfer.Controllers
{
    /// <summary>A scale on a serial port, set up from Sources\serialport.json.</summary>
    public class APSerialPortController
    {
        /// <summary>The scale's weight command (the program's Common.COMMAND_WEIGHT).</summary>
        private const char COMMAND_WEIGHT = 'P';

        private SerialPort serialPort;
        private bool validating;
        private System.Threading.Timer validateTimer;
        private SynchronizationContext validateContext;

        public event EventHandler<APSerialPortDataEventArgs> NewSerialPortDataRecieved;
        public event APCommunicationSignal.ScaleStatus OnScaleStatus;
        public event APCommunicationSignal.CheckNetwork OnCheckNetwork;
        public event APCommunicationSignal.SecurityPermission OnSecurityPermission;
        public event APCommunicationSignal.SocketClosed OnSocketClosed;
        public event Action<APScaleProfile> OnNewFirmware;
        public event Action<APScale> OnOldFirmware;
        public event Action<string> OnNotScale;

        /// <summary>Opens the port; a port that cannot be opened is reported through OnCheckNetwork.</summary>
        public void Sync()
        {
            try
            {
                Open();
            }
            catch (Exception ex)
            {
                OnCheckNetwork?.Invoke(ex.Message);
            }
        }

        /// <summary>
        /// Sends the weight command: a weight in the answer means a scale, anything else (or silence) does not.
        /// The result is raised on the synchronization context that called Validate.
        /// </summary>
        public void Validate()
        {
            validateContext = SynchronizationContext.Current;
            try
            {
                Open();
            }
            catch (Exception ex)
            {
                OnNotScale?.Invoke(ex.Message);
                return;
            }
            validating = true;
            validateTimer = new System.Threading.Timer(_ => EndValidation(null), null, 3000, Timeout.Infinite);
            Write(COMMAND_WEIGHT);
        }

        /// <summary>Opens the port when it is not open, then sends the command; trouble is reported through OnCheckNetwork.</summary>
        public void Write(char command)
        {
            try
            {
                Open();
                serialPort.Write(command.ToString());
            }
            catch (Exception ex)
            {
                OnCheckNetwork?.Invoke(ex.Message);
            }
        }

        public void Disconnect()
        {
            validateTimer?.Dispose();
            if (serialPort == null)
                return;
            serialPort.DataReceived -= DataReceived;
            if (serialPort.IsOpen)
                serialPort.Close();
            serialPort.Dispose();
            serialPort = null;
            OnSocketClosed?.Invoke("Disconnected");
        }

        private void Open()
        {
            if (serialPort != null && serialPort.IsOpen)
                return;
            var settings = APSerialPortSettings.Load();
            serialPort?.Dispose();
            serialPort = new SerialPort(settings.portName)
            {
                BaudRate = int.Parse(settings.baudRate),
                DataBits = int.Parse(settings.dataBits),
                Parity = Enum.Parse<Parity>(settings.parity),
                StopBits = Enum.Parse<StopBits>(settings.stopBits),
                Handshake = Enum.Parse<Handshake>(settings.handshake),
                NewLine = settings.endControlScale == "CRLF" ? "\r\n" : settings.endControlScale == "LF" ? "\n" : "\r",
                ReadTimeout = 2000
            };
            serialPort.DataReceived += DataReceived;
            serialPort.Open();
        }

        private void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                while (serialPort != null && serialPort.BytesToRead > 0)
                {
                    string line = serialPort.ReadLine().Trim();
                    if (line.Length == 0)
                        continue;
                    var scale = APScale.Parse(line);
                    if (validating)
                    {
                        EndValidation(scale);
                        continue;
                    }
                    OnScaleStatus?.Invoke(scale);
                    NewSerialPortDataRecieved?.Invoke(this, new APSerialPortDataEventArgs(scale));
                }
            }
            catch (TimeoutException)
            {
            }
        }

        private void EndValidation(APScale scale)
        {
            if (!validating)
                return;
            validating = false;
            validateTimer?.Dispose();
            void raise()
            {
                if (scale != null && scale.weight != "")
                    OnOldFirmware?.Invoke(scale);
                else
                    OnNotScale?.Invoke(scale?.message ?? "No answer");
            }
            if (validateContext != null)
                validateContext.Post(_ => raise(), null);
            else
                raise();
        }
    }
}

namespace AP.Data.Transfer.Sdk.Services
{
    /// <summary>A network scale: listens on the scale port 9000 and reads the lines each connected scale sends.</summary>
    public class APSocketController
    {
        private const int SCALE_PORT = 9000;

        public Socket serverSocket;

        public event EventHandler<APSerialPortDataEventArgs> NewSerialPortDataRecieved;
        public event Action<string> OnShowMessage;
        public event Action<Socket> OnOffline;
        public event Action OnOnline;
        public event Action<Socket> OnRetry;
        public event Action<APScale> OnDisconnect;
        public event APCommunicationSignal.CheckNetwork OnCheckNetwork;
        public event APCommunicationSignal.SecurityPermission OnSecurityPermission;
        public event APCommunicationSignal.SocketClosed OnSocketClosed;
        public event APCommunicationSignal.ScaleStatus OnScaleStatus;

        public void Init(FirmwareVersion firmware)
        {
            serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            serverSocket.Bind(new IPEndPoint(IPAddress.Any, SCALE_PORT));
            serverSocket.Listen(1);
            OnShowMessage?.Invoke("Listening on port " + SCALE_PORT);
        }

        public void Sync(Socket client)
        {
            OnOnline?.Invoke();
            Task.Run(async () =>
            {
                var buffer = new byte[256];
                var line = new System.Text.StringBuilder();
                APScale last = new APScale();
                try
                {
                    int read;
                    while ((read = await client.ReceiveAsync(buffer, SocketFlags.None)) > 0)
                    {
                        foreach (char c in System.Text.Encoding.ASCII.GetString(buffer, 0, read))
                        {
                            if (c != '\r' && c != '\n')
                            {
                                line.Append(c);
                                continue;
                            }
                            if (line.Length == 0)
                                continue;
                            last = APScale.Parse(line.ToString().Trim());
                            line.Clear();
                            OnScaleStatus?.Invoke(last);
                            NewSerialPortDataRecieved?.Invoke(this, new APSerialPortDataEventArgs(last));
                        }
                    }
                    OnOffline?.Invoke(client);
                }
                catch (SocketException ex)
                {
                    OnCheckNetwork?.Invoke(ex.Message);
                }
                catch (ObjectDisposedException)
                {
                }
                OnDisconnect?.Invoke(last);
            });
        }

        public void Disconnect()
        {
            serverSocket?.Close();
            serverSocket = null;
            OnSocketClosed?.Invoke("Disconnected");
        }
    }
}
