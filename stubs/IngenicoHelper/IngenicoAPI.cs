// Stand-in for the Xconnect (Ingenico) terminal driver IngenicoHelper.IngenicoAPI, a device and vendor
// library that can't be had here; compiled into POSManager beside the project's Transaction. A plain
// terminal: it approves amounts in ISO numeric currencies, declines others with "code - text", keeps
// the operations it issued (a file per terminal alias in the temp folder: id, kind, amount), voids only
// those and totals them in its reports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace IngenicoHelper
{
    public class IngenicoAPI
    {
        public string Alias { get; set; }
        public bool HasPrinter { get; set; }

        private string Journal => Path.Combine(Path.GetTempPath(), "xconnect-" + Alias + ".txt");

        private List<string> Issued => File.Exists(Journal) ? File.ReadAllLines(Journal).ToList() : new List<string>();

        public Transaction MakePaymentWithCurrency(long amount, string currency) => Authorize("SALE", amount, currency);

        public Transaction MakeCreditWithCurrency(long amount, string currency) => Authorize("CREDIT", amount, currency);

        private Transaction Authorize(string operation, long amount, string currency)
        {
            Transaction.Receipts.Clear();
            var t = new Transaction { OperationResult = "DECLINED" };
            if (amount <= 0)
                t.ErrorText = "13 - Invalid amount";
            else if (!Regex.IsMatch(currency ?? "", @"^\d{3}$"))
                t.ErrorText = "57 - Currency not supported";
            else
            {
                t.OperationResult = "OK";
                t.OperationID = DateTime.Now.ToString("yyMMddHHmmssfff");
                t.AmountAuthorized = amount;
                t.AuthCode = t.OperationID.Substring(9);
                t.RRN = t.OperationID.Substring(3);
                t.STAN = t.OperationID.Substring(12);
                t.DocumentNr = t.STAN;
                t.CardType = "VISA";
                t.ErrorText = "00 - Approved";
                File.AppendAllLines(Journal, new[] { t.OperationID + " " + operation + " " + amount });
            }
            Transaction.Receipts.Add($"{operation}\nTERMINAL {Alias}\nAMOUNT {amount / 100m:0.00} {currency}\nRRN {t.RRN}\nAUTH {t.AuthCode}\n{t.ErrorText}");
            return t;
        }

        public bool PerformVoid(string operationId)
        {
            Transaction.Receipts.Clear();
            var issued = Issued;
            if (issued.RemoveAll(line => line.Split(' ')[0] == operationId) == 0)
                return false;
            File.WriteAllLines(Journal, issued);
            Transaction.Receipts.Add($"VOID\nTERMINAL {Alias}\nOPERATION {operationId}");
            return true;
        }

        public bool CloseDay()
        {
            Transaction.Receipts.Clear();
            Transaction.Receipts.Add($"CLOSE DAY\nTERMINAL {Alias}\n{Totals()}");
            File.Delete(Journal);
            return true;
        }

        public bool PrintTotals()
        {
            Transaction.Receipts.Clear();
            Transaction.Receipts.Add($"X REPORT\nTERMINAL {Alias}\n{Totals()}");
            return true;
        }

        private string Totals()
        {
            var operations = Issued.Select(line => line.Split(' ')).ToList();
            return $"OPERATIONS {operations.Count}" + string.Concat(new[] { "SALE", "CREDIT" }.Select(kind =>
                $"\n{kind}S {operations.Count(o => o[1] == kind)} {operations.Where(o => o[1] == kind).Sum(o => long.Parse(o[2])) / 100m:0.00}"));
        }

        public void DisposeAPI()
        {
        }
    }
}
