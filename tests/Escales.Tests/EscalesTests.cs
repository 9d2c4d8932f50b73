using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Escales;
using Xunit;

// The SQL Server stand-in with Escales' schema and the rows these tests read.
public class EscalesDatabase : Stub
{
    public const string Connection = "Data Source=127.0.0.1,14331;User ID=sa;Password=x";

    public EscalesDatabase() : base("SqlServer", 14331, "14331 \"" + Path.Combine(Root, "002_Escales", "schema.sql") + "\"")
    {
        using (var connection = new SqlConnection(Connection))
        {
            connection.Open();
            foreach (var price in new object[][] { new object[] { 2, "საცალო" }, new object[] { 3, "საბითუმო" }, new object[] { 4, "აქცია" }, new object[] { 5, "ცარიელი" } })
                Execute(connection, "INSERT INTO book.Prices (id, name) VALUES (@id, @name)", ("@id", price[0]), ("@name", price[1]));
            // Products: PLU 11 with term 5, PLU 12 with a NULL term and one with PLU 0, which the
            // upload test expects never to be written.
            foreach (var product in new object[][] { new object[] { 1, 11, "პური თეთრი", 5 }, new object[] { 2, 12, "ყველი", DBNull.Value }, new object[] { 3, 0, "წყალი", 1 } })
                Execute(connection, "INSERT INTO book.Products (id, plu_code, name, term) VALUES (@id, @plu, @name, @term)",
                    ("@id", product[0]), ("@plu", product[1]), ("@name", product[2]), ("@term", product[3]));
            // Price type 3 gives 1.5, 12.35 and 1.0, price type 4 holds only product 1's 1.2, and
            // type 5 has no prices at all, which the second upload relies on.
            foreach (var price in new object[][] { new object[] { 1, 3, 1.5 }, new object[] { 2, 3, 12.35 }, new object[] { 3, 3, 1.0 }, new object[] { 1, 4, 1.2 } })
                Execute(connection, "INSERT INTO book.ProductPrices (product_id, price_id, manual_val) VALUES (@product, @price, @value)",
                    ("@product", price[0]), ("@price", price[1]), ("@value", price[2]));
        }
        Statics.SqlConnection = Connection;
    }

    static void Execute(SqlConnection connection, string sql, params (string, object)[] parameters)
    {
        using (var command = new SqlCommand(sql, connection))
        {
            foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
            command.ExecuteNonQuery();
        }
    }
}

public class EscalesTests : IClassFixture<EscalesDatabase>, IDisposable
{
    readonly SyncForm _form = new SyncForm();

    public EscalesTests() { _form.Show(); }

    public void Dispose() { _form.Dispose(); Modal.Check(); }

    /// <summary>
    /// Reads a private instance field of the form by reflection; a wrong name makes GetField return
    /// null and the call throw NullReferenceException.
    /// </summary>
    T Field<T>(string name) => (T)typeof(SyncForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);

    // What the scale stand-ins print while the action runs.
    static string[] Scale(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
    }

    void Choose(byte model, string ip, int price)
    {
        Field<ComboBox>("comboScale").SelectedValue = model;
        Field<ComboBox>("comboPrices").SelectedValue = price;
        Field<TextBox>("txtIP").Text = ip;
    }

    [Fact]
    public void TheWindowOffersThePriceTypesAboveTwoAndTheSevenModels()
    {
        var prices = Field<ComboBox>("comboPrices");
        Assert.Equal(new[] { "საბითუმო", "აქცია", "ცარიელი" }, prices.Items.Cast<object>().Select(prices.GetItemText));
        Assert.Equal(7, Field<ComboBox>("comboScale").Items.Count);
    }

