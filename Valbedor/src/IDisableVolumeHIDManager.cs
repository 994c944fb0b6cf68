/*
 * Declares platform calls that hide and show the volume indicator.
 */
namespace Valbedor
{
    public interface IDisableVolumeHIDManager
    {
		void HideVolumeHID();
		void ShowVolumeHID();
    }
}
