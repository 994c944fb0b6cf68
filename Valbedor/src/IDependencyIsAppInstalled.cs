/*
 * Declares platform checks for whether two apps are installed, plus opening one.
 */
namespace Valbedor
{
    public interface IDependencyIsAppInstalled
    {
        bool IsSpotifyAppInstalled();
        bool IsRoonAppInstalled();
        void OpenRoon();
    }
}