    [Theory]
    [InlineData(1, "127.0.0.1", "კავშირი დამყარებულია", "ShtrihM 127.0.0.1: connected")]
    [InlineData(4, "127.0.0.1", "კავშირი დამყარებულია", "CAS 127.0.0.1:20304: connected (type 0)")]
    [InlineData(1, "192.168.1.2", "კავშირი ვერ დამყარდა!", "ShtrihM 192.168.1.2: no connection")]
    [InlineData(6, "192.168.1.2", "კავშირი ვერ დამყარდა!", null)]
    public void TheConnectionTestSaysWhetherTheScaleAnswered(byte model, string ip, string message, string line)
    {
        Choose(model, ip, 3);
        Modal.Press("OK");
        var lines = Scale(Field<Button>("btnConnectionTest").PerformClick);
        Assert.Equal("IP: " + ip + Environment.NewLine + message, Modal.Messages.Last());
        Assert.Equal(line, lines.FirstOrDefault());
    }

    [Fact]
    public void UploadClearsTheScaleWhenAskedThenWritesThePriceListsPlus()
    {
        Choose(1, "127.0.0.1", 3);
        Modal.Press("Yes");
        Modal.Press("OK");
        var lines = Scale(Field<Button>("btnEthernetSync").PerformClick);
        Assert.Equal("მონაცემები წარმატებით გაიგზავნა", Modal.Messages.Last());
        Assert.Equal(100, lines.Count(l => l.Contains("delete PLU")));
        Assert.Equal(new[] { "ShtrihM 127.0.0.1: PLU 11 \"ПУРИ ФЕФРИ\" price 1.50 item 11 shelf life 5", "ShtrihM 127.0.0.1: PLU 12 \"ЫВЕЛИ\" price 12.35 item 12 shelf life 0" },
            lines.Where(l => l.Contains(": PLU ")));

        // Model 7 with price type 5, which has no prices, is expected to fail with no clear or PLU
        // lines after No declines the clearing.
        Choose(7, "127.0.0.1", 5);
        Modal.Press("No");
        Modal.Press("OK");
        lines = Scale(Field<Button>("btnEthernetSync").PerformClick);
        Assert.Equal("მონაცემთა გაგზავნა ვერ მოხერხდა!", Modal.Messages.Last());
        Assert.DoesNotContain(lines, l => l.Contains("cleared") || l.Contains("PLU"));
    }

    [Theory]
    [InlineData(2, "type 2", "\"puri TeTri\" price 150 item 11 pack date 5", "\"yveli\" price 1235")]
    [InlineData(3, "type 2", "\"пури ьеьри\" price 150", "\"щвели\" price 1235")]
    [InlineData(4, "type 0", "\"puri TeTri\" price 150", "\"yveli\" price 1235")]
    [InlineData(5, "type 0", "\"пури ьеьри\" price 150", "\"щвели\" price 1235")]
    [InlineData(6, "type 1", "\"puri TeTri\" price 150", "\"yveli\" price 1235")]
    [InlineData(7, "type 1", "\"пури ьеьри\" price 150", "\"щвели\" price 1235")]
    public void EachCasModelHasItsHostTypeAndLanguageAndPacksThePrice(byte model, string type, string first, string second)
    {
        // Models 2 and 3 use host type 2, models 4 and 5 type 0, and models 6 and 7 type 1. Even
        // models write Latin names and odd ones Cyrillic. The price goes as whole hundredths, so
        // 1.5 becomes 150 and 12.35 becomes 1235.
        var scale = new ScaleConnector();
        scale.Initialise(model, "127.0.0.1", 3);
        bool synced = false;
        var lines = Scale(() => synced = scale.SyncDataToScale(true));
        Assert.True(synced);
        Assert.EndsWith(type + ")", lines[0]);
        Assert.Equal("CAS 127.0.0.1: PLUs and messages cleared", lines[1]);
        Assert.Contains(first, lines[2]);
        Assert.Contains(second, lines[3]);
    }

    [Fact]
    public void AnUnreachableCasScaleIsNeitherClearedNorWritten()
    {
        var scale = new ScaleConnector();
        scale.Initialise(2, "192.168.1.2", 3);
        Assert.False(scale.SyncDataToScale(true));
    }
}
