// Stand-in for the bank's Space business API (companies/checkcompanyinspace and
// companies/accountingdata), which can't be had here. It answers from what it receives: a company
// from companies.json beside it (404 for one it doesn't hold) and the parts and fields of an upload
// (400 when a field is missing). Start: dotnet stubs/SpaceApi/bin/Debug/net10.0/SpaceApi.dll --urls http://127.0.0.1:5091
using System.Text.Json;

var app = WebApplication.Create(args);
var companies = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "companies.json")));
string[] fields = { "TaxNumber", "SenderUser", "Secret", "Source" };

app.MapGet("/{**path}", (HttpRequest request) =>
{
    if (!request.Path.Value.EndsWith("/checkcompanyinspace"))
        return Results.NotFound();
    if (fields.Any(f => string.IsNullOrEmpty(request.Query[f])))
        return Results.BadRequest();
    return companies.TryGetValue(request.Query["TaxNumber"], out var company) ? Results.Json(company) : Results.NotFound();
});

app.MapPost("/{**path}", async (HttpRequest request) =>
{
    if (!request.Path.Value.EndsWith("/accountingdata") || !request.HasFormContentType)
        return Results.NotFound();
    var form = await request.ReadFormAsync();
    if (fields.Any(f => string.IsNullOrEmpty(form[f])))
        return Results.BadRequest();
    return Results.Json(new
    {
        fields = fields.ToDictionary(f => f, f => form[f].ToString()),
        files = form.Files.Select(f => new { name = f.Name, fileName = f.FileName, length = f.Length })
    });
});

app.Run();
