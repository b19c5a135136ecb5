using System;
using Crestron.SimplSharp.Net.Http;
using Newtonsoft.Json;

namespace quateLix
{
    /// <summary>
    /// Asks the licence service, whose address is the setting LICENCE_SERVICE_URL, whether a key is
    /// valid. The licence is valid only when the reply's error_code is "0" and its data holds at
    /// least one record; no address, no answer or any other reply leaves it invalid.
    /// </summary>
    public class LicenceChecker : IDisposable
    {
        private readonly LicenceOptions _options;
        private readonly HttpClient _httpClient = new HttpClient();
        private bool _isValid;

        public LicenceChecker(LicenceOptions options)
        {
            _options = options;
        }

        public void CheckLicence(string key)
        {
            _isValid = false;
            var url = Environment.GetEnvironmentVariable("LICENCE_SERVICE_URL");
            if (string.IsNullOrEmpty(url))
            {
                CommandLogger.LogError(_options.ModuleName, "CheckLicence", "No licence service address set in LICENCE_SERVICE_URL");
                return;
            }

            var request = new HttpClientRequest();
            request.Url = new UrlParser(url);
            request.RequestType = RequestType.Post;
            request.ContentString = JsonConvert.SerializeObject(new { key, options = _options });
            try
            {
                var reply = JsonConvert.DeserializeObject<ApiEnvelope>(_httpClient.Dispatch(request).ContentString);
                if (reply?.ErrorCode == "0" && reply.Data?.Length > 0)
                {
                    _isValid = true;
                    return;
                }
                CommandLogger.LogError(_options.ModuleName, "CheckLicence", $"Licence refused: {reply?.Message}");
            }
            catch (Exception e)
            {
                CommandLogger.LogError(_options.ModuleName, "CheckLicence", $"Licence service failed: {e.Message}");
            }
        }

        public bool GetLicenceState()
        {
            return _isValid;
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
