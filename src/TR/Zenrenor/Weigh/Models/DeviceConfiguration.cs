/*
 * Describes how a device is reached, either by serial settings (port, baud rate, parity, data and
 * stop bits, handshake) or by IP and port. It also wraps a response that carries a code, a message
 * and a configuration.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class DeviceConfiguration
    {
        public int idDeviceConfiguration { get; set; }
        public int idCommunicationType { get; set; }

        public int idDevice { get; set; }
        public string vName { get; set; }
        public string vPortName { get; set; }
        public int iBaudRate { get; set; }
        public int iParity { get; set; }
        public int iDataBits { get; set; }
        public int iStopBits { get; set; }
        public int iHandshake { get; set; }
        public string vIp { get; set; }
        public string iPort { get; set; }
        public string vEndControl { get; set; }
        public int iStatus { get; set; }
        public string dtCreation { get; set; }
        public string dtLastUpdate { get; set; }

        public DeviceConfiguration() { }

    }

    /// <summary>
    /// Response envelope whose data is the all-string InfoDeviceConfiguration rather than this
    /// int-typed class, so values must be converted to move between the two.
    /// </summary>
    public class DeviceConfigurationResponse
    {
        public int code { get; set; }
        public string message { get; set; }
        public InfoDeviceConfiguration data { get; set; }

        public DeviceConfigurationResponse() { }
    }
}
