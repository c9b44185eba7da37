// Stand-in for Android.OS.Bundle (Mono.Android, not served here): saved state, none kept on this phone.
namespace Android.OS
{
    public class Bundle
    {
    }
}
