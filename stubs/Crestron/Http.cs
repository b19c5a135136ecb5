// Stand-in for Crestron's SIMPL# HTTP client (Crestron.SimplSharp.Net.Http), which only a control
// processor has: the members this project calls, handing each request on to System.Net.Http.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace Crestron.SimplSharp.Net.Http
{
    /// <summary>
    /// Only Post exists in this stub, whereas Crestron's RequestType also offers Get, Put and other
    /// methods.
    /// </summary>
    public enum RequestType { Post }

    public class UrlParser
    {
        public UrlParser(string url) { Url = url; }

        public string Url { get; }
    }

    public class HttpHeader
    {
        public HttpHeader(string name, string value) { Name = name; Value = value; }

        public string Name { get; }
        public string Value { get; }
    }

    public class HttpHeaders
    {
        internal readonly List<HttpHeader> All = new List<HttpHeader>();

        public void AddHeader(HttpHeader header) => All.Add(header);
    }

    public class HttpClientRequest
    {
        public UrlParser Url { get; set; }
        public RequestType RequestType { get; set; }
        public HttpHeaders Header { get; } = new HttpHeaders();
        public string ContentString { get; set; }
    }

    public class HttpClientResponse
    {
        public int Code { get; internal set; }
        public string ContentString { get; internal set; }
    }

    public class HttpClient : IDisposable
    {
        private readonly System.Net.Http.HttpClient _client = new System.Net.Http.HttpClient();

        public string UserAgent { get; set; }

        /// <summary>Sends the request and waits for the reply; a network failure throws.</summary>
        public HttpClientResponse Dispatch(HttpClientRequest request)
        {
            var method = new HttpMethod(request.RequestType.ToString().ToUpperInvariant());
            using var message = new HttpRequestMessage(method, request.Url.Url);
            if (request.ContentString != null)
                message.Content = new StringContent(request.ContentString);
            if (UserAgent != null)
                message.Headers.TryAddWithoutValidation("User-Agent", UserAgent);
            foreach (var header in request.Header.All)
                message.Headers.TryAddWithoutValidation(header.Name, header.Value);

            using var response = _client.Send(message);
            using var reader = new StreamReader(response.Content.ReadAsStream());
            return new HttpClientResponse { Code = (int)response.StatusCode, ContentString = reader.ReadToEnd() };
        }

        public void Dispose() => _client.Dispose();
    }
}
