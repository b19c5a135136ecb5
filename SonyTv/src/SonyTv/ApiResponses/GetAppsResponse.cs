/*
 * Holds an app-list reply: nested lists of apps plus the request id sent back.
 */
using System.Collections.Generic;

namespace SonyTv.ApiResponses
{
    public class GetAppsResponse
    {
        public List<List<Application>> result { get; set; }
        public int id { get; set; }

    }
}
