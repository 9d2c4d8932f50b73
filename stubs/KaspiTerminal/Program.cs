// Stand-in for a Kaspi.kz payment terminal's HTTP API (payment, refund, status), a device that can't
// be had here. A plain terminal: each process answers "wait" on its first two polls, then its outcome,
// the same on every later poll: "success" with a cheque built from its request, or "fail" for a refund
// of a transaction it never made or of more than is left of that payment.
// Start: dotnet stubs/KaspiTerminal/bin/Debug/net10.0/KaspiTerminal.dll --urls http://127.0.0.1:5092
using System.Collections.Concurrent;
using System.Globalization;

var app = WebApplication.Create(args);
var processes = new ConcurrentDictionary<string, Operation>();
var left = new Dictionary<string, decimal>(); // what is left of each payment after its refunds

IResult Start(Operation operation)
{
    var id = Guid.NewGuid().ToString("N");
    processes[id] = operation;
    return Results.Json(new { processId = id, status = "wait" });
}

IResult Complete(string processId, Operation op)
{
    var amount = decimal.Parse(op.Amount, CultureInfo.InvariantCulture);
    if (op.Type == "refund")
    {
        if (!left.TryGetValue(op.TransactionId ?? "", out var rest))
            return Results.Json(new { processId, status = "fail", message = "Transaction " + op.TransactionId + " not found" });
        if (amount > rest)
            return Results.Json(new { processId, status = "fail", message = "Only " + rest + " is left of transaction " + op.TransactionId });
        left[op.TransactionId] = rest - amount;
    }
    var transactionId = DateTime.Now.Ticks.ToString();
    if (op.Type == "payment")
        left[transactionId] = amount;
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
    lock (left)
        return op.Outcome ??= Complete(processId, op);
});

app.Run();

class Operation(string type, string amount, string transactionId)
{
    public string Type = type, Amount = amount, TransactionId = transactionId;
    public int Polls;
    public IResult Outcome;
}
