/*
 * Empty settings class with only a parameterless constructor.
 */
namespace Valbedor.BLE
{
	public class DeviceSettings
	{
		public DeviceSettings()
		{
		}
	}
}
