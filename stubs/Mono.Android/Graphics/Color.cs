// Stand-in for Android.Graphics.Color (Mono.Android, not served here).
namespace Android.Graphics
{
    public struct Color
    {
        public byte R, G, B, A;
        public Color(int r, int g, int b, int a = 255) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
    }
}
