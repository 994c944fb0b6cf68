/*
 * Declares platform calls that switch the status bar between light and dark styles.
 */
namespace Valbedor
{
    public interface IStatusBarStyleManager
    {
        void SetLightTheme();
        void SetDarkTheme();
    }
}
