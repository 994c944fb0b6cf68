/*
 * Declares a platform service that returns the device's name as a string.
 */
namespace Valbedor
{
    public interface IDependencyDeviceName
    {
        string GetDeviceName();
    }
}
