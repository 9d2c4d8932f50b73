/*
 * Drives a card terminal through the native Arccom.dll library. ArcusClient owns one native
 * context: it writes request fields into it as key/value strings, runs a numeric command, and
 * reads the answer fields back into a PosTerminalResponse. ArcusPOS wraps each operation in a
 * fresh ArcusClient that is created, used once and disposed, so no native context is reused
 * between calls and ARCUS_ID is never set from these wrappers. Any exception in a wrapper,
 * including a failed context creation, becomes a response with StatusId -2000 and the exception
 * message instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace POSManager
{
    /// <summary>
    /// Each operation writes its fields, runs the command and then reads the results, all on the
    /// same context. After Dispose the handle is zero, and later calls would pass a zero handle to
    /// the library.
    /// </summary>
    public sealed class ArcusClient : IDisposable
    {
        /// <summary>
        /// Native context returned by CreateITPos. It is nonzero from construction until Dispose.
        /// </summary>
        private IntPtr _ctx;
        private string _arcusId;

        [DllImport("Arccom.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateITPos();

        [DllImport("Arccom.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr DeleteITPos(IntPtr obj);

        [DllImport("Arccom.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ITPosSet(IntPtr obj,
            [MarshalAs(UnmanagedType.LPStr)] string key,
            [MarshalAs(UnmanagedType.LPStr)] string value,
            int len);

        [DllImport("Arccom.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ITPosGet(IntPtr obj,
            [MarshalAs(UnmanagedType.LPStr)] string key,
            System.Text.StringBuilder value,
            int len);

        [DllImport("Arccom.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ITPosRun(IntPtr obj, int cmd);

        /// <summary>
        /// Throws when the library cannot create a context, so a constructed client always holds a
        /// nonzero handle.
        /// </summary>
        public ArcusClient(string arcusId = null)
        {
            _arcusId = arcusId;
            _ctx = CreateITPos();

            if (_ctx == IntPtr.Zero)
                throw new Exception("CreateITPos failed");
        }

        /// <summary>
        /// Null or empty values are skipped, so such a field is not written to the context at all.
        /// </summary>
        private void Set(string key, string value)
        {
            if (string.IsNullOrEmpty(value)) return;
            ITPosSet(_ctx, key, value, -1);
        }

        /// <summary>
        /// Reads into a buffer of size characters, 512 by default and 4096 for the slip, whose
        /// capacity is passed as the length. Trailing NUL characters are then stripped.
        /// </summary>
        private string Get(string key, int size = 512)
        {
            var sb = new System.Text.StringBuilder(size);
            ITPosGet(_ctx, key, sb, sb.Capacity);
            return sb.ToString().TrimEnd('\0');
        }

        private PosTerminalResponse Run(int opCode,
            decimal? amount,
            string currency,
            string rrn = null,
            string authCode = null)
        {
            // The amount is turned into minor units by multiplying by 100 and casting to long,
            // which drops any fraction: 12.345 becomes 1234.5 and then 1234.
            if (amount.HasValue)
                Set("amount", ((long)(amount.Value * 100)).ToString());

            if (!string.IsNullOrEmpty(currency))
                Set("currency", currency);

            if (!string.IsNullOrEmpty(_arcusId))
                Set("ARCUS_ID", _arcusId);

            if (!string.IsNullOrEmpty(rrn))
                Set("rrn", rrn);

            if (!string.IsNullOrEmpty(authCode))
                Set("auth_code", authCode);

            int rc = ITPosRun(_ctx, opCode);

            // All answer fields are read after the command, whatever its return code, and the slip
            // always forms a one-element Receipts list. A return code of 0 maps to StatusId 1, and
            // any other code is negated: rc 5 gives -5 and rc -3 gives 3.
            return new PosTerminalResponse
            {
                StatusId = (rc == 0) ? 1 : -rc,
                ResponseCodeHost = Get("response_code"),
                StatusMessage = Get("text_message"),
                AuthorizationCode = Get("auth_code"),
                Rrn = Get("rrn"),
                OperationId = Get("transaction_id"),
                Receipts = new List<string> { Get("slip", 4096) }
            };
        }

        public PosTerminalResponse Pay(decimal amount, string currency)
          => Run(1, amount, currency);

        /// <summary>
        /// Refund sends the RRN along with the amount. None of the public methods passes an
        /// authCode, so auth_code is never written by them.
        /// </summary>
        public PosTerminalResponse Refund(decimal amount, string rrn, string currency)
          => Run(3, amount, currency, rrn: rrn);

        /// <summary>
        /// CancelLast and the day and report commands send no amount, and the day and report
        /// commands send no currency either.
        /// </summary>
        public PosTerminalResponse CancelLast(string currency)
          => Run(2, null, currency);

        public PosTerminalResponse CloseDayZ()
          => Run(7, null, null);

        public PosTerminalResponse CloseDayX()
          => Run(8, null, null);

        public PosTerminalResponse OpenDay()
          => Run(5, null, null);

        
        public void Dispose()
        {
            // Zeroing the handle makes a second Dispose skip DeleteITPos.
            if (_ctx != IntPtr.Zero)
            {
                DeleteITPos(_ctx);
                _ctx = IntPtr.Zero;
            }
            _arcusId = null;
        }
    }
    public static class ArcusPOS
    {
        /// <summary>
        /// Выполняет оплату через POS-терминал Arcus.
        /// </summary>
        /// <param name="amount">Сумма оплаты.</param>
        /// <param name="currency">Валюта (код).</param>
        /// <returns>Ответ от POS в формате PosTerminalResponse.</returns>
        public static PosTerminalResponse MakePayment(decimal amount, string currency = "860")
        {
            try
            {
                // The using block disposes the client before the response reaches the caller. The
                // response holds only strings already copied out by Get.
                using (var client = new ArcusClient())
                {
                     return client.Pay(amount, currency);
                }
            }
            catch (Exception ex)
            {
                // StatusId -2000 is set for any exception here, for example CreateITPos failing or
                // the library not loading. Only StatusMessage is filled in besides it.
                var objex = new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message
                };

                return objex;
              
            }
        }

        /// <summary>
        /// Отменяет последнюю транзакцию на POS-терминале Arcus.
        /// </summary>
        /// <param name="currency">Валюта (код).</param>
        /// <returns>Ответ от POS в формате PosTerminalResponse.</returns>
        public static PosTerminalResponse CancelLast(string currency = "860")
        {
            try
            {
                using (var client = new ArcusClient())
                {
                    // The currency is "860" unless the caller passes another value. A null or
                    // empty currency is not written.
                    return client.CancelLast(currency);
                }
            }
            catch (Exception ex)
            {
                var objex = new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message
                };

                return objex;

            }
        }

        /// <summary>
        /// Выполняет возврат суммы по указанной транзакции.
        /// </summary>
        /// <param name="amount">Сумма возврата.</param>
        /// <param name="rrn">Номер ссылки (RRN) транзакции.</param>
        /// <param name="currency">Валюта (код).</param>
        /// <returns>Ответ от POS в формате PosTerminalResponse.</returns>
        public static PosTerminalResponse MakeRefund(decimal amount, string rrn, string currency = "860")
        {
            try
            {
                // The RRN is written only when it is non-empty, so an empty rrn produces a refund
                // request without one.
                using (var client = new ArcusClient())
                {
                    return client.Refund(amount, rrn, currency);
                }
            }
            catch (Exception ex)
            {
                var objex = new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message
                };

                return objex;

            }
        }


        /// <summary>
        /// Открывает рабочий день на POS-терминале.
        /// </summary>
        /// <returns>Ответ от POS в формате PosTerminalResponse.</returns>
        public static PosTerminalResponse OpenDay()
        {
            try
            {
                using (var client = new ArcusClient())
                {
                    // OpenDay runs command 5 and sends no amount or currency.
                    return client.OpenDay();
                }
            }
            catch (Exception ex)
            {
                var objex = new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message
                };

                return objex;

            }

        }

        /// <summary>
        /// Формирует X-отчёт по POS-терминалу.
        /// </summary>
        /// <returns>Ответ от POS в формате PosTerminalResponse.</returns>
        public static PosTerminalResponse xReport()
        {
            try
            {
                using (var client = new ArcusClient())
                {
                    // xReport goes through CloseDayX, which runs command 8.
                    return client.CloseDayX();
                }
            }
            catch (Exception ex)
            {
                var objex = new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message
                };

                return objex;

            }
        }

        /// <summary>
        /// Формирует Z-отчёт (закрытие рабочего дня).
        /// </summary>
        /// <returns>Ответ от POS в формате PosTerminalResponse.</returns>
        public static PosTerminalResponse zReport()
        {

            try
            {
                using (var client = new ArcusClient())
                {
                    // zReport goes through CloseDayZ, which runs command 7.
                    return client.CloseDayZ();
                }
            }
            catch (Exception ex)
            {
                // Same fallback as the other wrappers: StatusId -2000 with the exception message.
                var objex = new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message
                };

                return objex;
            }
        }
    }

}
