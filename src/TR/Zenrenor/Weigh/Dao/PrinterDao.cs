/*
 * Prints weighing tickets on a serial printer. Each printing method follows the same steps on the
 * shared static port. It closes the port, sets it to 19200 baud, 8 data bits, no parity, one stop
 * bit and no handshake, and takes the port name from LoadPort. It then reopens the port, builds a
 * plain-text ticket and passes it to PrintTicket, which writes ASCII bytes plus a fixed two-byte
 * command. Ticket data comes either from an in-memory Transaction or from a SQLite transaction row
 * joined with user, product, product type and business unit tables. PrintTicketZPL writes a fixed
 * ZPL label to whatever port state the previous caller left.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao;

public class PrinterDao
{
    /// <summary>
    /// Shared by every method and kept across calls. PrintTicket and PrintTicketZPL neither
    /// configure nor open it, so they depend on a caller having opened it first.
    /// </summary>
    public static SerialPort serialPort = new SerialPort();

    /// <summary>
    /// Prints a ticket built from the given transaction's fields. Errors go to a message box
    /// instead of reaching the caller.
    /// </summary>
    public static bool getPrinterByFolio(Transaction transaction)
    {
        var res = false;
        try
        {
            // The port must be closed before PortName is changed, because SerialPort throws
            // InvalidOperationException when the name is set on an open port.
            if (serialPort.IsOpen)
                serialPort.Close();

            // If LoadPort returns an empty string, this setter throws ArgumentException and
            // control jumps to the catch block.
            serialPort.PortName = LoadPort();
            serialPort.BaudRate = 19200;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.Handshake = Handshake.None;
            serialPort.DataBits = 8;

            // Open throws when the named port does not exist or is already in use, so the IsOpen
            // check below is reached only after a successful open.
            if (!serialPort.IsOpen)
                serialPort.Open();

            if (serialPort.IsOpen)
            {
                var resultText = "-----------------------------------------------";
                resultText += "\n\n";
                // For Folio "A1" and Code "X" this line reads "Folio:A1\t\t\tCode:X".
                resultText = resultText + "Folio:" + transaction.Folio + "\t\t\tCode:" + transaction.Code;
                resultText += "\n\n";
                resultText = resultText + "Weight:" + transaction.Weight;
                resultText += "\n";
                resultText = resultText + "Net weight:" + transaction.NetWeight + "\t\tTare:" + transaction.Tare;
                resultText += "\n";
                resultText = resultText + "Total Pieces:" + transaction.TotalPieces;
                resultText += "\n";
                // With a comment there is one blank line, the comment line, then three blank lines
                // before Date; without one, Date follows after two blank lines.
                if (transaction.Comment != "")
                    resultText = resultText + "\nComment:" + transaction.Comment + "\n\n";
                resultText += "\n\n";
                resultText = resultText + "Date:" + transaction.Creation;
                resultText += "\n\n";
                resultText += "-----------------------------------------------";
                // Six trailing newlines feed paper past the closing rule before PrintTicket sends
                // its fixed command.
                resultText += "\n\n\n\n\n\n";
                PrintTicket(resultText);
            }

            return res;
        }
        catch (Exception e)
        {
            // Port configuration failures, open failures and exceptions rethrown by PrintTicket
            // all end up in this message box.
            MessageBox.Show(e.Message);
            return res;
        }
    }

    /// <summary>
    /// Loads a transaction by id from SQLite and prints a richer ticket that adds business unit,
    /// product name, product type and theoretical weight.
    /// </summary>
    public static bool getPrinterById(int idTransaction)
    {
        var res = false;
        // This connection is closed when the method returns, on every path.
        using var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
        connection.Open();
        try
        {
            // The LEFT JOINs keep the transaction row even when its user, product, product type or
            // business unit is missing; those columns then read as DBNull.
            var command =
                new SqliteCommand(
                    "SELECT tdTransaction.idTransaction,tdTransaction.vFolio,tdTransaction.idUser,tcUser.vEmail,tcProduct.vName,tcProduct.idProductType,tcProductType.vProductType,tcProduct.idBusinessUnit,tcBusinessUnit.vBusinessUnit,tcProduct.fTheoreticalWeight,tcProduct.vCode,tdTransaction.fWeight,tdTransaction.fTare,tdTransaction.fNetWeight,tdTransaction.iTotalPieces,tdTransaction.vComment,tdTransaction.iStep,tdTransaction.dtLastUpdate FROM tdTransaction LEFT JOIN tcUser ON tcUser.idUser = tdTransaction.idUser LEFT JOIN tcProduct ON tcProduct.idProduct = tdTransaction.idProduct LEFT JOIN tcProductType ON tcProductType.idProductType = tcProduct.idProductType LEFT JOIN tcBusinessUnit ON tcBusinessUnit.idBusinessUnit = tcProduct.idBusinessUnit WHERE idTransaction = $idTransaction;",
                    connection);
            // The id is passed as a bound parameter instead of being concatenated into the SQL
            // text.
            command.Parameters.AddWithValue("$idTransaction", idTransaction);
            // The query runs before the port is touched, so a database error reaches the catch
            // without closing or reopening the port.
            var reader = command.ExecuteReader();

            if (serialPort.IsOpen)
                serialPort.Close();

            serialPort.PortName = LoadPort();
            serialPort.BaudRate = 19200;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.Handshake = Handshake.None;
            serialPort.DataBits = 8;

            if (!serialPort.IsOpen)
                serialPort.Open();

            if (serialPort.IsOpen)
            {
                var resultText = "-----------------------------------------------";
                // When no row matches, the loop body never runs and the printed ticket holds only
                // the top rule and the feed lines. Each matching row appends its own block closed
                // by a rule.
                while (reader.Read())
                {
                    resultText += "\n\n";
                    resultText = resultText + "Folio:" + reader["vFolio"] + "\t" + reader["vBusinessUnit"] +
                                 "\t\tCode:" + reader["vCode"];
                    resultText += "\n\n";
                    resultText += reader["vName"];
                    resultText += "\n";
                    resultText += reader["vProductType"];
                    resultText += "\n\n";
                    // The value goes through ToString and then float.Parse. A DBNull gives an
                    // empty string, which float.Parse rejects with FormatException, so a row with
                    // no weight shows an error instead of printing.
                    resultText = resultText + "Weight:" + float.Parse(reader["fWeight"].ToString());
                    resultText += "\n";
                    // Theoretical weight comes from the joined product. A transaction with no
                    // matching product therefore fails here in the same way.
                    resultText = resultText + "T. Weight:" + float.Parse(reader["fTheoreticalWeight"].ToString()) +
                                 "\t\tTare:" + float.Parse(reader["fTare"].ToString());
                    resultText += "\n";
                    resultText = resultText + "Net weight:" + float.Parse(reader["fNetWeight"].ToString()) +
                                 "\t\tTotal Pieces:" + int.Parse(reader["iTotalPieces"].ToString());
                    resultText += "\n";
                    // A DBNull comment converts to an empty string, so the comment section is
                    // skipped for it.
                    if (reader["vComment"].ToString() != "")
                        resultText = resultText + "\nComment:" + reader["vComment"] + "\n\n";
                    resultText += "\n\n";
                    resultText = resultText + "Date:" + reader["dtLastUpdate"];
                    resultText += "\n\n";
                    resultText += "-----------------------------------------------";
                }

                resultText += "\n\n\n\n\n\n";
                PrintTicket(resultText);
            }

            return res;
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message);
            return res;
        }
    }


    /// <summary>
    /// Returns the full file content as the port name. The file must therefore hold only the name,
    /// because nothing is trimmed.
    /// </summary>
    public static string LoadPort()
    {
        string text = "";
        try
        {
            // The relative path resolves against the process's current working directory.
            using (var sr = new StreamReader("Sources\\printer.txt"))
            {
                text = sr.ReadToEnd();
                Console.WriteLine(sr.ReadToEnd());
            }
        }
        catch (IOException e)
        {
            // FileNotFoundException and DirectoryNotFoundException derive from IOException, so a
            // missing file yields an empty name. Other exception types propagate to the caller's
            // catch.
            Console.WriteLine("The file could not be read:");
            Console.WriteLine(e.Message);
        }

        return text;
    }

    /// <summary>
    /// Sends the text followed by a fixed two-byte command. Exceptions are logged to the console
    /// and rethrown, so callers report a failed write.
    /// </summary>
    public static void PrintTicket(string weightResult)
    {
        try
        {
            var text = new byte[weightResult.Length];
            // ASCII encoding replaces every non-ASCII character with '?'; for example, "é" in a
            // comment prints as "?".
            text = System.Text.Encoding.ASCII.GetBytes(weightResult);
            serialPort.Write(text, 0, text.Length);
            // The command is written after the text so that it acts on content already sent.
            var cmd = new byte[] { 0x1B, 0x69 };
            serialPort.Write(cmd, 0, cmd.Length);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            throw;
        }
    }

    /// <summary>
    /// Sends one fixed ZPL label that takes no input. It does not open or configure the port, so it
    /// works only after another method has left the port open. Exceptions are logged to the console
    /// and not rethrown.
    /// </summary>
    public static void PrintTicketZPL()
    {
        try
        {
            // This is a verbatim string passed to string.Format with no arguments. Any brace added
            // to the label must be doubled, and each doubled quote stands for one quote character.
            // ~DG stores a graphic that ^XG recalls later in the same ^XA to ^XZ label, and ^PQ001
            // asks for one copy.
            var myString = string.Format(@"~JO
 ^XA
      ~DGR:SSGFX000.GRF,3630,11,K01MFC,K0C,J018N080,J031MFC,J023MFE,K07NF20,K0OF30,J09OF18,J09OF88,J01OF88,J03OFCC,J03OFE4,I023OFE0,I07PFE0,I04QF0,I04QF9,:I0CQF9,I0RF9,0013MFC03F980,0011MFC01FFC0,0011MFC01FE40,0011MFC01FC40,:0013MFC01FC40,003NFC01FC40,I07MFC01FEC0,I07MFC01FFC0,I07MFC01FF,I07F8M01FF,I07FN01FF,:0067FN01FF,007FFN01FF,009FFN01FF,009FFN01FF30,009FFN01IF0,009FFN01FFC8,:009FFDKF801FFC8,009NFC01FFC8,:::01OFC01FFC8,:027NFC01FFC8,023NFC01IFC,:023JFCI07KF6,023JFJ01JFE2,023IFEK0JFE2,:023IFCK07IFE2,023IF8K03IFE2,023IFL01IFE2,023FFEM0IFE2,023FFEM07FFE2,027FFCM07FFE2,037FFCM03FFE2,03IFC007F8001FFE2,07IF800FFC001FFE2,05IF001IF001FFE2,04IF003IF801IF6,00IF007IFC01IFE,00IF007IFC01JF,:00IF007IFC01IF9,:00IF007IFC01IF8,:00IF003IF801IF8,00IF001IF001IF8,00IF800FFC001IF8,00IFCM03IF8,00IFCM07IF8,:00IFEM07IF8,00IFEM0JF8,04JFL01JF8,04JF8K03JF8,0KFCK07JF8,0KFEK0KF8,0LFCI03KF8,1LFEI07KF8,1VF8,13UF9,13UFD,13VF,13IF8M03JF80,13IFN01JF80,13IFN01JFC0,::13IFN01IFE40,::::13IF8M01IFE40,13OFE01IFE40,13LFE7FE01IFE40,13LF83FE01IFE40,13LF07FE01IFE40,13KF807FE01IFE40,13KF007FE01IFE40,13JF8007FC01IFE40,13IFEI03FC01IFE40,:13IFCI01FC01IFE40,13IF8M01IFE40,13IFN01IFE40,:13IFN03IFE40,13IFN07IFE40,13IF002K07IFE40,13IF007K0JFE40,13IF00F8J0JFE40,13IF01FCI01JFE40,13IF0IF800KFE40,13IF9QFE40,13UFE40,:::13IFN01IFE40,::::1JFN01IFE40,:3JFN01IFE40,:3JF8M01IFE40,3PFE01IFE40,3MFC7FE01IFE40,3MF87FE01IFE40,3LFE07FE01IFE40,3LF807FE01IFE40,3KFE007FE01IFE40,3KFI07FC01IFE40,3JFEI03FC01IFE40,3JF8I01F801IFE40,3JFK04001IFE40,3JFN01IFE40,3JFN03IFE40,3JFN07IFE40,:3JF003K07IFE40,3JF0078J0JFE40,3JF01FCI01JFE40,3JF03FEI03JFE40,3JF1JF07KFE40,3JFBQFE40,3VFE40,::3JFN01IFE40,::::::::::3JF007803E01IFE40,3JF007C07E01IFE40,3JF007807E01IFE40,::::::::::::3JF007C07E01IFE40,3JF007C0FE01IFE40,3JF007IFE01IFE40,3VFE40,3RFBIFE40,3RF1IFE40,3QFC1IFE40,3QF01IFE40,3PFC01IFE40,3OFC001IFE40,3OF8001IFE40,3NFEI01IFE40,3NF8I01IFE40,3MFEJ01IFE40,1MFK03IFE40,1MFK07IFE40,13IFM03JFE40,:13IFL01KFE40,13IFL03KFE40,13IFK03LFE40,:13IFL03KFE40,13IFL01KFE40,13IFM03JFE40,13IFM01JFE40,13LFK07IFE40,13LF8J03IFE40,13LFEJ01IFE40,13MF8I01IFE40,13MFEI01IFE40,13NF8001IFE40,13NFC001IFE40,13OFC01IFE40,13PF01IFE40,13PFC1IFE40,:13QF1IFE40,13QFBIFE40,13UFE40,::::::::::13KFE03MFE40,13JFCJ03FFC00640,13JF8J01FF8002C0,13IFEL03CJ040,13IFCL03C,13IF80JF0080FE0,13IF01E00F8001FF0,13IF03C007F003FFE,13FFE06J0780780F80,1IFE0EJ03C07007C0,1IFE0EK0F06001F8,1IFE0EK078CI03C,0IFE0EK03FCI01FF00IFE0EK01FEJ0FC00DFFC0EK01DEJ0F8004FF80EK078607FFE,04FC01CK0E0607380,00F0038K0E02060,00800F8J01806060,04001EK03806030,0400FCK07006030,I01F8K07007038,I0FFL0300F838,007FM0301IFC,01FN0181879E,03EN0183020E,06P0CJ07,1EM0FFC4J03,38L07E06K03,6M0FN03,CL01EN01,CL03O0180,CL06J08J0180,6L0CJ08J0180,7P018J0180,3P018J0180,1P018J01,18O038J01,18O038J03,:1CI02K018J03,1C001EK018J03,:0C0038K018J03,07007L0184I03,0380EN04I03,0380E06L04I03,0180E03L04I03,0180E018K04I03,0380E00CK04I03,0380E004K04I03,::0180C006O03,00F081E6O03,007981C3K01I03,003F8181O03,001F8101O06,I0DC001O0E,I0CE001I01K0E,I0CE001I03K0E,I0CE00106078I01C,I0CE00107078I038,I07E003078F8I038,I07C0E307FF8I070,I03C1E7JF8I060,I01E007F801C020E0,J0E007CI0E021C0,J0700EJ07021C0,00603FFCJ03021CI070003I0F800803831C003C0001L01F01831C00FC0001K07FF00C39E1FFC0001K0IF80770F3FF8000118001IFC03E07IF,0011FE0JFE01E03E1E,0013FF9KF007I03C,I0CNF80380078,I04NFC01C00E0,I04NFE01F07C0,I04OFC07FF,I04OFE,I077OF,I023OF,J03OF80,J03OFC0,J01OFC0,07809OF88,J09OF88,K0OF10,078007NF20,078023MFE,078031MFC40,J018N0C0,,07I01MFC,


  ^FO050,030^GB1104,4,4^FS
  ^FO1150,030^GB4,1480,4,^FS

  ^FO1050,160^XGR:SSGFX000.GRF,800,100^FS
  ^FO1030,610^GB120,4,4^FS
  ^FO1040,630^A0R,60,60^FR^FDALMACEN:^FS
  ^FO1040,980^A0R,80,80^FR^FD4200^FS
  ^FO1030,030^GB4,1480,4,^FS
  ^FO950,050^A0R,40,30^FR^FDDOC SAP:^FS
  ^FO920,200^A0R,80,90^FR^FD5012680096^FS
  ^FO910,030^GB4,900,4,^FS
  ^FO860,050^A0R,40,30^FR^FDSKU:^FS
  ^FO720,050^A0R,130,110^FR^FD1LAAC-0022^FS
  ^FO700,030^GB4,900,4,^FS
  ^FO650,050^A0R,40,30^FR^FDFOLIO:^FS
  ^FO490,050^A0R,140,110^FR^FD00001^FS
  ^FO500,030^GB4,1480,4,^FS
  ^FO500,930^GB530,4,4^FS
  ^FO530,970
  ^BQN,2,9,Q^FDMA,00001|5012680096|1LAAC-0022|200.000|PZD^FS
   ^FO450,050^A0R,40,30^FR^FDDESCRIPCION:^FS
   ^FO380,050^A0R,60,40^FR^FDL.AI 201 LP:4N+PVC 2L:2B C.22 36""X120""^FS
   ^FO360,030^GB4,1480,4,^FS
   ^FO360,1220^GB140,4,4^FS
      ^FO450,1240^A0R,40,30^FR^FDCENTRO:^FS^FO360,1240^A0R,80,80^FR^FD7500^FS
    ^FO310,050^A0R,40,30^FR^FDPESAJE:^FS
    ^FO150,050^A0R,130,110^FR^FD3340.000^FS
    ^FO150,650^A0R,120,65^FR^FDKG^FS
    ^FO120,800^GB240,4,4^FS
    ^FO310,830^A0R,40,30^FR^FDCANTIDAD:^FS

    ^FO150,830^A0R,130,110^FR^FD200.000^FS
    ^FO150,1350^A0R,120,65^FR^FDPZD^FS
    ^FO120,030^GB4,1480,4,^FS^FO060,050^A0R,40,45^FR^FD271825^FS
    ^FO060,900^A0R,40,30^FR^FDFECHA ENTRADA:^FS
    ^FO060,1150^A0R,40,45^FR^FDFebrero 02, 2024^FS
    ^FO050,030^GB4,1480,4,^FS
    ^FO050,1510^GB1104,4,4^FS
    ^PQ001
      ^XZ
  ");

            // This write matches PrintTicket: ASCII bytes first, then the same two-byte command.
            var text = new byte[myString.Length];
            text = System.Text.Encoding.ASCII.GetBytes(myString);
            serialPort.Write(text, 0, text.Length);
            var cmd = new byte[] { 0x1B, 0x69 };
            serialPort.Write(cmd, 0, cmd.Length);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }


    /// <summary>
    /// Builds the same ticket as getPrinterByFolio but reports the outcome as a JSON string with
    /// code and message fields instead of a message box.
    /// </summary>
    public static async Task<string> print(Transaction transaction)
    {
        var returnMessage = "";
        try
        {
            if (serialPort.IsOpen)
                serialPort.Close();

            serialPort.PortName = LoadPort();
            serialPort.BaudRate = 19200;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.Handshake = Handshake.None;
            serialPort.DataBits = 8;

            if (!serialPort.IsOpen)
                serialPort.Open();

            if (serialPort.IsOpen)
            {
                var resultText = "-----------------------------------------------";
                resultText += "\n\n";
                resultText = resultText + "Folio:" + transaction.Folio + "\t\t\tCode:" + transaction.Code;
                resultText += "\n\n";
                resultText = resultText + "Weight:" + transaction.Weight;
                resultText += "\n";
                resultText = resultText + "Net weight:" + transaction.NetWeight + "\t\tTare:" + transaction.Tare;
                resultText += "\n";
                resultText = resultText + "Total Pieces:" + transaction.TotalPieces;
                resultText += "\n";
                if (transaction.Comment != "")
                    resultText = resultText + "\nComment:" + transaction.Comment + "\n\n";
                resultText += "\n\n";
                resultText = resultText + "Date:" + transaction.Creation;
                resultText += "\n\n";
                resultText += "-----------------------------------------------";
                resultText += "\n\n\n\n\n\n";
                PrintTicket(resultText);
            }


            // Success is reported whenever the port opened and the write did not throw; a failed
            // write in PrintTicket lands in the catch below.
            returnMessage =
                JsonConvert.SerializeObject(new
                    { code = Common.Common.CODE_SUCCESS, message = "Folio printed" });
        }
        catch (Exception)
        {
            // Any failure, whether an empty or unknown port name, a busy port or a failed write,
            // is reported with this one message.
            returnMessage =
                JsonConvert.SerializeObject(new
                    { code = Common.Common.CODE_ERROR, message = "Printer not found" });
        }

        // The caller always receives serialized JSON, never an exception, from this method.
        return returnMessage;
    }
}
