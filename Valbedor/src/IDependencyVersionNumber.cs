/*
 * Declares a platform service that returns the app's version and build strings.
 */
namespace Valbedor
{
    public interface IDependencyVersionNumber
    {
        string GetVersionNumber();
        string GetBuildNumber();
    }
}
