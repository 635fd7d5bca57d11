/*
 * String-only copy of a device configuration, with every field held as text, including ids, baud
 * rate, parity and status. It is the data type inside DeviceConfigurationResponse, so numbers must
 * be parsed before they are used as serial settings.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class InfoDeviceConfiguration
    {

        public string idDeviceConfiguration { get; set; }
        public string idCommunicationType { get; set; }

        public string idDevice { get; set; }
        public string vName { get; set; }
        public string vPortName { get; set; }
        public string iBaudRate { get; set;}
        public string iParity { get; set; }
        public string iDataBits { get; set;}
        public string iStopBits { get; set;}
        public string iHandshake { get; set;}
        public string vIp { get; set; }
        public string iPort { get; set; }
        public string vEndControl { get; set; }
        public string iStatus { get; set; }
        public string dtCreation { get; set; }
        public string dtLastUpdate { get; set; }


        public InfoDeviceConfiguration() { }
    }
}
