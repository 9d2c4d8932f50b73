/*
 * Relays an HTTP call described in a JSON body to another server and returns the remote status
 * code, content type and body to the caller. InvokeRequestAsync builds an HttpClient, attaching a
 * client certificate from CertificateItem when one is given. It adds each HeaderItem as a default
 * header and sends POST, GET or DELETE to Api relative to BaseAddress. The remote response is then
 * streamed back. GetApiInfoAsync only reports fixed version values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;


namespace NorneLix
{
   /// <summary>
   /// Routes resolve to api/bridge/getApiInfo and api/bridge/invokeRequest. [ApiController] binds
   /// BridgeRequest from the JSON body and answers 400 on its own when a Required field is null or
   /// empty.
   /// </summary>
   [Route("api/bridge")]
   [ApiController]
   public class BridgeController : ControllerBase
   {
      [HttpGet("getApiInfo")]
      public async Task<IActionResult> GetApiInfoAsync()
      {
         var ver = new
         {
            Version = "5.0.20201116",
            Framework = "5.0"
         };

         // Task.Run only wraps the constant object, so the JSON sent is just Version and
         // Framework.
         var result = await Task.Run(() => ver);
         return Ok(result);
      }

      [HttpPost("invokeRequest")]
      public async Task<IActionResult> InvokeRequestAsync(BridgeRequest req)
      {
         HttpClientHandler handler = null; 

         // Without a certificate no handler is built, and the plain HttpClient constructor is
         // used.
         if (req.ClientCertificate != null)
         {
            handler = new HttpClientHandler()
            {
               ClientCertificateOptions = ClientCertificateOption.Manual,
               SslProtocols = (System.Security.Authentication.SslProtocols)req.ClientCertificate.SslProtocol,
            };
            // cert_binary is read as PKCS#12 data unlocked with cert_pass. Manual mode means only
            // this certificate is offered.
            handler.ClientCertificates.Add(new X509Certificate2(req.ClientCertificate.CertificateBinary, req.ClientCertificate.CertificatePassword));
         }

         var client = handler != null ? new HttpClient(handler) : new HttpClient();
         
         try
         {
            client.BaseAddress = new Uri(req.BaseAddress);
            client.DefaultRequestHeaders.Accept.Clear();
            if (req.ReqeustHeaders != null)
            {
               req.ReqeustHeaders.ForEach(a => 
               {
                  // Headers go on the client, not the content, so content headers such as
                  // Content-Type belong in content_type instead.
                  client.DefaultRequestHeaders.Add(a.Name, a.Value);
               });
            }

            HttpResponseMessage HttpResponse = null;

            // Upper-casing makes "post" and "Post" match the cases below.
            string method = req.Method.ToUpper();

            switch (method)
            {
               case "POST":
                  // A missing body is sent as an empty UTF-8 string.
                  HttpResponse = await client.PostAsync(req.Api, new StringContent(req.RequestBody ?? "", Encoding.UTF8, req.ContentType));
                  break;
               case "GET":
                  HttpResponse = await client.GetAsync(req.Api);
                  break;
               case "DELETE":
                  HttpResponse = await client.DeleteAsync(req.Api);
                  break;
               // Verbs such as PUT return 400 before anything is sent.
               default:
                  return BadRequest($"The method {req.Method} is not relayed.");
            }

            // The remote status passes through unchanged, so a remote 404 reaches the caller as
            // 404.
            var statusCode = (Int32)HttpResponse.StatusCode;
            
            Stream stream = await HttpResponse.Content.ReadAsStreamAsync();
            Response.ContentType = HttpResponse.Content.Headers.ContentType?.ToString();
            
            return StatusCode(statusCode, stream);
         }
         finally
         {
            // Runs on every exit, including the BadRequest return, disposing the client and its
            // handler.
            client?.Dispose();
         }  
      }
   }

   /// <summary>
   /// JSON body for invokeRequest; property names are snake_case.
   /// </summary>
   public class BridgeRequest
   {
      [JsonPropertyName("method")]
      [System.ComponentModel.DataAnnotations.Required]
      [System.ComponentModel.DisplayName("method")]
      public string Method { get; set; }
      
      [JsonPropertyName("content_type")]
      [System.ComponentModel.DisplayName("content_type")]
      public string ContentType { get; set; }
      [JsonPropertyName("request_headers")]
      [System.ComponentModel.DisplayName("request_headers")]
      public List<HeaderItem> ReqeustHeaders { get; set; }

      [JsonPropertyName("base_address")]
      [System.ComponentModel.DataAnnotations.Required]
      [System.ComponentModel.DisplayName("base_address")]
      public string BaseAddress { get; set; }
      [JsonPropertyName("api")]
      [System.ComponentModel.DataAnnotations.Required]
      [System.ComponentModel.DisplayName("api")]
      public string Api { get; set; }
      [JsonPropertyName("request_body")]
      [System.ComponentModel.DisplayName("request_body")]
      public string RequestBody { get; set; }
      [JsonPropertyName("client_certificate")]
      [System.ComponentModel.DisplayName("client_certificate")]
      public CertificateItem ClientCertificate { get; set; }
   }

   public class CertificateItem
   {
      [JsonPropertyName("ssl_protocol")]
      [System.ComponentModel.DisplayName("ssl_protocol")]
      public int SslProtocol { get; set; }
      /// <summary>
      /// System.Text.Json reads a byte[] from a base64 string.
      /// </summary>
      [JsonPropertyName("cert_binary")]
      [System.ComponentModel.DisplayName("cert_binary")]
      public byte[] CertificateBinary { get; set; }
      [JsonPropertyName("cert_pass")]
      [System.ComponentModel.DisplayName("cert_pass")]
      public string CertificatePassword { get; set; }
   }

   public class HeaderItem
   {
      [JsonPropertyName("name")]
      [System.ComponentModel.DisplayName("name")]
      public string Name { get; set; }

      [JsonPropertyName("value")]
      [System.ComponentModel.DisplayName("value")]
      public string Value { get; set; }
   }
}
