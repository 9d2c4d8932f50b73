// Stand-in for a Kaspi.kz payment terminal's HTTP API (payment, refund, status), a device that can't
// be had here. A plain terminal: each process answers "wait" on its first two polls, then "success"
// with a cheque built from its request, or "fail" for a refund of a transaction it never made.
// Start: dotnet stubs/KaspiTerminal/bin/Debug/net10.0/KaspiTerminal.dll --urls http://127.0.0.1:5092
using System.Collections.Concurrent;

var app = WebApplication.Create(args);
var processes = new ConcurrentDictionary<string, Operation>();
var payments = new ConcurrentDictionary<string, string>();

IResult Start(Operation operation)
{
    var id = Guid.NewGuid().ToString("N");
    processes[id] = operation;
    return Results.Json(new { processId = id, status = "wait" });
}

app.MapGet("/payment", (string amount, string owncheque) => Start(new Operation("payment", amount, null)));
app.MapGet("/refund", (string method, string amount, string transactionId, string owncheque) =>
    Start(new Operation("refund", amount, transactionId)));
app.MapGet("/status", (string processId) =>
{
    if (!processes.TryGetValue(processId, out var op))
        return Results.Json(new { processId, status = "unknown" });
    if (++op.Polls <= 2)
        return Results.Json(new { processId, status = "wait" });
    if (op.Type == "refund" && !payments.ContainsKey(op.TransactionId ?? ""))
        return Results.Json(new { processId, status = "fail", message = "Transaction " + op.TransactionId + " not found" });
    var transactionId = op.TransactionId ?? DateTime.Now.Ticks.ToString();
    payments[transactionId] = op.Amount;
    var rrn = transactionId.Substring(transactionId.Length - 12);
    return Results.Json(new
    {
        processId,
        status = "success",
        transactionId,
        chequeInfo = new
        {
            storeName = "Test store", city = "Almaty", address = "Abay 1", status = op.Type == "refund" ? "Возврат успешен" : "Покупка успешна",
            amount = op.Amount, type = op.Type, rrn, orderNumber = transactionId, date = DateTime.Now.ToString("dd.MM.yy HH:mm:ss"),
            bin = "123456789012", terminalId = "30001234", method = "card", cardMask = "440043******1234",
            authorizationCode = rrn.Substring(6), hostResponseCode = "00", icc = ""
        }
    });
});

app.Run();

class Operation(string type, string amount, string transactionId)
{
    public string Type = type, Amount = amount, TransactionId = transactionId;
    public int Polls;
}
