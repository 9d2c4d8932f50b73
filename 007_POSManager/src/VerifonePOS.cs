/*
 * Drives a terminal through the DualConnector library. Each public method fills a request packet,
 * opens a DCLink, calls InitResources and then Exchange, and copies fields of the response packet
 * into a PosTerminalResponse. The methods differ mainly in OperationCode and in which request
 * fields they set, and ProcessingFlag is set to 106 only when a cash flag is passed as true.
 * Failures come back as values: a nonzero InitResources result gives -200, a nonzero Exchange
 * result gives -201, and an exception gives -2000. Text from the terminal passes through
 * ConvertToGeo, which swaps listed characters for Georgian letters.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using DCLinkLib = DualConnector.DCLink;
using SAPacket = DualConnector.SAPacket;

namespace POSManager
{
    /// <summary>
    /// Keeps no state between calls. Each call creates and disposes its own DCLink, so the only
    /// thing calls share is the HostTimeOut constant.
    /// </summary>
    public static class VerifonePOS
    {
        /// <summary>
        /// 900 * 1000 = 900000, passed as the timeout argument of every Exchange call in this
        /// class.
        /// </summary>
        private const int HostTimeOut = 900 * 1000;

        /// <summary>
        /// Makes a sale request. amount_cents arrives already in minor units (Main sends 1235 for
        /// 12.35), and currency is the numeric code string from Main's lookup. The result carries
        /// the terminal's status, text, host code, receipt, authorization code and reference
        /// number.
        /// </summary>
        public static PosTerminalResponse MakePayment(string terminal_id, int amount_cents, string currency, bool cash_operation)
        {
            try
            {
                // The using block disposes the link on every exit, including the early -200 and
                // -201 returns and an exception handled by the catch below.
                using (DCLinkLib idc_link = new DCLinkLib())
                {
                    // Both packets are created as SAPacket and held as ISAPacket, the type
                    // Exchange takes by ref. The response is read only after Exchange returns 0.
                    var request = new SAPacket() as DualConnector.ISAPacket;
                    var response = new SAPacket() as DualConnector.ISAPacket;
                    // 1235 is sent as "1235", with no decimal point added.
                    request.Amount = (amount_cents).ToString();
                    request.CurrencyCode = currency;
                    // The operation is selected by this code, and each method here uses its own
                    // value, except xReport and CopyReceipt, which share 63 and differ in
                    // CommandMode2.
                    request.OperationCode = 1;
                    request.TerminalID = terminal_id;

                    // When cash_operation is false, ProcessingFlag is left at whatever the new
                    // packet holds.
                    if (cash_operation)
                    {
                        request.ProcessingFlag = 106;
                    }             

                    // InitResources must succeed before Exchange, and 0 means success. A result of
                    // 3, for example, returns -200 with "Init resource: 3-" followed by
                    // ErrorDescription.
                    int _result = idc_link.InitResources();
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -200,
                            StatusMessage = string.Format("Init resource: {0}-{1}",
                                _result, idc_link.ErrorDescription),
                        };
                    }
                    // Sends the request and waits up to HostTimeOut. A nonzero result returns -201
                    // with the code and ErrorDescription, and the response packet is not read.
                    _result = idc_link.Exchange(ref request, ref response, HostTimeOut);
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -201,
                            StatusMessage = string.Format("Exchange: {0}-{1}",
                                _result, idc_link.ErrorDescription),
                        };
                    }

                    // StatusId is the terminal's own Status, so a declined operation still returns
                    // normally with that value. If TextResponse is null or empty, ConvertToGeo
                    // returns null and the fixed fallback text is used.
                    return new PosTerminalResponse
                    {
                        StatusId = response.Status,
                        StatusMessage = ConvertToGeo(response.TextResponse) ?? "Init resource/Exchange Problem",
                        ResponseCodeHost = response.ResponseCodeHost,
                        RawData = ConvertToGeo(response.ReceiptData),
                        AuthorizationCode = response.AuthorizationCode,
                        Rrn = response.ReferenceNumber,
                        AdditionalData = response.AdditionalData
                    };
                }
            }
            catch (Exception ex)
            {
                // An exception from creating the link or from any call above becomes -2000 with
                // the exception message, so nothing propagates to Main.
                return new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message,
                };
            }
        }

        /// <summary>
        /// Reverses an earlier transaction identified by auth_code and rrn (Main passes
        /// TransacionId as rrn). This method takes no cash flag, so ProcessingFlag is never set
        /// here.
        /// </summary>
        public static PosTerminalResponse MakeReversal(string terminal_id, int amount_cents, string currency, string auth_code, string rrn)
        {
            try
            {
                // Constructs DualConnector.DCLink by its full name, the same type that DCLinkLib
                // aliases in the other methods.
                using (var idc_link = new DualConnector.DCLink())
                {
                    var request = new SAPacket() as DualConnector.ISAPacket;
                    var response = new SAPacket() as DualConnector.ISAPacket;
                    request.Amount = (amount_cents).ToString();
                    request.CurrencyCode = currency;
                    // Unlike MakePayment, this request carries the original transaction's
                    // authorization code and reference number.
                    request.OperationCode = 4;
                    request.TerminalID = terminal_id;
                    request.AuthorizationCode = auth_code;
                    request.ReferenceNumber = rrn;
                 
                    // Follows the same InitResources-then-Exchange order and the same -200/-201
                    // mapping as MakePayment.
                    int _result = idc_link.InitResources();
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -200,
                            StatusMessage = string.Format("Init resource: {0}-{1}", _result, idc_link.ErrorDescription),
                        };
                    }

                    _result = idc_link.Exchange(ref request, ref response, HostTimeOut);
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -201,
                            StatusMessage = string.Format("Exchange: {0}-{1}", _result, idc_link.ErrorDescription),
                        };
                    }

                    // Maps the response exactly as MakePayment does, including the fallback text
                    // when TextResponse is empty.
                    return new PosTerminalResponse
                    {
                        StatusId = response.Status,
                        StatusMessage = ConvertToGeo(response.TextResponse) ?? "Init resource/Exchange Problem",
                        ResponseCodeHost = response.ResponseCodeHost,
                        RawData = ConvertToGeo(response.ReceiptData),
                        AuthorizationCode = response.AuthorizationCode,
                        Rrn = response.ReferenceNumber,
                        AdditionalData = response.AdditionalData
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes -2000 with its message.
                return new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message,
                };
            }
        }

        /// <summary>
        /// Makes a refund. It combines the transaction identifiers of MakeReversal with the
        /// optional cash flag of MakePayment.
        /// </summary>
        public static PosTerminalResponse MakeRefund(string terminal_id, int amount_cents, string currency, string auth_code, string rrn, bool cash_operation)
        {
            try
            {
                using (var idc_link = new DualConnector.DCLink())
                {
                    var request = new SAPacket() as DualConnector.ISAPacket;
                    var response = new SAPacket() as DualConnector.ISAPacket;
                    request.Amount = (amount_cents).ToString();
                    request.CurrencyCode = currency;
                    // The refund code. The amount and currency are sent in the same form as for a
                    // sale.
                    request.OperationCode = 29;
                    request.TerminalID = terminal_id;
                    request.AuthorizationCode = auth_code;
                    request.ReferenceNumber = rrn;
                    if (cash_operation)
                    {
                        request.ProcessingFlag = 106;
                    }                    

                    // A nonzero result stops here with -200, before anything is sent to the
                    // terminal.
                    int _result = idc_link.InitResources();
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -200,
                            StatusMessage = string.Format("Init resource: {0}-{1}", _result, idc_link.ErrorDescription),
                        };
                    }

                    // A nonzero result returns -201, and the response packet is ignored.
                    _result = idc_link.Exchange(ref request, ref response, HostTimeOut);
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -201,
                            StatusMessage = string.Format("Exchange: {0}-{1}", _result, idc_link.ErrorDescription),
                        };
                    }

                    // Maps the same fields as MakePayment.
                    return new PosTerminalResponse
                    {
                        StatusId = response.Status,
                        StatusMessage = ConvertToGeo(response.TextResponse) ?? "Init resource/Exchange Problem",
                        ResponseCodeHost = response.ResponseCodeHost,
                        RawData = ConvertToGeo(response.ReceiptData),
                        AuthorizationCode = response.AuthorizationCode,
                        Rrn = response.ReferenceNumber,
                        AdditionalData = response.AdditionalData
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes -2000 with its message.
                return new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message,
                };
            }
        }


        /// <summary>
        /// დღის ზ-ანგარიშის დახურვა
        /// </summary>
        ///
        /// <param name="terminal_id">POS ტერმინალის ID</param>
        /// 
        /// <returns>შედეგი</returns>
        public static PosTerminalResponse CloseDay(string terminal_id, bool cash_operation)
        {
            // Sends only the operation code, the terminal id and, optionally, the cash flag, with
            // no amount or currency.
            try
            {
                using (var idc_link = new DualConnector.DCLink())
                {
                    var request = new SAPacket() as DualConnector.ISAPacket;
                    var response = new SAPacket() as DualConnector.ISAPacket;
                    request.OperationCode = 59;
                    request.TerminalID = terminal_id;
                    if (cash_operation)
                    {
                        request.ProcessingFlag = 106;
                    }                    

                    // Uses the same two-step sequence as the transaction methods, and
                    // InitResources must return 0 before the exchange is attempted.
                    int _result = idc_link.InitResources();
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -200,
                            StatusMessage = string.Format("Init resource: {0}-{1}", _result, idc_link.ErrorDescription),
                        };
                    }

                    _result = idc_link.Exchange(ref request, ref response, HostTimeOut);
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -201,
                            StatusMessage = string.Format("Exchange: {0}-{1}", _result, idc_link.ErrorDescription),
                        };
                    }
                    // Unlike the transaction methods, StatusMessage, AuthorizationCode and Rrn
                    // stay null here. The caller judges the outcome by StatusId, ResponseCodeHost
                    // and RawData.
                    return new PosTerminalResponse
                    {
                        StatusId = response.Status,
                        ResponseCodeHost = response.ResponseCodeHost,
                        RawData = ConvertToGeo(response.ReceiptData),
                        AdditionalData = response.AdditionalData
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes -2000 with its message.
                return new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message,
                };
            }
        }

        /// <summary>
        /// POS კვლევით კონექშენს ამოწმებს
        /// </summary>
        ///
        /// <param name="terminal_id">POS ტერმინალის ID</param>
        /// <returns>შედეგი</returns>
        public static PosTerminalResponse CheckConnection(string terminal_id)
        {
            // Sends code 26 with only the terminal id. There is no cash flag for this operation.
            try
            {
                using (DCLinkLib idc_link = new DCLinkLib())
                {
                    var request = new SAPacket() as DualConnector.ISAPacket;
                    var response = new SAPacket() as DualConnector.ISAPacket;

                    request.OperationCode = 26;
                    request.TerminalID = terminal_id;

                    int _result = idc_link.InitResources();
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -200,
                            StatusMessage = string.Format("Init resource: {0}-{1}",
                                _result, idc_link.ErrorDescription),
                        };
                    }
                    // Because Exchange waits up to HostTimeOut, an unreachable terminal can hold
                    // this call for that long before -201 is returned.
                    _result = idc_link.Exchange(ref request, ref response, HostTimeOut);
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -201,
                            StatusMessage = string.Format("Exchange: {0}-{1}",
                                _result, idc_link.ErrorDescription),
                        };
                    }
                    // StatusMessage stays null even on success, so the result is read from
                    // StatusId.
                    return new PosTerminalResponse
                    {
                        StatusId = response.Status,
                        ResponseCodeHost = response.ResponseCodeHost,
                        RawData = ConvertToGeo(response.ReceiptData),
                        AdditionalData = response.AdditionalData
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes -2000 with its message.
                return new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message,
                };
            }
        }

        /// <summary>
        /// POS ამვარებს x და z ანგარიშებს
        /// </summary>
        ///
        /// <param name="terminal_id">POS ტერმინალის ID</param>
        /// <param name="is_summary">true- xსამაჯამო ანგარიშის შემთხვევაში, false - xდეტალური ანგარიშის</param>
        /// <returns>შედეგი</returns>
        public static PosTerminalResponse xReport(string terminal_id, bool is_summary, bool cash_operation)
        {
            // Both X report variants use code 63.
            try
            {
                using (DCLinkLib idc_link = new DCLinkLib())
                {
                    var request = new SAPacket() as DualConnector.ISAPacket;
                    var response = new SAPacket() as DualConnector.ISAPacket;
                    request.OperationCode = 63;
                    request.TerminalID = terminal_id;
                    // Main passes true only for xSummary, giving 20. xDetailed gives 21.
                    request.CommandMode2 = is_summary ? 20 : 21;
                    if (cash_operation)
                    {
                        request.ProcessingFlag = 106;
                    }                    

                    int _result = idc_link.InitResources();
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -200,
                            StatusMessage = string.Format("Init resource: {0}-{1}",
                                _result, idc_link.ErrorDescription),
                        };
                    }
                    _result = idc_link.Exchange(ref request, ref response, HostTimeOut);
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -201,
                            StatusMessage = string.Format("Exchange: {0}-{1}",
                                _result, idc_link.ErrorDescription),
                        };
                    }
                    // The report text arrives in ReceiptData and is returned, after conversion, as
                    // RawData.
                    return new PosTerminalResponse
                    {
                        StatusId = response.Status,
                        ResponseCodeHost = response.ResponseCodeHost,
                        RawData = ConvertToGeo(response.ReceiptData),
                        AdditionalData = response.AdditionalData
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes -2000 with its message.
                return new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message,
                };
            }
        }

        /// <summary>
        /// Requests a receipt copy by reusing code 63 from xReport, with CommandMode2 set to 22.
        /// </summary>
        public static PosTerminalResponse CopyReceipt(string terminal_id, string receipt_num, bool cash_operation)
        {
            try
            {
                using (DCLinkLib idc_link = new DCLinkLib())
                {
                    var request = new SAPacket() as DualConnector.ISAPacket;
                    var response = new SAPacket() as DualConnector.ISAPacket;
                    request.OperationCode = 63;
                    request.TerminalID = terminal_id;
                    request.CommandMode2 = 22;
                    // The receipt number travels in AdditionalData. Main fills receipt_num from
                    // TransacionId.
                    request.AdditionalData = receipt_num;
                    if (cash_operation)
                    {
                        request.ProcessingFlag = 106;
                    }

                    int _result = idc_link.InitResources();
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -200,
                            StatusMessage = string.Format("Init resource: {0}-{1}",
                                _result, idc_link.ErrorDescription),
                        };
                    }
                    _result = idc_link.Exchange(ref request, ref response, HostTimeOut);
                    if (_result != 0)
                    {
                        return new PosTerminalResponse
                        {
                            StatusId = -201,
                            StatusMessage = string.Format("Exchange: {0}-{1}",
                                _result, idc_link.ErrorDescription),
                        };
                    }
                    // Maps the same response fields as CloseDay, so the reprinted text is in
                    // RawData.
                    return new PosTerminalResponse
                    {
                        StatusId = response.Status,
                        ResponseCodeHost = response.ResponseCodeHost,
                        RawData = ConvertToGeo(response.ReceiptData),
                        AdditionalData = response.AdditionalData
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes -2000 with its message.
                return new PosTerminalResponse
                {
                    StatusId = -2000,
                    StatusMessage = ex.Message,
                };
            }
        }

        /// <summary>
        /// Replaces each character found in the map with its Georgian letter and copies every other
        /// character unchanged, so "мэ1" becomes "აბ1". Each input character yields exactly one
        /// output character, so a non-empty input gives a string of the same length.
        /// </summary>
        private static string ConvertToGeo(string data)
        {
            // Null or empty input returns null rather than an empty string. That is what lets
            // callers fall back with ?? when the terminal sends no text.
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            string result = null;
            char dest;

            // The map is rebuilt on every call. Every key except 'Я' is lowercase, so uppercase
            // forms of the other keys pass through unchanged. A repeated key would make this
            // initializer throw ArgumentException.
            Dictionary<char, char> charMap = new Dictionary<char, char>
            {
                {'м', 'ა'},
                {'э', 'ბ'},
                {'с', 'გ'},
                {'п', 'დ'},
                {'в', 'ე'},
                {'ь', 'ვ'},
                {'ч', 'ზ'},
                {'ж', 'თ'},
                {'й', 'ი'},
                {'х', 'კ'},
                {'ц', 'ლ'},
                {'я', 'მ'},
                {'ю', 'ნ'},
                {'к', 'ო'},
                {'л', 'პ'},
                {'у', 'ჟ'},
                {'д', 'რ'},
                {'о', 'ს'},
                {'е', 'ტ'},
                {'и', 'უ'},
                {'р', 'ფ'},
                {'Я', 'ქ'},
                {'г', 'ღ'},
                {'з', 'ყ'},
                {'н', 'შ'},
                {'ъ', 'ჩ'},
                {'ы', 'ც'},
                {'ш', 'ძ'},
                {'б', 'წ'},
                {'а', 'ჭ'},
                {'щ', 'ხ'},
                {'ф', 'ჯ'},
                {'т', 'ჰ'}
            };

            // result starts as null, and null + "ა" yields "ა", so the first character needs no
            // special case.
            foreach (var c in data)
            {
                // Characters absent from the map, such as digits and spaces, fall through to the
                // else branch.
                if (charMap.ContainsKey(c))
                {
                    dest = charMap[c];
                }
                else
                {
                    dest = c;
                }

                // Appends the single mapped or copied character.
                result += dest.ToString();
            }

            return result;
        }
    }
}
