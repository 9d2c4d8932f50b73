// Stand-in for the DualConnector library of Verifone terminals (DCLink, SAPacket, ISAPacket), a
// vendor library and device that can't be had here. A plain terminal: it answers each operation code
// VerifonePOS sends from the request it got, with texts in the terminal's Cyrillic coding of Georgian.
using System;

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
        // "დამტკიცდა" (approved) and the operation names in the terminal's coding.
        private const string Approved = "пмяехйыпм";
        private static readonly Random Numbers = new Random();

        public string ErrorDescription { get; private set; }

        public int InitResources()
        {
            ErrorDescription = "";
            return 0;
        }

        public int Exchange(ref ISAPacket request, ref ISAPacket response, int timeout)
        {
            string name;
            switch (request.OperationCode)
            {
                case 1: name = "смпмщпм"; break;          // გადახდა, payment
                case 4: name = "двьвдомцй"; break;        // რევერსალი, reversal
                case 29: name = "пмэдиювэм"; break;       // დაბრუნება, refund
                case 59: name = "пгйо пмщидьм"; break;    // დღის დახურვა, day close
                case 26: name = "хмьнйдй"; break;         // კავშირი, connection
                // ქვითრის ასლი (receipt copy) or X ანგარიში (X report)
                case 63: name = request.CommandMode2 == 22 ? "Яьйждйо моцй" : "X мюсмдйнй " + request.CommandMode2; break;
                default:
                    ErrorDescription = "Unknown operation code " + request.OperationCode;
                    return 2;
            }
            if (string.IsNullOrEmpty(request.TerminalID))
            {
                ErrorDescription = "TerminalID is required";
                return 1;
            }

            bool money = request.OperationCode == 1 || request.OperationCode == 4 || request.OperationCode == 29;
            response.Status = 1;
            response.ResponseCodeHost = "000";
            response.TextResponse = Approved;
            response.AuthorizationCode = money ? request.AuthorizationCode ?? Numbers.Next(100000, 999999).ToString() : null;
            response.ReferenceNumber = money ? request.ReferenceNumber ?? DateTime.Now.ToString("yyMMddHHmmss") : null;
            response.AdditionalData = request.CommandMode2 == 22 ? request.AdditionalData : null;
            response.ReceiptData = name + "\r\nTID: " + request.TerminalID
                + (money ? "\r\n" + request.Amount + " " + request.CurrencyCode + "\r\nRRN: " + response.ReferenceNumber + "\r\nAUTH: " + response.AuthorizationCode : "")
                + (request.ProcessingFlag == 106 ? "\r\nCASH" : "") + "\r\n" + Approved;
            return 0;
        }

        public void Dispose()
        {
        }
    }
}
