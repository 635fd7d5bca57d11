// Stand-in for the scale vendor's SDK AP.Data.Transfer (on no package registry): the data types the program reads.
namespace AP.Data.Transfer.Common
{
    /// <summary>How the program reaches the scale; the program names one link under several names.</summary>
    public enum CommunicationType
    {
        Serial,
        SERIAL,
        SERIAL_PORT,
        SerialPort,
        COM,
        Socket
    }
}

namespace AP.Data.Transfer.Models
{
    public enum FirmwareVersion
    {
        New,
        B,
        FirmwareV310,
        V2,
        R9_20
    }

    /// <summary>One reading of the scale: the weight and unit it sent, and the whole line as message.</summary>
    public class APScale
    {
        public string weight { get; set; } = "";
        public string unit { get; set; } = "";
        public string message { get; set; } = "";

        /// <summary>Reads a line such as "  12.345 kg" (weight, then an optional kg/lb/oz unit).</summary>
        public static APScale Parse(string line)
        {
            var scale = new APScale { message = line ?? "" };
            var match = System.Text.RegularExpressions.Regex.Match(scale.message, @"([-+]?\d+(?:[.,]\d+)?)\s*(kg|lb|oz)?", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (match.Success)
            {
                scale.weight = match.Groups[1].Value.Replace(',', '.').TrimStart('+');
                scale.unit = match.Groups[2].Value.ToLowerInvariant();
            }
            return scale;
        }
    }

    public class APScaleProfile
    {
    }

    public class APSerialPortDataEventArgs : EventArgs
    {
        public APSerialPortDataEventArgs(APScale scale)
        {
            Scale = scale;
        }

        public APScale Scale { get; }
    }
}

namespace AP.Data.Transfer.Sdk.Models
{
    /// <summary>The port settings kept in Sources\serialport.json; every value is text.</summary>
    public class APSerialPortSettings
    {
        public string portName { get; set; }
        public string baudRate { get; set; }
        public string parity { get; set; }
        public string dataBits { get; set; }
        public string stopBits { get; set; }
        public string handshake { get; set; }
        public string endControlScale { get; set; }

        public static APSerialPortSettings Load()
        {
            string path = Path.Combine("Sources", "serialport.json");
            return Newtonsoft.Json.JsonConvert.DeserializeObject<APSerialPortSettings>(File.ReadAllText(path));
        }
    }
}

namespace AP.Data.Transfer.Utils
{
    using AP.Data.Transfer.Models;

    public static class APCommunicationSignal
    {
        public delegate void ScaleStatus(APScale scale);
        public delegate void CheckNetwork(string message);
        public delegate void SecurityPermission(string message);
        public delegate void SocketClosed(string message);
    }
}
