namespace Omega.Rest.RestUtil
{
    public class Error
    {
        // The HTTP status; 0 when the server can't be reached.
        public int Code;
        public string Message;
    }
}
