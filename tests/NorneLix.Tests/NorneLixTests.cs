/*
 * Starts the NorneLix host on port 5081 and an HttpListener target on port 5082, then calls the
 * bridge's getApiInfo and invokeRequest endpoints over plain HTTP. The target echoes back what it
 * received and always answers 201, so each test can see what the bridge relayed and that the
 * target's status is passed through. xUnit runs InitializeAsync before each test and DisposeAsync
 * after it, so both servers live for one test only.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Xunit;

public class NorneLixTests : IAsyncLifetime
{
    const string Bridge = "http://127.0.0.1:5081/api/bridge/";
    IHost _host;
    readonly HttpListener _target = new HttpListener();
    readonly HttpClient _client = new HttpClient();

    public async Task InitializeAsync()
    {
        _host = NorneLix.Program.CreateHostBuilder(new[] { "--urls", "http://127.0.0.1:5081" }).Build();
        await _host.StartAsync();
        // A target that answers 201 with the method, the X-Test header and the body it received.
        _target.Prefixes.Add("http://127.0.0.1:5082/");
        _target.Start();
        // The loop runs in a discarded task, so a failure inside it never reaches the test
        // directly; it shows up only as a failed request.
        _ = Task.Run(async () =>
        {
            while (_target.IsListening)
            {
                var context = await _target.GetContextAsync();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // Fields are joined by single spaces. A missing header or body therefore leaves a
                // gap, and a GET relays as "GET /orders/7 yes ".
                var answer = Encoding.UTF8.GetBytes($"{context.Request.HttpMethod} {context.Request.Url.PathAndQuery} {context.Request.Headers["X-Test"]} {body}");
                context.Response.StatusCode = 201;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        });
    }

    public async Task DisposeAsync()
    {
        _target.Stop();
        await _host.StopAsync();
    }

    Task<HttpResponseMessage> Invoke(string json) =>
        _client.PostAsync(Bridge + "invokeRequest", new StringContent(json, Encoding.UTF8, "application/json"));

    [Fact]
    public async Task GetApiInfoAnswersTheVersion()
    {
        var answer = await _client.GetStringAsync(Bridge + "getApiInfo");
        // The whole JSON text is compared, so even the order and spacing of its properties matter.
        Assert.Equal("{\"version\":\"5.0.20201116\",\"framework\":\"5.0\"}", answer);
    }

    [Theory]
    [InlineData("GET", "GET /orders/7 yes ")]
    [InlineData("post", "POST /orders/7 yes {\"a\":1}")]
    [InlineData("DELETE", "DELETE /orders/7 yes ")]
    public async Task InvokeRequestRelaysTheMethodHeadersAndBodyAndAnswersTheTargetsStatus(string method, string expected)
    {
        // request_body is a JSON string holding {"a":1}. Only POST relays it: GET and DELETE
        // arrive with an empty body, and "post" arrives upper-cased.
        var response = await Invoke("{\"method\":\"" + method + "\",\"base_address\":\"http://127.0.0.1:5082/\",\"api\":\"orders/7\","
            + "\"content_type\":\"application/json\",\"request_body\":\"{\\\"a\\\":1}\",\"request_headers\":[{\"name\":\"X-Test\",\"value\":\"yes\"}]}");
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal(expected, await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ARequestWithoutARequiredFieldIsRefused()
    {
        // With no api field the bridge answers 400 and names the missing field in its message.
        var response = await Invoke("{\"method\":\"GET\",\"base_address\":\"http://127.0.0.1:5082/\"}");
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("The api field is required.", await response.Content.ReadAsStringAsync());
        // A PUT with no request_body is also refused, whereas a POST without one is relayed empty,
        // as the next test shows.
        response = await Invoke("{\"method\":\"PUT\",\"base_address\":\"http://127.0.0.1:5082/\",\"api\":\"orders/7\"}");
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    [Fact]
    public async Task APostWithoutABodyIsRelayedEmpty()
    {
        var response = await Invoke("{\"method\":\"POST\",\"base_address\":\"http://127.0.0.1:5082/\",\"api\":\"orders/7\"}");
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        // Two spaces, because the X-Test header and the body are both empty.
        Assert.Equal("POST /orders/7  ", await response.Content.ReadAsStringAsync());
    }
}
