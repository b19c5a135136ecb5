/*
 * Sends app-control commands to a television over HTTP POST and turns each JSON reply into a typed
 * result plus a status message. GetAppList, SetActiveApp and TerminateApps follow one path: take
 * the next id from the shared _id counter, replace the HttpClient, build a JSON body with method,
 * id, params and version, add the pre-shared key header, and dispatch. A 200 reply goes through
 * TestForError before it is deserialised, and it is accepted only when its id equals the request
 * id. Every failure is written to the error log and also returned through the out message. Success
 * returns the parsed response or true.
 */
using System;

using Crestron.SimplSharp;
using Crestron.SimplSharp.Net.Http;

using Newtonsoft.Json;
using SonyTv.ApiResponses;

namespace Zenvatix.SimplSharp.Sony
{
    public partial class SonyHttpClient
    {
        #region Properties
        /// <summary>
        /// Prefix on every log and return message, so lines from this client can be told apart in
        /// the shared error log.
        /// </summary>
        internal static string AppName = "Sony TV App Launcher";


        /// <summary>
        /// Id of the most recent request. It starts at 0, so the first GetNextId call gives 1, and
        /// each request method overwrites it before sending.
        /// </summary>
        private int _id = default(int);

        /// <summary>
        /// GetUrl reads IpAddress and Port on every request, so changing them affects the next call
        /// without rebuilding the client.
        /// </summary>
        public string IpAddress;

        public ushort Port;
        public string Version = "1.0";

        /// <summary>
        /// Pre-shared key sent in the X-Auth-PSK header of every request. Only the constructor sets
        /// it.
        /// </summary>
        private string _psk;

        /// <summary>
        /// Each request method replaces this with a fresh instance, so the one created in the
        /// constructor is disposed before it is ever used.
        /// </summary>
        private HttpClient _httpClient;
        #endregion

        #region Constructor
        public SonyHttpClient(string ipAddress, ushort port, string psk)
        {
            IpAddress = ipAddress;
            Port = port;
            _psk = psk;
            _httpClient = new HttpClient();
        }
        #endregion

        #region Helper Methods
        private string GetUrl(string endPoint)
        {
            if (string.IsNullOrEmpty(endPoint))
                return $"http://{IpAddress}:{Port}/sony";

            return $"http://{IpAddress}:{Port}/sony/{endPoint}";
        }

        #endregion 

        #region Public Methods
        /// <summary>
        /// Gets a collection of installed Application details from the television, if available.
        /// </summary> 
        /// <returns>A collection of Application results if successfully GetAppsResponse request, null if unable to receive the request.</returns>
        public GetAppsResponse GetAppList(out string returnMsg)
        {
            const string endPoint = "appControl";
            // Advances the shared counter and keeps a local copy, so the reply check below
            // compares against this request's id even if _id changes later.
            var currentId = _id = GetNextId(_id);

            // The old client is disposed before the new one is made, so each instance keeps only
            // one live client. The user agent must be set again on every new client.
            this._httpClient.Dispose();
            this._httpClient = new HttpClient();

            this._httpClient.UserAgent = "ZenvatixMSM/1.0";
            var request = new HttpClientRequest();
            request.Url = new UrlParser(GetUrl(endPoint));
            request.RequestType = RequestType.Post;
            request.Header.AddHeader(new HttpHeader("X-Auth-PSK", this._psk));
            // The body is assembled by hand and only the id varies. With currentId 7 it reads
            // {"method": "getApplicationList","id": 7,"params": [],"version": "1.0"}.
            request.ContentString = "{\"method\": \"getApplicationList\"," +
                    $"\"id\": {currentId}," +
                    "\"params\": []," +
                    "\"version\": \"1.0\"}";

            HttpClientResponse response;
            try
            {
                // Connection failures surface as exceptions here. They are caught so the caller
                // gets null and a message instead of an exception.
                response = this._httpClient.Dispatch(request);
            }
            catch (Exception e)
            {
                returnMsg = $"{AppName}: Error dispatching request: {e.Message}";
                ErrorLog.Warn(returnMsg);
                return null;
            }

            // Only status 200 is parsed. Any other status is reported with the request body
            // included in the message.
            if (response.Code == 200)
            {
                string errCode;
                string errDesc;
                // A 200 reply can still carry an error object, so the body is checked for one
                // before it is treated as an app list.
                if (TestForError(response.ContentString,out errCode,out errDesc))
                {
                    returnMsg = $"{AppName}: GetAppList Failed. Error Code: {errCode}. Description: {errDesc}";
                    ErrorLog.Error(returnMsg);
                }
                else
                {
                    //Response OK.
                    try
                    {
                        var settings = new JsonSerializerSettings();
                        // Extra JSON members in the reply are ignored rather than failing
                        // deserialisation.
                        settings.MissingMemberHandling = MissingMemberHandling.Ignore;
                        var res = JsonConvert.DeserializeObject<GetAppsResponse>(response.ContentString, settings);
                        // A reply whose id differs from currentId is rejected, so another
                        // request's reply is never returned as this one's result. For example,
                        // request 7 answered with id 6 gives null.
                        if (res.id == currentId)
                        {
                            returnMsg = "Success getting App List";
                            return res;
                        }
                        
                        returnMsg = $"{AppName}: GetAppList response ID doesnt match request ID";
                        ErrorLog.Error(returnMsg);
                    }
                    catch (Exception e)
                    {
                        // Malformed JSON lands here. So does a body that deserialises to null,
                        // because reading res.id on it throws.
                        returnMsg = $"{AppName}: Error deserialising response: {e.Message}";
                        ErrorLog.Warn(returnMsg);
                        return null;
                    }
                }
            }
            else
            {
                returnMsg = $"{AppName}: Failed to get App List. Request contentString = {request.ContentString}";
                ErrorLog.Error(returnMsg);
            }

            // Reached after a reported error, an id mismatch or a non-200 status. returnMsg has
            // already been set on each of those paths.
            return null;
        }

