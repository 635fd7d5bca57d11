/*
 * Port settings; name, baud rate and data bit are held as text, while parity, stop bit and
 * handshake are integers.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Setting
    {
        public string? PortName { get; set; }
        public string? BaudRate { get; set; }
        public string? DataBit { get; set; }
        public int Parity { get; set; }
        public int StopBit { get; set; }
        public int Handshake { get; set; }
    }
}
