/*
 * Hands a file to an outside audio player for playback.
 */
namespace ELTADEX.Abstract
{
    public interface ILaunchExternalAudioPlayerService
    {
        void LaunchExternalAudioPlayer(string fileToLaunch);
    }
}
