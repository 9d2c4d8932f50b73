/*
 * Wraps a terminal library behind five static calls that each return a PosTerminalResponse:
 * payment, credit, void, day close and totals printing. Every method runs the same sequence. It
 * builds an IngenicoAPI for the given alias and printer flag, runs one operation, copies receipts
 * out of the static IngenicoHelper.Transaction.Receipts collection, then disposes the API in
 * finally. Any exception becomes StatusId -2000 with the exception message and no receipts.
 * Because receipts come from that static collection, the copy has to be taken before DisposeAPI
 * runs. A return expression is evaluated before finally executes, which keeps that order.
 */
using System;
using System.Linq;

namespace POSManager
{
    public static class IngenicoPOS
    {
        /// <summary>
        /// Charges amount_cents in the given currency on the terminal named by terminal_id.
        /// StatusId is the authorization result passed through Convert.ToInt32, so a true/false
        /// result becomes 1/0, while -2000 marks an exception.
        /// </summary>
        public static PosTerminalResponse MakePayment(string terminal_id, int amount_cents, string currency, bool has_printer)
        {
            // Declared outside try so finally can reach it; it stays null if construction or the
            // initializer throws, which is why finally checks it before disposing.
            IngenicoHelper.IngenicoAPI ingenicoAPI = null;
            try
            {
                ingenicoAPI = new IngenicoHelper.IngenicoAPI()
                {
                    Alias = terminal_id,
                    HasPrinter = has_printer,
                };
                var t = ingenicoAPI.MakePaymentWithCurrency(amount_cents, currency);
                // The host response code is the text before the first hyphen of ErrorText: "05 -
                // Declined" splits to "05 ", which is trimmed to "05" below. Text without a hyphen
                // yields an empty code.
                var code = t.ErrorText.Contains('-') ? t.ErrorText.Split('-').ElementAt(0) : "";
                // ToList copies the static receipt collection into a new list, so later changes to
                // that collection do not alter the list held by this response.
                return new PosTerminalResponse()
                {
                    StatusId = Convert.ToInt32(t.isAuthorized()),
                    StatusMessage = t.ErrorText,
                    Rrn = t.RRN,
                    OperationId = t.OperationID,
                    Receipts = IngenicoHelper.Transaction.Receipts.ToList(),
                    AuthorizationCode = t.AuthCode,
                    ResponseCodeHost = code.Trim()
                };
            }
            catch (Exception e)
            {
                // Any failure, including a failure to construct the API, is reported as -2000 with
                // the exception text; Rrn, receipts and codes stay unset.
                return new PosTerminalResponse() { StatusId = -2000, StatusMessage = e.Message };
            }
            finally
            {
                if (ingenicoAPI != null)
                {
                    ingenicoAPI.DisposeAPI();
                }
            }
        }

        /// <summary>
        /// Same flow as MakePayment but calls MakeCreditWithCurrency; the hyphen rule for
        /// ResponseCodeHost and the 1/0/-2000 StatusId mapping are identical.
        /// </summary>
        public static PosTerminalResponse MakeCredit(string terminal_id, int amount_cents, string currency, bool has_printer)
        {
            IngenicoHelper.IngenicoAPI ingenicoAPI = null;
            try
            {
                ingenicoAPI = new IngenicoHelper.IngenicoAPI()
                {
                    Alias = terminal_id,
                    HasPrinter = has_printer,
                };
                var t = ingenicoAPI.MakeCreditWithCurrency(amount_cents, currency);
                var code = t.ErrorText.Contains('-') ? t.ErrorText.Split('-').ElementAt(0) : "";
                return new PosTerminalResponse()
                {
                    StatusId = Convert.ToInt32(t.isAuthorized()),
                    StatusMessage = t.ErrorText,
                    Rrn = t.RRN,
                    OperationId = t.OperationID,
                    Receipts = IngenicoHelper.Transaction.Receipts.ToList(),
                    AuthorizationCode = t.AuthCode,
                    ResponseCodeHost = code.Trim(),
                };
            }
            catch (Exception e)
            {
                return new PosTerminalResponse() { StatusId = -2000, StatusMessage = e.Message };
            }
            finally
            {
                if (ingenicoAPI != null)
                {
                    ingenicoAPI.DisposeAPI();
                }
            }
        }

        /// <summary>
        /// Voids an earlier transaction by its id. The result of PerformVoid goes straight through
        /// Convert.ToInt32 into StatusId, and no message, RRN or codes are filled in, only
        /// receipts.
        /// </summary>
        public static PosTerminalResponse MakeReversal(string terminal_id, string transaction_id, bool has_printer)
        {
            IngenicoHelper.IngenicoAPI ingenicoAPI = null;
            try
            {
                ingenicoAPI = new IngenicoHelper.IngenicoAPI()
                {
                    Alias = terminal_id,
                    HasPrinter = has_printer,
                };
                var t = ingenicoAPI.PerformVoid(transaction_id);
                return new PosTerminalResponse()
                {
                    StatusId = Convert.ToInt32(t),
                    Receipts = IngenicoHelper.Transaction.Receipts.ToList(),
                };
            }
            catch (Exception e)
            {
                return new PosTerminalResponse() { StatusId = -2000, StatusMessage = e.Message };
            }
            finally
            {
                if (ingenicoAPI != null)
                {
                    ingenicoAPI.DisposeAPI();
                }
            }
        }

        /// <summary>
        /// Runs the terminal's day close; like MakeReversal, it returns only the converted result
        /// and the copied receipts.
        /// </summary>
        public static PosTerminalResponse CloseDay(string terminal_id, bool has_printer)
        {
            IngenicoHelper.IngenicoAPI ingenicoAPI = null;
            try
            {
                ingenicoAPI = new IngenicoHelper.IngenicoAPI()
                {
                    HasPrinter = has_printer,
                    Alias = terminal_id
                };
                var t = ingenicoAPI.CloseDay();
                return new PosTerminalResponse()
                {
                    StatusId = Convert.ToInt32(t),
                    Receipts = IngenicoHelper.Transaction.Receipts.ToList(),
                };
            }
            catch (Exception e)
            {
                return new PosTerminalResponse() { StatusId = -2000, StatusMessage = e.Message };
            }
            finally
            {
                if (ingenicoAPI != null)
                {
                    ingenicoAPI.DisposeAPI();
                }
            }
        }

        /// <summary>
        /// Calls PrintTotals and returns the converted result and receipts in the same shape as
        /// CloseDay.
        /// </summary>
        public static PosTerminalResponse xReport(string terminal_id, bool has_printer)
        {
            IngenicoHelper.IngenicoAPI ingenicoAPI = null;
            try
            {
                ingenicoAPI = new IngenicoHelper.IngenicoAPI()
                {
                    HasPrinter = has_printer,
                    Alias = terminal_id
                };
                var t = ingenicoAPI.PrintTotals();
                return new PosTerminalResponse()
                {
                    StatusId = Convert.ToInt32(t),
                    Receipts = IngenicoHelper.Transaction.Receipts.ToList(),
                };
            }
            catch (Exception e)
            {
                return new PosTerminalResponse() { StatusId = -2000, StatusMessage = e.Message };
            }
            finally
            {
                if (ingenicoAPI != null)
                {
                    ingenicoAPI.DisposeAPI();
                }
            }
        }

    }
}
