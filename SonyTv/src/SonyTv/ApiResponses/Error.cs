/*
 * Holds an error's numeric code and its text description.
 */
namespace SonyTv.ApiResponses
{
    public class Error
    {
        public int ErrCode { get; set; }
        public string ErrDesc { get; set; }
    }
}
