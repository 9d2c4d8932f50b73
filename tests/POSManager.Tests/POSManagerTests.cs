/*
 * Runs POSManager's entry point in-process, once per operation. The request JSON goes in as a
 * single Base64 argument, and the printed answer is "<NorvotiaTag>" followed by Base64 of a
 * PosTerminalResponse in JSON. Tests cover the DualConnector, Xconnect, KaspiKZ and Arcus
 * protocols and the error codes for malformed input. The Kaspi tests talk HTTP to the class-wide
 * KaspiTerminal stub on port 5092, or to a one-off listener on 5093. State persists between runs
 * within a test: an operation can be reversed only once, and an Arcus reversal cancels the last
 * payment.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using POSManager;
using Xunit;

public class KaspiTerminalStub : Stub
{
    /// <summary>
    /// Only the listening URL is passed; the stub is shared by all tests through the class fixture.
    /// </summary>
    public KaspiTerminalStub() : base("KaspiTerminal", 5092, "--urls http://127.0.0.1:5092") { }
}

public class POSManagerTests : IClassFixture<KaspiTerminalStub>
{
    // Runs POSManager's Main as the program starts and decodes the response it prints.
    static PosTerminalResponse Run(string json)
    {
        // Console.Out is swapped for a StringWriter to capture the answer, and the finally
        // restores it even when Main throws.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        // A null request passes no argument at all and yields -100, while the literal JSON "null"
        // yields -101.
        var args = json == null ? new string[0] : new[] { Convert.ToBase64String(Encoding.UTF8.GetBytes(json)) };
        try { typeof(PosTerminalResponse).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
        finally { Console.SetOut(console); }
        var answer = output.ToString();
        Assert.StartsWith("<NorvotiaTag>", answer);
        // The tag is stripped, then Base64 and JSON are decoded in turn.
        return JsonConvert.DeserializeObject<PosTerminalResponse>(Encoding.UTF8.GetString(Convert.FromBase64String(answer.Replace("<NorvotiaTag>", ""))));
    }

    [Fact]
    public void DualConnectorSendsCentsAndIsoCurrencyAndConvertsTheTerminalsText()
    {
        // Price 12.345 GEL is sent as "1235 981": 1234.5 cents rounded up. Arcus, further down,
        // truncates the same price to 1234.
        var payment = Run("{\"ProtocolType\":\"DualConnector\",\"OperationType\":\"Payment\",\"TerminalAlias\":\"T1\",\"Price\":12.345,\"Currency\":\"GEL\",\"CashOperation\":true}");
        Assert.Equal(1, payment.StatusId);
        Assert.Equal("დამტკიცდა", payment.StatusMessage);
        Assert.StartsWith("გადახდა\r\nTID: T1\r\n1235 981\r\n", payment.RawData);
        Assert.Contains("CASH", payment.RawData);

        // OperationType is given numerically here, and a 5 USD refund is sent as "500 840"; Rrn
        // echoes the TransacionId.
        var refund = Run("{\"ProtocolType\":\"DualConnector\",\"OperationType\":6,\"TerminalAlias\":\"T1\",\"Price\":5,\"Currency\":\"USD\",\"AuthCode\":\"111111\",\"TransacionId\":\"900\"}");
        Assert.Equal("900", refund.Rrn);
        Assert.Contains("500 840", refund.RawData);
        // The report's first line carries 20 for xSummary and 21 for xDetailed.
        Assert.Equal("X ანგარიში 20", Run("{\"ProtocolType\":0,\"OperationType\":\"xSummary\",\"TerminalAlias\":\"T1\"}").RawData.Split('\r')[0]);
        Assert.Equal("X ანგარიში 21", Run("{\"ProtocolType\":0,\"OperationType\":\"xDetailed\",\"TerminalAlias\":\"T1\"}").RawData.Split('\r')[0]);
        // Passing the payment's AdditionalData as TransacionId brings back a copy whose
        // AdditionalData matches.
        Assert.Equal(payment.AdditionalData, Run("{\"ProtocolType\":0,\"OperationType\":\"CopyReceipt\",\"TerminalAlias\":\"T1\",\"TransacionId\":\"" + payment.AdditionalData + "\"}").AdditionalData);

        // A request without TerminalAlias is refused before any exchange, with -201 and the
        // message shown.
        var refused = Run("{\"ProtocolType\":\"DualConnector\",\"OperationType\":\"CheckConnection\"}");
        Assert.Equal(-201, refused.StatusId);
        Assert.Equal("Exchange: 1-TerminalID is required", refused.StatusMessage);
    }

    [Fact]
    public void XconnectPaysVoidsItsOwnOperationOnceAndCutsTheHostCode()
    {
        var payment = Run("{\"ProtocolType\":\"Xconnect\",\"OperationType\":\"Payment\",\"TerminalAlias\":\"X9\",\"Price\":20.5,\"Currency\":\"GEL\"}");
        Assert.Equal(1, payment.StatusId);
        Assert.Equal("00", payment.ResponseCodeHost);
        // 20.5 prints as "AMOUNT 20.50 981" on the first receipt.
        Assert.Contains("AMOUNT 20.50 981", payment.Receipts[0]);
        var reversal = "{\"ProtocolType\":\"Xconnect\",\"OperationType\":\"Reversal\",\"TerminalAlias\":\"X9\",\"TransacionId\":\"" + payment.OperationId + "\"}";
        Assert.Equal(1, Run(reversal).StatusId);
        // The same reversal run a second time is declined, because the operation is already
        // voided.
        Assert.Equal(0, Run(reversal).StatusId);

        // The currency "PLUS (PLUS)" is declined with host code 57, and the message adds the
        // reason after " - ".
        var declined = Run("{\"ProtocolType\":\"Xconnect\",\"OperationType\":\"Refund\",\"TerminalAlias\":\"X9\",\"Price\":3,\"Currency\":\"PLUS (PLUS)\"}");
        Assert.Equal(0, declined.StatusId);
        Assert.Equal("57", declined.ResponseCodeHost);
        Assert.Equal("57 - Currency not supported", declined.StatusMessage);
        // Direct calls take minor units, so 100 prints as 1.00. The credit made after the payment
        // leaves the payment's own receipt unchanged.
        var first = IngenicoPOS.MakePayment("X9", 100, "981", false);
        IngenicoPOS.MakeCredit("X9", 200, "981", false);
        Assert.Equal(new[] { "SALE", "TERMINAL X9", "AMOUNT 1.00 981" }, first.Receipts[0].Split('\n').Take(3));
        Assert.Equal(1, Run("{\"ProtocolType\":\"Xconnect\",\"OperationType\":\"CloseDay\",\"TerminalAlias\":\"X9\"}").StatusId);
    }

    [Fact]
    public void KaspiPaysAndRefundsByPollingAndReportsAFailedRefund()
    {
        var payment = Run("{\"ProtocolType\":\"KaspiKZ\",\"OperationType\":\"Payment\",\"TerminalAlias\":\"127.0.0.1:5092\",\"Price\":150.75}");
        Assert.Equal(1, payment.StatusId);
        // Price 150.75 appears as 150 on the amount line the test checks.
        Assert.Contains("Сумма оплаты:       150\n", payment.Receipts[0]);
        Assert.Contains("CARD **1234", payment.Receipts[0]);

        var refund = Run("{\"ProtocolType\":\"KaspiKZ\",\"OperationType\":\"Reversal\",\"TerminalAlias\":\"127.0.0.1:5092\",\"Price\":150,\"TransacionId\":\"" + payment.OperationId + "\"}");
        Assert.Equal(1, refund.StatusId);
        Assert.Contains("Сумма возврата:", refund.Receipts[0]);

        // The stub knows no transaction 404, so the refund ends with -2000 and the stub's fail
        // text.
        var failed = Run("{\"ProtocolType\":\"KaspiKZ\",\"OperationType\":\"Reversal\",\"TerminalAlias\":\"127.0.0.1:5092\",\"Price\":1,\"TransacionId\":\"404\"}");
        Assert.Equal(-2000, failed.StatusId);
        Assert.Equal("fail Transaction 404 not found", failed.StatusMessage);
    }

    [Fact]
    public async Task KaspiStatusOutsideWaitSuccessAndFailEndsAsAnError()
    {
        var terminal = new HttpListener();
        terminal.Prefixes.Add("http://127.0.0.1:5093/");
        terminal.Start();
        // Answers exactly two requests in order, "wait" and then "unknown", so MakePayment has to
        // poll once more after waiting.
        var answers = Task.Run(() =>
        {
            foreach (var body in new[] { "{\"processId\":\"p1\",\"status\":\"wait\"}", "{\"processId\":\"p1\",\"status\":\"unknown\"}" })
            {
                var context = terminal.GetContext();
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        });
        var result = await KaskiPos.MakePayment("127.0.0.1:5093", 100, true);
        await answers;
        terminal.Stop();
        // A status other than wait, success or fail ends the polling as -2000 with this message.
        Assert.Equal(-2000, result.StatusId);
        Assert.Equal("unkown error", result.StatusMessage);
    }

    [Fact]
    public void ArcusSendsTruncatedMinorUnitsAndMapsReturnCodes()
    {
        var payment = Run("{\"ProtocolType\":\"Arcus\",\"OperationType\":\"Payment\",\"Price\":12.345}");
        Assert.Equal(1, payment.StatusId);
        // 12.345 is truncated to 1234 minor units, with 860 following it.
        Assert.StartsWith("PAYMENT\nAMOUNT 1234 860\n", payment.Receipts[0]);
        var cancel = Run("{\"ProtocolType\":\"Arcus\",\"OperationType\":\"Reversal\"}");
        Assert.Equal(1, cancel.StatusId);
        // The reversal carries the payment's Rrn; a second reversal right after it gets -5.
        Assert.Equal(payment.Rrn, cancel.Rrn);
        Assert.Equal(-5, Run("{\"ProtocolType\":\"Arcus\",\"OperationType\":\"Reversal\"}").StatusId);
        // A refund without TransacionId is refused with -4; with one, that id comes back as Rrn.
        Assert.Equal(-4, Run("{\"ProtocolType\":\"Arcus\",\"OperationType\":\"Refund\",\"Price\":5}").StatusId);
        Assert.Equal("1765", Run("{\"ProtocolType\":\"Arcus\",\"OperationType\":\"Refund\",\"Price\":5,\"TransacionId\":\"1765\"}").Rrn);
        Assert.StartsWith("Z REPORT", Run("{\"ProtocolType\":\"Arcus\",\"OperationType\":\"CloseDay\"}").Receipts[0]);
        Assert.StartsWith("X REPORT", Run("{\"ProtocolType\":\"Arcus\",\"OperationType\":\"xSummary\"}").Receipts[0]);
    }

    [Fact]
    public void BadRequestsGetTheirErrorCodes()
    {
        Assert.Equal(-100, Run(null).StatusId);
        Assert.Equal(-101, Run("null").StatusId);
        // Truncated JSON and the unsupported currency "XXX" both end in the same -1000.
        Assert.Equal(-1000, Run("{\"ProtocolType\":").StatusId);
        Assert.Equal(-1000, Run("{\"ProtocolType\":\"Xconnect\",\"OperationType\":\"Payment\",\"TerminalAlias\":\"X9\",\"Price\":1,\"Currency\":\"XXX\"}").StatusId);
    }
}
