/*
 * Sends one HTTP request per call to BaseUrl and turns the JSON reply into an object of the
 * requested type, reporting problems through ErrorEx rather than by throwing. Each call builds its
 * own HttpClient from the current BaseUrl, TimeOutSec and Headers, so changes to these properties
 * take effect on the next call. Dispose only marks the object disposed and clears ErrorEx.
 */
namespace POSManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json;

    public class ApiInvoker : IDisposable
    {
        private bool _disposed;

        public string ContentType { get; set; } = "application/json";

        public string ErrorEx { get; private set; }

        public string BaseUrl { get; set; }

        public int TimeOutSec { get; set; } = 120;

        public Dictionary<string, string> Headers { get; set; }

        public async Task<T> InvokeRequestAsync<T>(string metod_type, string metod_name, string request_body = null)
        {
            // Cleared first so that ErrorEx describes only the latest call.
            this.ErrorEx = null;
            using (HttpClient cl = new HttpClient())
            {
                cl.BaseAddress = new Uri(this.BaseUrl);
                cl.DefaultRequestHeaders.Accept.Clear();
                cl.Timeout = TimeSpan.FromSeconds(this.TimeOutSec);

                if ((Headers != null) && Headers.Any())
                {
                    foreach (KeyValuePair<string, string> keyValuePair in Headers)
                    {
                        cl.DefaultRequestHeaders.Add(keyValuePair.Key, keyValuePair.Value);
                    }
                }

                HttpResponseMessage response = null;

                try
                {
                    // The method name is matched without regard to case, so "post" and "Post" both
                    // send a POST. ContentType is used only for the POST body.
                    switch (metod_type.ToUpper())
                    {
                        case "POST":
                            response = await cl.PostAsync(metod_name, new StringContent(request_body, Encoding.UTF8, this.ContentType));
                            break;
                        case "GET":
                            response = await cl.GetAsync(metod_name);
                            break;
                        case "DELETE":
                            response = await cl.DeleteAsync(metod_name);
                            break;
                    }

                    // A non-success status does not stop the call. ErrorEx gets the reason phrase
                    // and the body is still read and deserialized, so a caller can get an object
                    // and an error together.
                    if (!response.IsSuccessStatusCode)
                    {
                        this.ErrorEx = response.ReasonPhrase;
                    }

                    string content = await response.Content.ReadAsStringAsync();

                    // An empty or null body yields default(T), for example null when T is a class.
                    return string.IsNullOrEmpty(content) ? default(T) : JsonConvert.DeserializeObject<T>(content);
                }
                catch (Exception exc)
                {
                    // Failures in sending, reading or JSON parsing end here. The caller gets
                    // default(T), and the exception message is left in ErrorEx.
                    this.ErrorEx = exc.Message;
                    return default(T);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                this.ErrorEx = null;
            }
            this._disposed = true;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ApiInvoker()
        {
            this.Dispose(false);
        }
    }
}
