using System.Net;
using System.Net.Http;

namespace IxdeTia
{
    /// <summary>
    /// HTTP handler that asks for compressed answers and unpacks gzip and deflate bodies.
    /// </summary>
    public class HttpGZipClientHandler : HttpClientHandler
    {
        public HttpGZipClientHandler()
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        }
    }
}
