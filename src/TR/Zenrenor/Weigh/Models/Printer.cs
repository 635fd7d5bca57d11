/*
 * Serial port settings for a printer. Parity, stop bits and handshake use the System.IO.Ports enum
 * types, which match the corresponding SerialPort property types.
 */
using System.IO.Ports;

namespace TR.Zenrenor.Weigh.Models
{
    public class Printer
    {
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; }
        public Handshake Handshake { get; set; }
        public int DataBits { get; set; }

        public Printer() { }
    }
}
