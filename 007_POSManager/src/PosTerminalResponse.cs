/*
 * Holds the result of one terminal operation for the caller. Program serializes it to JSON using
 * the JsonProperty names as keys, and any member left unset comes out as null or 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace POSManager
{
    public class PosTerminalResponse
    {
        [JsonProperty("OperationId")] 
        public string OperationId;
        /// <summary>
        /// Negative values are set locally for failures: -100, -101 and -1000 in Program, and -200,
        /// -201 and -2000 in VerifonePOS. Any other value is the terminal's own Status.
        /// </summary>
        [JsonProperty("StatusId")]
        public int StatusId { get; set; }
        [JsonProperty("StatusMessage")] 
        public string StatusMessage { get; set; }
        [JsonProperty("ResponseCodeHost")] 
        public string ResponseCodeHost { get; set; }
        [JsonProperty("AuthorizationCode")] 
        public string AuthorizationCode { get; set; }
        [JsonProperty("Rrn")]
        public string Rrn { get; set; }
        [JsonProperty("RawData")] 
        public string RawData { get; set; }
        [JsonProperty("AdditionalData")] 
        public string AdditionalData { get; set; }
        [JsonProperty("Receipts")] 
        public List<string> Receipts { get; set; }
    }
}