        /// <summary>
        /// Asks the television to open the app at appUri, using the same request and reply path as
        /// GetAppList. Returns true only when the reply carries no error and its id matches the
        /// request.
        /// </summary>
        public bool SetActiveApp(string appUri, out string returnMsg)
        {
            const string endPoint = "appControl";
            var currentId = _id = GetNextId(_id);

            this._httpClient.Dispose();
            this._httpClient = new HttpClient();

            this._httpClient.UserAgent = "ZenvatixMSM/1.0";
            var request = new HttpClientRequest();
            request.Url = new UrlParser(GetUrl(endPoint));
            request.RequestType = RequestType.Post;
            request.Header.AddHeader(new HttpHeader("X-Auth-PSK", this._psk));
            request.ContentString = "{\"method\": \"setActiveApp\"," +
                    $"\"id\": {currentId}," +
                    $"\"params\": [{{\"uri\": {JsonConvert.ToString(appUri)}}}]," +
                    "\"version\": \"1.0\"}";

            HttpClientResponse response;
            try
            {
                response = this._httpClient.Dispatch(request);
            }
            catch (Exception e)
            {
                returnMsg = $"{AppName}: Error dispatching request: {e.Message}";
                ErrorLog.Warn(returnMsg);
                return false;
            }

            if (response.Code == 200)
            {
                string errCode;
                string errDesc;
                if (TestForError(response.ContentString, out errCode, out errDesc))
                {
                    returnMsg = $"{AppName}: SetActiveApp Failed. Error Code: {errCode}. Description: {errDesc}";
                    ErrorLog.Error(returnMsg);
                    return false;
                }
                else
                {
                    //Response OK.
                    try
                    {
                        var settings = new JsonSerializerSettings();
                        settings.MissingMemberHandling = MissingMemberHandling.Ignore;
                        var res = JsonConvert.DeserializeObject<SetActiveAppResponse>(response.ContentString, settings);
                        // Only the reply id is checked. No other content of the reply decides
                        // success.
                        if (res.id == currentId)
                        {
                            returnMsg = "Success Setting App";
                            return true;
                        }

                        returnMsg = $"{AppName}: SetActiveApp response ID doesnt match request ID";
                        ErrorLog.Error(returnMsg);
                    }
                    catch (Exception e)
                    {
                        returnMsg = $"{AppName}: Error deserialising response: {e.Message}";
                        ErrorLog.Warn(returnMsg);
                    }
                }
            }
            else
            {
                returnMsg = $"{AppName}: Failed to set app. Request contentString = {request.ContentString}";
                ErrorLog.Error(returnMsg);
            }

            return false;

        }

