/*
 * Plain data holder for an update-check result: two strings and an error flag.
 */
namespace Valbedor.BLE
{
    public class UpdateCheckModel
    {
        public string Main { get; set; }
        public string Net { get; set; }
        public bool IsError { get; set; }
    }
}
