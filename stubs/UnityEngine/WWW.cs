// Stand-in for the Unity engine's WWW and WWWForm: they keep what they are given; nothing is downloaded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWW
    {
        public WWW(string url)
        {
            this.url = url;
        }

        public string url { get; private set; }
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        internal readonly Dictionary<string, byte[]> binaryData = new Dictionary<string, byte[]>();

        public void AddField(string fieldName, string value)
        {
            fields[fieldName] = value;
        }

        public void AddBinaryData(string fieldName, byte[] contents, string mimeType)
        {
            binaryData[fieldName] = contents;
        }
    }
}