        /// <summary>
        /// Sends terminateApps with empty params. Success means an error-free 200 reply whose id
        /// matches the request.
        /// </summary>
        public bool TerminateApps(out string returnMsg)
        {
            const string endPoint = "appControl";
            var currentId = _id = GetNextId(_id);

            this._httpClient.Dispose();
            this._httpClient = new HttpClient();

            this._httpClient.UserAgent = "ZenvatixMSM/1.0";
            var request = new HttpClientRequest();
            request.Url = new UrlParser(GetUrl(endPoint));
            request.RequestType = RequestType.Post;
            request.Header.AddHeader(new HttpHeader("X-Auth-PSK", this._psk));
            request.ContentString = "{\"method\": \"terminateApps\"," +
                    $"\"id\": {currentId}," +
                    "\"params\": []," +
                    "\"version\": \"1.0\"}";

            HttpClientResponse response;
            try
            {
                response = this._httpClient.Dispatch(request);
            }
            catch (Exception e)
            {
                returnMsg = $"{AppName}: Error dispatching request: {e.Message}";
                ErrorLog.Warn(returnMsg);
                return false;
            }

            if (response.Code == 200)
            {
                string errCode;
                string errDesc;
                if (TestForError(response.ContentString, out errCode, out errDesc))
                {
                    returnMsg = $"{AppName}: TerminateApps Failed. Error Code: {errCode}. Description: {errDesc}";
                    ErrorLog.Error(returnMsg);
                    return false;
                }
                else
                {
                    //Response OK.
                    try
                    {
                        var settings = new JsonSerializerSettings();
                        settings.MissingMemberHandling = MissingMemberHandling.Ignore;
                        var res = JsonConvert.DeserializeObject<TerminateAppsResponse>(response.ContentString, settings);
                        if (res.id == currentId)
                        {
                            returnMsg = "Success Terminating Apps";
                            return true;
                        }

                        returnMsg = $"{AppName}: TerminateApps response ID doesnt match request ID";
                        ErrorLog.Error(returnMsg);
                    }
                    catch (Exception e)
                    {
                        returnMsg = $"{AppName}: Error deserialising response: {e.Message}";
                        ErrorLog.Warn(returnMsg);
                    }
                }
            }
            else
            {
                returnMsg = $"{AppName}: Failed to Terminate Apps. Request contentString = {request.ContentString}";
                ErrorLog.Error(returnMsg);
            }

            return false;

        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Returns true when the body is null or contains the quoted token "error" anywhere.
        /// Detection is a plain substring search, so a body whose values contain that quoted word
        /// is also treated as an error.
        /// </summary>
        public bool TestForError(string content, out string errCode, out string errDesc)
        {
            if (content == null)
            {
                // A null body counts as an error with code "0", so callers never try to
                // deserialise it.
                errCode = "0";
                errDesc = "Response error - content is null!";
                return true;
            }

            errCode = "0";
            errDesc = "";
            if (content.Contains("\"error\""))
            {
                //Process as an error response.
                try
                {
                    CrestronConsole.PrintLine(content);
                    var settings = new JsonSerializerSettings();
                    settings.MissingMemberHandling = MissingMemberHandling.Ignore;
                    ErrorResponse errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(content, settings);
                    // The error array is read by position. For {"error": [5, "text"]}, errCode
                    // becomes "5" and errDesc becomes "text". A missing error member or an array
                    // with fewer than two items throws into the catch.
                    errCode = errorResponse.error[0].ToString();
                    errDesc = errorResponse.error[1].ToString();

                    
                }
                catch (Exception ex)
                {
                    // A parse failure still returns true. errCode stays "0" unless item 0 was read
                    // before the failure, and errDesc stays empty.
                    ErrorLog.Warn($"{AppName}: Error deserialising Error response: {ex.Message}");
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns id + 1 for ids from 1 to Int32.MaxValue - 1 and restarts at 1 otherwise, so ids
        /// stay positive and never overflow. For example, 0 gives 1, 6 gives 7 and Int32.MaxValue
        /// gives 1.
        /// </summary>
        private int GetNextId(int id)
        {
            if (id < Int32.MaxValue && id > 0)
            {
                id++;
                return id;
            }
            return 1;
        }

        /// <summary>
        /// Prints only the first inner list of result. apps must be non-null and have at least one
        /// inner list, or the indexing throws.
        /// </summary>
        public void PrintApps(GetAppsResponse apps)
        {
            foreach (Application app in apps.result[0])
            {

                CrestronConsole.PrintLine("Title: " + app.title);
                CrestronConsole.PrintLine("uri: " + app.uri);
                CrestronConsole.PrintLine("Icon: " + app.icon);
            }
        }
        #endregion
    }
}
