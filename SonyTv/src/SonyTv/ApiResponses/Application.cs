/*
 * Holds one installed app's title, uri and icon as read from JSON.
 */
namespace SonyTv.ApiResponses
{
    public class Application
    {
        public string title { get; set; }
        public string uri { get; set; }
        public string icon { get; set; }
    }
}
