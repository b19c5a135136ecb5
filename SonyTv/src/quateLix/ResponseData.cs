namespace quateLix
{
    /// <summary>
    /// One record of a licence-service reply; the checker needs only that at least one is there.
    /// </summary>
    internal sealed class ResponseData
    {
    }
}
