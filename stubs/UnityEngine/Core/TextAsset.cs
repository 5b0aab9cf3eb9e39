// Stand-in for the Unity engine: UnityEngine.TextAsset (text or bytes of a file under Resources).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] _bytes = new byte[0];
        string _text;

        public TextAsset() { }
        public TextAsset(string text) { _text = text ?? ""; _bytes = Encoding.UTF8.GetBytes(_text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes ?? new byte[0]; }

        public string text
        {
            get
            {
                if (_text == null)
                {
                    int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                    _text = Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
                }
                return _text;
            }
        }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return text; }
    }
}
