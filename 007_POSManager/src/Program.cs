/*
 * Bridges a caller and a payment terminal through the command line. Main takes one Base64 argument
 * holding UTF-8 JSON and deserializes it into a POSTerminalInfo. It then picks a handler by
 * ProtocolType and, within that, by OperationType. Each handler result, or a locally built error
 * response, goes to TraceInfo, which writes it to standard output as Base64 JSON between tag
 * markers, so the caller reads the outcome from the output stream. Empty input, unparsable input
 * and any exception raised while decoding or dispatching become responses with negative StatusId
 * values.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace POSManager
{
    /// <summary>
    /// Main returns nothing, so results leave the process only through TraceInfo on standard
    /// output.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Drives the outer switch in Main. DualConnector, Xconnect, KaspiKZ and Arcus have cases
        /// there. A request naming TindaUz, PayMe or Click matches no case, and Main then writes
        /// nothing. Integer values follow declaration order, so DualConnector is 0 and Arcus is 6.
        /// </summary>
        public enum TerminalProtocol
        {
            DualConnector,
            Xconnect,
            KaspiKZ,
            TindaUz,
            PayMe,
            Click,
            Arcus
        }
        /// <summary>
        /// Drives the inner switch in Main. Not every protocol handles every member: Xconnect has
        /// no CheckConnection or CopyReceipt case, KaspiKZ handles only Payment and Reversal, and
        /// Arcus has no CheckConnection or CopyReceipt. A pair with no case writes no output.
        /// Values run from Payment as 0 to CopyReceipt as 7.
        /// </summary>
        public enum POSOperationType
        {
            Payment,
            CloseDay,
            CheckConnection,
            Reversal,
            xSummary,
            xDetailed,
            Refund,
            CopyReceipt
        }

        /// <summary>
        /// Shape of the decoded request. JSON keys are bound through the JsonProperty names as
        /// spelled here, including "TransacionId". A property missing from the JSON keeps its
        /// default: 0, false, null, or the first enum member.
        /// </summary>
        private class POSTerminalInfo
        {
            [JsonProperty("ProtocolType")]
            public TerminalProtocol ProtocolType { get; set; }
            [JsonProperty("OperationType")]
            public POSOperationType OperationType { get; set; }
            [JsonProperty("TerminalAlias")]
            public string TerminalAlias { get; set; }
            /// <summary>
            /// Given in major units as a decimal. The DualConnector and Xconnect branches round it
            /// to two places and multiply by 100. KaspiKZ truncates it to an int. Arcus receives it
            /// unchanged.
            /// </summary>
            [JsonProperty("Price")]
            public decimal Price { get; set; }
            /// <summary>
            /// Read only by the Xconnect and KaspiKZ branches.
            /// </summary>
            [JsonProperty("HasPrinter")]
            public bool HasPrinter { get; set; }
            /// <summary>
            /// Used as a key into the Iban dictionary by the DualConnector and Xconnect branches.
            /// An unknown or null code throws inside the try and is reported as -1000. KaspiKZ and
            /// Arcus ignore this value.
            /// </summary>
            [JsonProperty("Currency")]
            public string Currency { get; set; }
            /// <summary>
            /// Serves as the reference number for DualConnector reversal and refund and as the
            /// receipt number for DualConnector CopyReceipt. It is also the transaction identifier
            /// for Xconnect reversal, KaspiKZ reversal and Arcus refund.
            /// </summary>
            [JsonProperty("TransacionId")]
            public string TransacionId { get; set; }
            /// <summary>
            /// Only the DualConnector reversal and refund branches pass this on.
            /// </summary>
            [JsonProperty("AuthCode")]
            public string AuthCode { get; set; }
            /// <summary>
            /// Read only by DualConnector branches. It is forwarded to every DualConnector
            /// operation except Reversal and CheckConnection.
            /// </summary>
            [JsonProperty("CashOperation")]
            public bool CashOperation { get; set; }
        }
        
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(params string[] args)
        {
            
            // Everything from here on, including Base64 decoding, JSON parsing, the currency
            // lookup and the handlers, runs inside this try. Any exception therefore ends in a
            // tagged -1000 response rather than an unhandled crash.
            try
            {
                // Only args[0] is read, and any further arguments are ignored. With no arguments
                // the run reports -100 and stops.
                if (args == null || args.Length == 0)
                {
                    TraceInfo(new PosTerminalResponse { StatusId = -100,
                        StatusMessage = "პარამეტრების სია ცარიელია" });
                    return;
                }
                // The decoding order is fixed: args[0] is Base64, its bytes are UTF-8 text, and
                // that text is JSON. Malformed Base64 or JSON throws here and is reported by the
                // catch as -1000.
                POSTerminalInfo rec = JsonConvert.DeserializeObject<POSTerminalInfo>(
                    Encoding.UTF8.GetString(Convert.FromBase64String(args[0])));

                // DeserializeObject returns null when the decoded text is, for example, the JSON
                // literal null. That case is reported as -101 instead of failing later with a null
                // reference.
                if (rec == null) // incorrect format passed
                {
                    TraceInfo(new PosTerminalResponse { StatusId = -101,
                        StatusMessage = "პარამეტრები გადმოცემულია არასწორ ფორმატში" });
                    return;
                }
                
                // Maps three-letter currency codes to three-digit numeric codes kept as strings,
                // so leading zeros survive ("ALL" gives "008"). For the last three keys the value
                // is "981" followed by a colon and a label, and that whole string is what gets
                // forwarded as the currency. The dictionary is rebuilt on every run. A duplicate
                // key added here would throw ArgumentException on every request, which the catch
                // would report as -1000.
                Dictionary<string, string> Iban = new Dictionary<string, string>
                {
                    { "AFN", "971" },
                    { "ALL", "008" },
                    { "DZD", "012" },
                    { "AOA", "973" },
                    { "ARS", "032" },
                    { "AMD", "051" },
                    { "AWG", "533" },
                    { "AZN", "944" },
                    { "BSD", "044" },
                    { "BHD", "048" },
                    { "BDT", "050" },
                    { "BBD", "052" },
                    { "BYN", "933" },
                    { "BZD", "084" },
                    { "BMD", "060" },
                    { "BTN", "064" },
                    { "BOB", "068" },
                    { "BOV", "984" },
                    { "BAM", "977" },
                    { "BWP", "072" },
                    { "BRL", "986" },
                    { "BND", "096" },
                    { "BGN", "975" },
                    { "BIF", "108" },
                    { "CVE", "132" },
                    { "KHR", "116" },
                    { "CAD", "124" },
                    { "KYD", "136" },
                    { "CLF", "990" },
                    { "CLP", "152" },
                    { "CNY", "156" },
                    { "COP", "170" },
                    { "COU", "970" },
                    { "KMF", "174" },
                    { "CDF", "976" },
                    { "CRC", "188" },
                    { "HRK", "191" },
                    { "CUC", "931" },
                    { "CUP", "192" },
                    { "CZK", "203" },
                    { "DJF", "262" },
                    { "DOP", "214" },
                    { "EGP", "818" },
                    { "SVC", "222" },
                    { "ERN", "232" },
                    { "ETB", "230" },
                    { "FKP", "238" },
                    { "FJD", "242" },
                    { "XAF", "950" },
                    { "GMD", "270" },
                    { "GEL", "981" },
                    { "GHS", "936" },
                    { "GIP", "292" },
                    { "DKK", "208" },
                    { "GTQ", "320" },
                    { "GNF", "324" },
                    { "GYD", "328" },
                    { "HTG", "332" },
                    { "HNL", "340" },
                    { "HKD", "344" },
                    { "HUF", "348" },
                    { "ISK", "352" },
                    { "INR", "356" },
                    { "IDR", "360" },
                    { "XDR", "960" },
                    { "IRR", "364" },
                    { "IQD", "368" },
                    { "ILS", "376" },
                    { "JMD", "388" },
                    { "JPY", "392" },
                    { "JOD", "400" },
                    { "KZT", "398" },
                    { "KES", "404" },
                    { "KPW", "408" },
                    { "KRW", "410" },
                    { "KWD", "414" },
                    { "KGS", "417" },
                    { "LAK", "418" },
                    { "LBP", "422" },
                    { "LSL", "426" },
                    { "LRD", "430" },
                    { "LYD", "434" },
                    { "MOP", "446" },
                    { "MGA", "969" },
                    { "MWK", "454" },
                    { "MYR", "458" },
                    { "MVR", "462" },
                    { "MRU", "929" },
                    { "MUR", "480" },
                    { "XUA", "965" },
                    { "MXN", "484" },
                    { "MXV", "979" },
                    { "MDL", "498" },
                    { "MNT", "496" },
                    { "MZN", "943" },
                    { "MMK", "104" },
                    { "NAD", "516" },
                    { "NPR", "524" },
                    { "NIO", "558" },
                    { "NGN", "566" },
                    { "OMR", "512" },
                    { "PKR", "586" },
                    { "PAB", "590" },
                    { "PGK", "598" },
                    { "PYG", "600" },
                    { "PEN", "604" },
                    { "PHP", "608" },
                    { "PLN", "985" },
                    { "QAR", "634" },
                    { "MKD", "807" },
                    { "RON", "946" },
                    { "RUB", "643" },
                    { "RWF", "646" },
                    { "SHP", "654" },
                    { "XCD", "951" },
                    { "WST", "882" },
                    { "STN", "930" },
                    { "SAR", "682" },
                    { "RSD", "941" },
                    { "SCR", "690" },
                    { "SLL", "694" },
                    { "SGD", "702" },
                    { "ANG", "532" },
                    { "XSU", "994" },
                    { "SBD", "090" },
                    { "SOS", "706" },
                    { "ZAR", "710" },
                    { "SSP", "728" },
                    { "LKR", "144" },
                    { "SDG", "938" },
                    { "SRD", "968" },
                    { "NOK", "578" },
                    { "SZL", "748" },
                    { "SEK", "752" },
                    { "CHE", "947" },
                    { "CHF", "756" },
                    { "CHW", "948" },
                    { "SYP", "760" },
                    { "TWD", "901" },
                    { "TJS", "972" },
                    { "TZS", "834" },
                    { "THB", "764" },
                    { "XOF", "952" },
                    { "NZD", "554" },
                    { "TOP", "776" },
                    { "TTD", "780" },
                    { "TND", "788" },
                    { "TRY", "949" },
                    { "TMT", "934" },
                    { "AUD", "036" },
                    { "UGX", "800" },
                    { "UAH", "980" },
                    { "AED", "784" },
                    { "GBP", "826" },
                    { "USN", "997" },
                    { "UYI", "940" },
                    { "UYU", "858" },
                    { "UZS", "860" },
                    { "VUV", "548" },
                    { "VEF", "937" },
                    { "VND", "704" },
                    { "USD", "840" },
                    { "XPF", "953" },
                    { "MAD", "504" },
                    { "YER", "886" },
                    { "ZMW", "967" },
                    { "ZWL", "932" },
                    { "EUR", "978" },
                    { "ERG", "894" },
                    { "GEL (PLUS)", "981:Georgian Lari" },
                    { "PLUS (PLUS)", "981:Plus Points" },
                    { "SCOOL (PLUS)", "981:Scool Points" }
                };
                // Dispatches first by protocol, then by operation inside each protocol. A
                // combination that matches no case falls out of both switches without calling
                // TraceInfo, so the caller sees empty output.
                switch (rec.ProtocolType)
                {
                    // DualConnector is the only protocol routed to VerifonePOS, and the only one
                    // that supports CheckConnection and CopyReceipt.
                    case TerminalProtocol.DualConnector:
                        switch (rec.OperationType)
                        {
                            case POSOperationType.Payment:
                                // Converts the price to minor units. For example, 12.345 rounds
                                // away from zero to 12.35, times 100 gives 1235.00, and the cast
                                // gives 1235. The decimal-to-int cast throws OverflowException
                                // above 21474836.47, and the catch reports that as -1000.
                                int _amount_cents = (int)(Math
                                    .Round(rec.Price, 2, MidpointRounding.AwayFromZero) * 100); // amount in cents
                                // The Iban lookup turns "GEL" into "981" before the call.
                                TraceInfo(VerifonePOS.MakePayment(
                                    rec.TerminalAlias, _amount_cents, Iban[rec.Currency],
                                    rec.CashOperation));
                                break;
                            case POSOperationType.Reversal:
                                // Uses the same minor-unit conversion as Payment. The original
                                // transaction is identified by AuthCode and TransacionId.
                                int _reversal_amount_cents = (int)(Math
                                    .Round(rec.Price, 2, MidpointRounding.AwayFromZero) * 100); // amount in cents
                                TraceInfo(VerifonePOS.MakeReversal(
                                    rec.TerminalAlias, _reversal_amount_cents, Iban[rec.Currency],
                                    rec.AuthCode, rec.TransacionId));
                                break;
                            case POSOperationType.Refund:
                                // Converts the amount the same way. The refund forwards AuthCode,
                                // TransacionId and the cash flag.
                                int _refund_amt = (int)(Math
                                    .Round(rec.Price, 2, MidpointRounding.AwayFromZero) * 100); // amount in cents
                                TraceInfo(VerifonePOS.MakeRefund(
                                    rec.TerminalAlias, _refund_amt, Iban[rec.Currency],
                                    rec.AuthCode, rec.TransacionId, rec.CashOperation));
                                break;
                            // Closing the day needs no amount or currency.
                            case POSOperationType.CloseDay:
                                TraceInfo(VerifonePOS.CloseDay(rec.TerminalAlias, rec.CashOperation));
                                break;
                            case POSOperationType.CheckConnection:
                                TraceInfo(VerifonePOS.CheckConnection(rec.TerminalAlias));
                                break;
                            // Both X report kinds share one call. The boolean is true only for
                            // xSummary, and VerifonePOS uses it to pick the report variant.
                            case POSOperationType.xSummary:
                            case POSOperationType.xDetailed:
                                TraceInfo(VerifonePOS.xReport(rec.TerminalAlias, 
                                    rec.OperationType == POSOperationType.xSummary, rec.CashOperation));
                                break;
                            case POSOperationType.CopyReceipt:
                                // TransacionId is reused here as the number of the receipt to
                                // reprint.
                                TraceInfo(VerifonePOS.CopyReceipt(
                                    rec.TerminalAlias, rec.TransacionId, rec.CashOperation));
                                break;
                        }
                        break;
                    // Xconnect operations go to IngenicoPOS and forward HasPrinter rather than
                    // CashOperation.
                    case TerminalProtocol.Xconnect:
                        switch (rec.OperationType)
                        {
                            case POSOperationType.Payment:
                                // Rounds the same way as DualConnector, so 7.5 becomes 7.50 and
                                // then 750. This local is declared in the Payment section but is
                                // in scope for the whole inner switch block, which is why Refund
                                // assigns it without declaring it again.
                                int _amount_cents = (int)(Math
                                    .Round(rec.Price, 2, MidpointRounding.AwayFromZero) * 100); // amount in tetri
                                TraceInfo(IngenicoPOS.MakePayment(
                                    rec.TerminalAlias, _amount_cents, Iban[rec.Currency], rec.HasPrinter));
                                break;
                            case POSOperationType.Refund:
                                // Refund maps to MakeCredit and reuses the variable declared in
                                // the Payment section.
                                _amount_cents = (int)(Math
                                    .Round(rec.Price, 2, MidpointRounding.AwayFromZero) * 100); // amount in tetri
                                TraceInfo(IngenicoPOS.MakeCredit(
                                    rec.TerminalAlias, _amount_cents, Iban[rec.Currency], rec.HasPrinter));
                                break;
                            // Reversal sends only the transaction id and printer flag, with no
                            // amount or currency.
                            case POSOperationType.Reversal:
                                TraceInfo(IngenicoPOS.MakeReversal(
                                    rec.TerminalAlias, rec.TransacionId, rec.HasPrinter));
                                break;
                            case POSOperationType.CloseDay:
                                TraceInfo(IngenicoPOS.CloseDay(rec.TerminalAlias, rec.HasPrinter));
                                break;
                            // Both X report kinds make the same call here, with no summary/detail
                            // distinction.
                            case POSOperationType.xSummary:
                            case POSOperationType.xDetailed:
                                TraceInfo(IngenicoPOS.xReport(rec.TerminalAlias, rec.HasPrinter));
                                break;
                        }
                        break;
                    // KaspiKZ calls KaskiPos asynchronously, with no currency lookup and no
                    // rounding.
                    case TerminalProtocol.KaspiKZ:
                        switch (rec.OperationType)
                        {
                            case POSOperationType.Payment:
                                // Plain truncation without multiplying by 100, so 12.99 becomes
                                // 12. A value beyond int range throws and is reported as -1000.
                                int _amount_cent = (int)rec.Price;
                                // Task.Run starts the async call, and GetAwaiter().GetResult()
                                // blocks Main until it finishes. If the call fails, the original
                                // exception is rethrown rather than an AggregateException, so the
                                // outer catch reports its own message.
                                TraceInfo(System.Threading.Tasks.Task.Run(async () =>
                                        await KaskiPos.MakePayment(rec.TerminalAlias, _amount_cent, rec.HasPrinter))
                                    .GetAwaiter().GetResult());
                                break;
                            case POSOperationType.Reversal:
                                // Truncates the same way as Payment. A new name is required
                                // because the Payment local is in scope across this switch block.
                                int _amount_cent1 = (int)rec.Price;
                                TraceInfo(System.Threading.Tasks.Task.Run(async () =>
                                        await KaskiPos.MakeReversal(rec.TerminalAlias, _amount_cent1, rec.TransacionId,
                                            rec.HasPrinter))
                                    .GetAwaiter().GetResult());
                                break;
                        }

                        break;
                    // Arcus calls pass "860" as the currency in every case, regardless of
                    // rec.Currency, and pass no terminal alias.
                    case TerminalProtocol.Arcus:
                        switch (rec.OperationType)
                        {
                            case POSOperationType.Payment:
                                // Price is passed as a decimal in major units, with no conversion.
                                TraceInfo(ArcusPOS.MakePayment(rec.Price, "860"));
                                break;
                            case POSOperationType.Reversal:
                                // Reversal ignores TransacionId and the amount and calls
                                // CancelLast.
                                TraceInfo(ArcusPOS.CancelLast("860"));
                                break;
                            case POSOperationType.Refund:
                                // Refund passes Price unchanged, together with TransacionId.
                                TraceInfo(ArcusPOS.MakeRefund(rec.Price, rec.TransacionId, "860"));
                                break;
                            case POSOperationType.CloseDay:
                                // CloseDay maps to zReport, while both X report kinds below map to
                                // xReport.
                                TraceInfo(ArcusPOS.zReport());
                                break;
                            case POSOperationType.xSummary:
                            case POSOperationType.xDetailed:
                                TraceInfo(ArcusPOS.xReport());
                                break;

                        }
                        break;
                }
                
            }
            catch (Exception ex)
            {
                // Any exception becomes StatusId -1000 carrying the exception's message. This
                // covers bad Base64 or JSON, a missing currency key, an amount overflow, or a
                // handler failure.
                TraceInfo(new PosTerminalResponse
                {
                    StatusId = -1000,
                    StatusMessage = ex.Message
                });
            }
        }

        /// <summary>
        /// Serializes the response with Newtonsoft, encodes the JSON as UTF-8, Base64-encodes those
        /// bytes, and writes the result between StartTag and EndTag with no trailing newline.
        /// </summary>
        private static void TraceInfo(PosTerminalResponse par)
        {
            // The Base64 alphabet contains no '<' or '>', so Georgian text or markup inside the
            // JSON can never be mistaken for the tag.
            Console.Out.Write($"{StartTag}{Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(par)))}{EndTag}");
        }

        /// <summary>
        /// The same marker opens and closes the payload, so a reader takes the text between its
        /// first and second occurrence.
        /// </summary>
        private const string StartTag = "<NorvotiaTag>";
        private const string EndTag = "<NorvotiaTag>";
    }
}
