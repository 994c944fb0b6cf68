/*
 * Extends BaseModel with three string properties describing an update in progress.
 */
namespace Valbedor.BLE
{
    public class UpdatingModel : BaseModel
    {
        public string UpdateType { get; set; }
        public string UpdateVersion { get; set; }
        public string UpdateComplete { get; set; }
    }
}
