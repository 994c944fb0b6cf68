/*
 * Plain pair of settable strings, Number and Source, with no logic.
 */
namespace Valbedor.BLE
{
    public class SourceItemModel
    {
        public string Number { get; set; }
        public string Source { get; set; }
    }
}
