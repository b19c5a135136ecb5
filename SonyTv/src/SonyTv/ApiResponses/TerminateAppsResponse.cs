/*
 * Holds the numeric id of the TV's reply to terminating apps.
 */
namespace SonyTv.ApiResponses
{
    public class TerminateAppsResponse
    {
        public int id { get; set; }
    }
}
