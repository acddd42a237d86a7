namespace dorrono.unity.Request.Constraints
{
    /// <summary>
    /// Receives the response body chunk by chunk; GetContent is called once when it is complete.
    /// </summary>
    public interface IResponseContentHandler
    {
        void AddBytes(byte[] bytes, int length, Request req);

        string GetContent();
    }
}
