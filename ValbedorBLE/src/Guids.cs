/*
 * Holds the three UUID strings Base parses for scan filtering, service lookup and characteristic
 * lookup.
 */
using System;

namespace Valbedor.BLE
{
    public static class Guids
    {
        public static readonly String GUID_Discovery = "bc2f4cc6-aaef-4351-9034-d66268656c75";
        public static readonly String GUID_Service = "bc2f4cc6-aaef-4351-9034-d66268e328f0";
        public static readonly String GUID_Characteristic = "06d1e5e7-79ad-4a71-8faa-373789f7d93c";
    }
}
