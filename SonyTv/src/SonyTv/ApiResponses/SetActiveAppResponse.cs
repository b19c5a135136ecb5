/*
 * Holds the numeric id of the TV's reply to setting the active app.
 */
namespace SonyTv.ApiResponses
{
    public class SetActiveAppResponse
    {
        public int id { get; set; }
    }
}
