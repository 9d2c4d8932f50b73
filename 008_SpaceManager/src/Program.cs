/*
 * Takes one command-line argument holding Base64-encoded UTF-8 JSON and deserializes it into a
 * SpaceInfo. Depending on its Command, it either sends a GET that checks a company or posts a
 * multipart form with files to a remote HTTP API. Both request helpers turn every outcome,
 * exceptions included, into a ResultInfo. Main passes that to TraceInfo, which writes it to
 * standard output in an encoded, marked form for the calling process. Failures before any request,
 * such as missing arguments or undecodable input, are reported through the same output path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Net.Http;
using System.Net.Http.Headers;


namespace SpaceManager
{
    class Program
    {
        /// <summary>
        /// Relative method names are resolved against this base address, so it needs its trailing
        /// slash; without one, the last path segment would be replaced instead of extended.
        /// </summary>
        static readonly string _spaceURL = System.Configuration.ConfigurationManager.AppSettings["SpaceURL"] ?? "https://testapi.spacebank.ge/api/v1-business/companies/";

        [STAThread]
        static async Task Main(params string[] args)
        {
            try
            {
                if (args == null || args.Length == 0)
                {
                    TraceInfo(new ResultInfo()
                    {
                        StatusMessage = "პარამეტრების სია ცარიელია"
                    }); return;
                };

                // Only the first argument is read; any others are ignored.
                string requestXML = args[0];
                JavaScriptSerializer serializer = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue };
                // Bad Base64 or malformed JSON throws here and is reported through the catch below
                // with the exception message.
                SpaceInfo info = serializer.Deserialize<SpaceInfo>(Encoding.UTF8.GetString(Convert.FromBase64String(requestXML)));

                if (info == null)
                {
                    TraceInfo(new ResultInfo()
                    {
                        StatusMessage = "პარამეტრები გადმოცემულია არასწორ ფორმატში"
                    }); return;
                };

                // If Command matches neither case, nothing is written to output. A JSON object
                // with no Command property yields the enum's default value, CheckCompany.
                switch (info.Command)
                {
                    case SpaceCommand.CheckCompany:
                        {
                            // Query values are escaped, so a tax number, user or token containing
                            // '&', '=', '+' or spaces reaches the server as it was given.
                            string _request = $"checkcompanyinspace?TaxNumber={System.Net.WebUtility.UrlEncode(info.TaxNumber)}&SenderUser={System.Net.WebUtility.UrlEncode(info.SenderUser)}&Source=Norvotia&Secret={System.Net.WebUtility.UrlEncode(info.Token)}";
                            TraceInfo(await GetRequest(_request));
                            break;
                        }
                    case SpaceCommand.AccountingData:
                        {
                            TraceInfo(await InvokeMultipartRequest("accountingdata", info));
                            break;
                        }
                }
     
            }
            catch (Exception ex)
            {
                TraceInfo(new ResultInfo()
                {
                    StatusMessage = ex.Message
                }); return;
         }
        }
        /// <summary>
        /// Serializes the result to JSON, encodes it as UTF-8 Base64 and wraps it between two
        /// identical markers, so the reader can pick it out of any other console text. A default
        /// ResultInfo, for example, serializes with Status false and SpaceJson null.
        /// </summary>
        static void TraceInfo(ResultInfo par)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue };
            Console.Out.Write("<NorvotiaTag>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(serializer.Serialize(par))) + "<NorvotiaTag>");
        }

        public static async Task<ResultInfo> InvokeMultipartRequest(string method_name, SpaceInfo request)
        {
            try
            {
                // A client is created and disposed for each call. The 300-second timeout allows
                // for large uploads, and a timeout surfaces as an exception caught below.
                using (var client = new HttpClient() { BaseAddress = new Uri(_spaceURL), Timeout = TimeSpan.FromSeconds(300) })
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (MultipartFormDataContent multi_content = new MultipartFormDataContent())
                    {
                        // StringContent throws on a null value, so a missing TaxNumber, Token or
                        // SenderUser ends in the catch with that exception's message.
                        multi_content.Add(new StringContent(request.TaxNumber), "TaxNumber");
                        multi_content.Add(new StringContent(request.Token), "Secret");
                        multi_content.Add(new StringContent(request.SenderUser), "SenderUser");
                        multi_content.Add(new StringContent("Norvotia"), "Source");


                        // A null Files list also throws here and is reported the same way. Each
                        // file is read fully into memory before the post.
                        request.Files.ForEach((f) =>
                        {
                            // The form field is named after the file without its extension and
                            // carries the full file name; for example, C:\docs\report.xml becomes
                            // field "report" with file name "report.xml".
                            multi_content.Add(new ByteArrayContent(File.ReadAllBytes(f)), Path.GetFileNameWithoutExtension(f), Path.GetFileName(f));
                        });

                        var response = await client.PostAsync(method_name, multi_content);
                        // Only a success status returns the body. Any other status returns just
                        // the reason phrase with Status false, and the response body is not read.
                        if (response.IsSuccessStatusCode)
                        {
                            string responseJson = await response.Content.ReadAsStringAsync();
                            return new ResultInfo()
                            {
                                Status = true,
                                SpaceJson = responseJson
                            };
                        }
                        else
                            return new ResultInfo()
                            {
                                StatusMessage = response.ReasonPhrase
                            };
                    }
                };
            }
            catch (Exception ex)
            {
                return new ResultInfo()
                {
                    StatusMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Sends a GET to a method path whose query the caller has already built, with a 60-second
        /// timeout, and maps the response to a ResultInfo the same way as the multipart request.
        /// </summary>
        public static async Task<ResultInfo> GetRequest(string method)
        {
            try
            {
                using (var client = new HttpClient() { BaseAddress = new Uri(_spaceURL), Timeout = TimeSpan.FromSeconds(60) })
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var response = await client.GetAsync(method);
                    if (response.IsSuccessStatusCode)
                    {
                        string responseJson = await response.Content.ReadAsStringAsync();
                        return new ResultInfo()
                        {
                            Status = true,
                            SpaceJson = responseJson
                        };
                    }
                    else
                        return new ResultInfo()
                        {
                            StatusMessage = response.ReasonPhrase
                        };
                }
            }
            catch (Exception ex)
            {
                return new ResultInfo()
                {
                    StatusMessage = ex.Message
                };
            }
        }
    }

    /// <summary>
    /// Request data decoded from the argument JSON. Token is sent to the server under the name
    /// Secret, both as a query value and as a form field.
    /// </summary>
    public class SpaceInfo
    {
        public SpaceCommand Command { get; set; }

        public string TaxNumber { get; set; }
        public string SenderUser { get; set; }
        public string Token { get; set; }

        public List<string> Files { get; set; }
    }

    /// <summary>
    /// Status is true only after a success HTTP response, when SpaceJson holds the raw response
    /// body; otherwise StatusMessage carries the reason phrase or an exception message.
    /// </summary>
    public class ResultInfo
    {
        public bool Status { get; set; }
        public string SpaceJson { get; set; }

        public string StatusMessage { get; set; }
    }

    public enum SpaceCommand
    {
        CheckCompany,
        AccountingData
    }
}
