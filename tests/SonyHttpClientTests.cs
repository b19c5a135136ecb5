/*
 * Checks how TestForError reads a reply body. An error array yields its code and text, an empty
 * array yields "0" and "", a result reply is no error, and null content is an error with its own
 * description.
 */
using Xunit;
using Zenvatix.SimplSharp.Sony;

public class SonyHttpClientTests
{
    [Theory]
    [InlineData("{\"error\":[7,\"Illegal State\"],\"id\":1}", true, "7", "Illegal State")]
    [InlineData("{\"error\":[],\"id\":1}", true, "0", "")]
    [InlineData("{\"result\":[],\"id\":1}", false, "0", "")]
    [InlineData(null, true, "0", "Response error - content is null!")]
    public void TestForErrorReadsTheErrorReply(string content, bool isError, string code, string description)
    {
        var client = new SonyHttpClient("127.0.0.1", 80, "key");

        Assert.Equal(isError, client.TestForError(content, out var errCode, out var errDesc));
        Assert.Equal(code, errCode);
        Assert.Equal(description, errDesc);
    }
}
