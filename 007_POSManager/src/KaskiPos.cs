/*
 * Drives a network card terminal over plain HTTP. Each operation sends a GET that starts a
 * process, then polls a status endpoint with the returned processId once a second until it reports
 * success or failure. The reply is mapped into PosTerminalResponse, with StatusId 1 for success
 * and -2000 for every failure. On success the receipt text is built locally from the cheque
 * details by PrintableDataGenerator. The classes at the end map the JSON replies through
 * Newtonsoft property names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;

namespace POSManager
{
    public static class KaskiPos
    {
        /// <summary>
        /// Starts a payment and waits for its outcome. owncheque is the inverse of has_printer: for
        /// 1500 cents with has_printer false the query is payment?amount=1500&amp;owncheque=true,
        /// and with true it sends owncheque=false. bool.ToString gives "True"/"False", hence the
        /// ToLower.
        /// </summary>
        public static async Task<PosTerminalResponse> MakePayment(string ip_address, int amount_cents, bool has_printer)
        {
            // A fresh invoker per call with a 20-second timeout; the using block disposes it on
            // every return, including the ones inside the polling loop.
            using (var invoker = new ApiInvoker() { BaseUrl = "http://" + ip_address + "/", TimeOutSec = 20 })
            {

                KasProcess process = await invoker.InvokeRequestAsync<KasProcess>("GET", string.Format("payment?amount={0}&owncheque={1}", amount_cents, has_printer == false ? true.ToString().ToLower() : false.ToString().ToLower()), null);

                // The start reply must carry status wait, compared case-insensitively. Anything
                // else, or no reply at all, fails with the server message or, when that is null,
                // the invoker's ErrorEx.
                if (process == null || string.IsNullOrWhiteSpace(process.Status) || process.Status.ToLower() != "wait")
                    return new PosTerminalResponse() { StatusId = -2000, StatusMessage = process?.ErrorMessage ?? invoker.ErrorEx };

                // Polls the same processId once per second. The loop exits only through one of the
                // returns below, so a terminal that keeps answering wait keeps this call pending.
                for (; ; )
                {
                    KasCheque res = await invoker.InvokeRequestAsync<KasCheque>("GET", "status?processId=" + process.ProcessId, null);
                    // A missing reply or blank status ends polling at once as a failure.
                    if (res == null || string.IsNullOrWhiteSpace(res.Status))
                        return new PosTerminalResponse() { StatusId = -2000, StatusMessage = res?.ErrorMessage ?? invoker.ErrorEx };

                    switch (res.Status.ToLower())
                    {
                        case "fail":
                            // The message joins status and reason: status "fail" with message "X"
                            // gives "fail X".
                            return new PosTerminalResponse() { StatusId = -2000, StatusMessage = res?.Status + " " + (res?.ErrorMessage ?? invoker.ErrorEx) };
                        case "wait":
                            await Task.Delay(1000);
                            // break leaves only the switch, so the for loop issues the next status
                            // request.
                            break;
                        case "success":
                            // Success fills the result from chequeInfo and returns a single
                            // locally built receipt string as Receipts.
                            return new PosTerminalResponse()
                            {
                                StatusId = 1,
                                StatusMessage = res.Status,
                                AuthorizationCode = res.CequeInfo.AuthorizationCode,
                                Rrn = res.CequeInfo.Rrn,
                                OperationId = res.TransactionId.ToString(),
                                ResponseCodeHost = res.CequeInfo.HostResponseCode,
                                Receipts = new List<string>() { PrintableDataGenerator(res)},
                            };
                        default:
                            // Any other status string is treated as failure with a fixed message.
                            return new PosTerminalResponse() { StatusId = -2000, StatusMessage = "unkown error"};
                    }
                }
            }
        }

        /// <summary>
        /// Refunds the card transaction identified by transaction_id for amount_cents. The
        /// owncheque inversion, the start check, the polling and the result mapping match
        /// MakePayment.
        /// </summary>
        public static async Task<PosTerminalResponse> MakeReversal(string ip_address, int amount_cents, string transaction_id, bool has_printer)
        {
            using (var invoker = new ApiInvoker() { BaseUrl = "http://" + ip_address + "/", TimeOutSec = 20 })
            {

                KasProcess process = await invoker.InvokeRequestAsync<KasProcess>("GET", string.Format("refund?method=card&amount={0}&transactionId={1}&owncheque={2}", amount_cents, transaction_id, has_printer == false ? true.ToString().ToLower() : false.ToString().ToLower()), null);

                if (process == null || string.IsNullOrWhiteSpace(process.Status) || process.Status.ToLower() != "wait")
                    return new PosTerminalResponse() { StatusId = -2000, StatusMessage = process?.ErrorMessage ?? invoker.ErrorEx };

                for (; ; )
                {
                    KasCheque res = await invoker.InvokeRequestAsync<KasCheque>("GET", "status?processId=" + process.ProcessId, null);
                    if (res == null || string.IsNullOrWhiteSpace(res.Status))
                        return new PosTerminalResponse() { StatusId = -2000, StatusMessage = res?.ErrorMessage ?? invoker.ErrorEx };

                    switch (res.Status.ToLower())
                    {
                        case "fail":
                            return new PosTerminalResponse() { StatusId = -2000, StatusMessage = res?.Status + " " + (res?.ErrorMessage ?? invoker.ErrorEx) };
                        case "wait":
                            await Task.Delay(1000);
                            break;
                        case "success":
                            return new PosTerminalResponse()
                            {
                                StatusId = 1,
                                StatusMessage = res.Status,
                                AuthorizationCode = res.CequeInfo.AuthorizationCode,
                                Rrn = res.CequeInfo.Rrn,
                                OperationId = res.TransactionId.ToString(),
                                ResponseCodeHost = res.CequeInfo.HostResponseCode,
                                Receipts = new List<string>() { PrintableDataGenerator(res) },
                            };
                        default:
                            return new PosTerminalResponse() { StatusId = -2000, StatusMessage = "unkown error" };
                    }
                }
            }
        }

        /// <summary>
        /// Builds a plain-text receipt: CRLF-separated header lines (store, city, address, status),
        /// then one labeled line per field. It reads res.CequeInfo throughout and is called only
        /// from the success branches.
        /// </summary>
        private static string PrintableDataGenerator(KasCheque res)
        {
            StringBuilder sb = new StringBuilder(res.CequeInfo.StoreName + "\r\n" + res.CequeInfo.City + "\r\n" + res.CequeInfo.Address + "\r\n\r\n" + res.CequeInfo.Status + "\r\n\r\n");
            // The amount label switches to the refund wording only when Type equals "refund"
            // exactly; any other value, including different letter case, gets the payment wording.
            sb.AppendLine("Сумма " + (res.CequeInfo.Type == "refund" ? "возврата" : "оплаты") + ":       " + res.CequeInfo.Amount);
            sb.AppendLine("- - - - - - - - - - - - - - - - - - -");
            // The cheque number line shows the RRN when present and falls back to OrderNumber
            // otherwise.
            if (!string.IsNullOrWhiteSpace(res.CequeInfo.Rrn)) { sb.AppendLine("№ чека (RRN):       " + res.CequeInfo.Rrn); }
            else { sb.AppendLine("№ чека:         " + res.CequeInfo.OrderNumber); }
            sb.AppendLine(string.Format("Дата:               {0:dd.MM.y HH:mm:ss}", res.CequeInfo.Date));
            sb.AppendLine("Бин:                " + res.CequeInfo.Bin);
            sb.AppendLine("ID терминала:       " + res.CequeInfo.TerminalId);
            // The ICC, authorization code and host response code lines are omitted when blank.
            if (!string.IsNullOrWhiteSpace(res.CequeInfo.Icc)) { sb.AppendLine("ICC:                " + res.CequeInfo.Icc); }
            if (!string.IsNullOrWhiteSpace(res.CequeInfo.AuthorizationCode)) { sb.AppendLine("Код авторизации:    " + res.CequeInfo.AuthorizationCode); }
            if (!string.IsNullOrWhiteSpace(res.CequeInfo.HostResponseCode)) { sb.AppendLine("Код отвеота:        " + res.CequeInfo.HostResponseCode); }
            // Shows Method in upper case plus the last six characters of CardMask: "card" with
            // "440043******1234" gives "CARD **1234". Without a mask a fixed label is appended
            // instead.
            sb.AppendLine("Оплачено:             " + res.CequeInfo.Method.ToUpper() + " " + (!string.IsNullOrWhiteSpace(res.CequeInfo.CardMask) ? res.CequeInfo.CardMask.Substring(res.CequeInfo.CardMask.Length - 6, 6) : "с Kaspi Gold"));
            return sb.ToString();
        }

    }

    /// <summary>
    /// Reply to the start request and base of the status reply; the server's message field is read
    /// into ErrorMessage.
    /// </summary>
    public class KasProcess
    {
        [JsonProperty("processId")]
        public string ProcessId { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("message")]
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Status reply. Adds the transaction id, the cheque details used for the response fields and
    /// receipt, and an extra info block.
    /// </summary>
    public class KasCheque : KasProcess
    {
        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }
        [JsonProperty("chequeInfo")]
        public KasCequeInfo CequeInfo { get; set; }
        [JsonProperty("addInfo")]
        public AdditionalInfo AddInfo { get; set; }
    }

    /// <summary>
    /// Cheque details as sent by the terminal; every field is a string, so Amount is printed
    /// unchanged on the receipt.
    /// </summary>
    public class KasCequeInfo
    {
        [JsonProperty("address")]
        public string Address { get; set; }
        [JsonProperty("amount")]
        public string Amount { get; set; }
        [JsonProperty("authorizationCode")]
        public string AuthorizationCode { get; set; }
        [JsonProperty("bin")]
        public string Bin { get; set; }
        [JsonProperty("cardMask")]
        public string CardMask { get; set; }
        [JsonProperty("city")]
        public string City { get; set; }
        [JsonProperty("date")]
        public string Date { get; set; }
        [JsonProperty("hostResponseCode")]
        public string HostResponseCode { get; set; }
        [JsonProperty("icc")]
        public string Icc { get; set; }
        [JsonProperty("method")]
        public string Method { get; set; }
        [JsonProperty("rrn")]
        public string Rrn { get; set; }
        [JsonProperty("orderNumber")]
        public string OrderNumber { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("storeName")]
        public string StoreName { get; set; }
        [JsonProperty("terminalId")]
        public string TerminalId { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Extra info block; its JSON keys are capitalized, unlike those of the other classes.
    /// </summary>
    public class AdditionalInfo
    {
        [JsonProperty("IsOffer")]
        public bool IsOffer { get; set; }
        [JsonProperty("LoanTerm")]
        public int LoanTerm  { get; set; }
        [JsonProperty("OtherCard")]
        public string OtherCard  { get; set; }
    }
}
