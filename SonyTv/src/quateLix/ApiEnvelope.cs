/*
 * Maps a JSON reply carrying data, message and error_code fields onto typed properties; error_code
 * is kept as a string.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json;

namespace quateLix
{
    internal sealed class ApiEnvelope
    {
        [JsonProperty("data")]
        public ResponseData[] Data { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("error_code")]
        public string ErrorCode { get; set; }


    }
}
