// Stand-in for Android.Net.Uri (Mono.Android, not served here).
namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;
        /// <summary>
        /// Unlike Android's, this stub returns the part still percent-encoded.
        /// </summary>
        public string SchemeSpecificPart => text.Substring(text.IndexOf(':') + 1);
        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri other && other.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }
}
