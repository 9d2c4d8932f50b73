// Stand-in for the DualConnector library of Verifone terminals (DCLink, SAPacket, ISAPacket), a
// vendor library and device that can't be had here. A plain terminal: it answers each operation code
// VerifonePOS sends from the request it got and from its journal of operations (a file per terminal in
// the temp folder), with texts in the terminal's Cyrillic coding of Georgian. Every answer but a copy
// gets the next receipt number, kept with its receipt; a day close starts a new day.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DualConnector
{
    public interface ISAPacket
    {
        string Amount { get; set; }
        string CurrencyCode { get; set; }
        int OperationCode { get; set; }
        string TerminalID { get; set; }
        int ProcessingFlag { get; set; }
        string AuthorizationCode { get; set; }
        string ReferenceNumber { get; set; }
        int CommandMode2 { get; set; }
        string AdditionalData { get; set; }
        int Status { get; set; }
        string TextResponse { get; set; }
        string ResponseCodeHost { get; set; }
        string ReceiptData { get; set; }
    }

    public class SAPacket : ISAPacket
    {
        public string Amount { get; set; }
        public string CurrencyCode { get; set; }
        public int OperationCode { get; set; }
        public string TerminalID { get; set; }
        public int ProcessingFlag { get; set; }
        public string AuthorizationCode { get; set; }
        public string ReferenceNumber { get; set; }
        public int CommandMode2 { get; set; }
        public string AdditionalData { get; set; }
        public int Status { get; set; }
        public string TextResponse { get; set; }
        public string ResponseCodeHost { get; set; }
        public string ReceiptData { get; set; }
    }

    public class DCLink : IDisposable
    {
        // "დამტკიცდა" (approved), "უარყოფილია" (declined) and the operation names in the terminal's coding.
        private const string Approved = "пмяехйыпм";
        private const string Declined = "имдзкрйцйм";
        private static readonly Random Numbers = new Random();
        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>
        {
            { "1", "смпмщпм" },         // გადახდა, payment
            { "4", "двьвдомцй" },       // რევერსალი, reversal
            { "29", "пмэдиювэм" },      // დაბრუნება, refund
            { "59", "пгйо пмщидьм" },   // დღის დახურვა, day close
            { "26", "хмьнйдй" },        // კავშირი, connection
        };

        public string ErrorDescription { get; private set; }

        public int InitResources()
        {
            ErrorDescription = "";
            return 0;
        }

        public int Exchange(ref ISAPacket request, ref ISAPacket response, int timeout)
        {
            int code = request.OperationCode;
            bool copy = code == 63 && request.CommandMode2 == 22;
            string name;
            // ქვითრის ასლი (receipt copy) or X ანგარიში (X report)
            if (code == 63)
                name = copy ? "Яьйждйо моцй" : "X мюсмдйнй " + request.CommandMode2;
            else if (!Names.TryGetValue(code.ToString(), out name))
            {
                ErrorDescription = "Unknown operation code " + code;
                return 2;
            }
            if (string.IsNullOrEmpty(request.TerminalID))
            {
                ErrorDescription = "TerminalID is required";
                return 1;
            }

            // A journal line: receipt number, operation code, amount, currency, RRN, then the receipt's lines.
            var journal = Path.Combine(Path.GetTempPath(), "dualconnector-" + request.TerminalID + ".txt");
            var operations = File.Exists(journal) ? File.ReadAllLines(journal).Select(line => line.Split('\t')).ToList() : new List<string[]>();
            string asked = request.AdditionalData, rrn = request.ReferenceNumber;
            var kept = copy ? operations.FirstOrDefault(o => o[0] == asked) : null;
            bool refused = copy ? kept == null : code == 4 && (!operations.Any(o => o[1] == "1" && o[4] == rrn) || operations.Any(o => o[1] == "4" && o[4] == rrn));
            response.Status = refused ? 0 : 1;
            response.ResponseCodeHost = refused ? "100" : "000";
            response.TextResponse = refused ? Declined : Approved;
            if (refused)
            {
                response.ReceiptData = name + "\r\nTID: " + request.TerminalID + "\r\n" + Declined;
                return 0;
            }

            bool money = code == 1 || code == 4 || code == 29;
            string number = copy ? kept[0] : (operations.Count + 1).ToString();
            response.AuthorizationCode = money ? request.AuthorizationCode ?? Numbers.Next(100000, 999999).ToString() : null;
            response.ReferenceNumber = money ? rrn ?? DateTime.Now.ToString("yyMMdd") + number.PadLeft(6, '0') : null;
            response.AdditionalData = number;
            if (copy)
            {
                response.ReceiptData = name + "\r\n" + string.Join("\r\n", kept.Skip(5));
                return 0;
            }

            // Reports count and total the payments, refunds and reversals since the last day close.
            string report = "";
            if (code == 59 || code == 63)
            {
                var day = operations.Skip(operations.FindLastIndex(o => o[1] == "59") + 1).Where(o => o[1] == "1" || o[1] == "4" || o[1] == "29").ToList();
                foreach (var kind in new[] { "1", "29", "4" })
                    report += "\r\n" + Names[kind] + " " + day.Count(o => o[1] == kind) + " " + day.Where(o => o[1] == kind).Sum(o => long.Parse(o[2]));
                if (request.CommandMode2 == 21)
                    report += string.Concat(day.Select(o => "\r\n" + o[0] + " " + Names[o[1]] + " " + o[2] + " " + o[3] + " RRN: " + o[4]));
            }
            response.ReceiptData = name + "\r\nTID: " + request.TerminalID
                + (money ? "\r\n" + request.Amount + " " + request.CurrencyCode + "\r\nRRN: " + response.ReferenceNumber + "\r\nAUTH: " + response.AuthorizationCode : "")
                + report + "\r\nЯьйжмдй " + number // ქვითარი, receipt
                + (request.ProcessingFlag == 106 ? "\r\nCASH" : "") + "\r\n" + Approved;
            File.AppendAllLines(journal, new[] { string.Join("\t", number, code, request.Amount, request.CurrencyCode, response.ReferenceNumber, response.ReceiptData.Replace("\r\n", "\t")) });
            return 0;
        }

        public void Dispose()
        {
        }
    }
}
