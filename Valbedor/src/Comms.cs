using System;

namespace Valbedor
{
    /// <summary>
    /// One line of the development log: what was sent or received, and when.
    /// </summary>
    public class Comms
    {
        public string Command { get; set; }
        public string SendReceive { get; set; }
        public DateTime DateTimeNow { get; set; }
    }
}
