// Stand-in for BestHTTP's HTTPResponse: status, headers (content headers too), the body, or with streaming
// the fragments that arrived since the last GetStreamedFragments call.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        readonly Dictionary<string, string[]> headers = new Dictionary<string, string[]>();
        List<byte[]> fragments;

        internal HTTPResponse(HttpResponseMessage message)
        {
            StatusCode = (int)message.StatusCode;
            Message = message.ReasonPhrase;
            foreach (var header in message.Headers.Concat(message.Content.Headers))
                headers[header.Key.ToLowerInvariant()] = header.Value.ToArray();
        }

        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
        public byte[] Data { get; internal set; }
        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
        public bool IsStreamingFinished { get; internal set; }

        public string GetFirstHeaderValue(string name)
        {
            string[] values;
            return headers.TryGetValue(name.ToLowerInvariant(), out values) && values.Length > 0 ? values[0] : null;
        }

        /// <summary>The fragments that arrived since the last call, or null when none did.</summary>
        public List<byte[]> GetStreamedFragments()
        {
            List<byte[]> result = fragments;
            fragments = null;
            return result;
        }

        internal void AddFragment(byte[] fragment)
        {
            if (fragments == null) fragments = new List<byte[]>();
            fragments.Add(fragment);
        }
    }
}
