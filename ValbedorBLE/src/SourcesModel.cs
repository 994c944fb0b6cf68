namespace Valbedor.BLE
{
    /// <summary>
    /// Holds six strings fixed when it is built. All fields are private; the overview reads them
    /// through the read-only properties.
    /// </summary>
    public class SourcesModel
    {
        string number;
        string source;
        string input;
        string legend;
        string ctype;
        string address;

        public SourcesModel(string Number, string Source, string Input, string Legend, string CType, string Address)
        {
            number = Number;
            source = Source;
            input = Input;
            legend = Legend;
            ctype = CType;
            address = Address;
        }

        public string Source => source;
        public string Input => input;
        public string Legend => legend;
        public string CType => ctype;
        public string Address => address;
    }
}
