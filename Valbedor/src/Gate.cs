/*
 * Links a hex on one system's board to a destination SolarSystem for a faction; setting MyHex also
 * stores the gate on that Hex, which makes the hex refuse fleets through Hex.OpenForFleet.
 */
namespace Valbedor
{
    public class Gate
    {
        private const int interval = 0;
        private ValbedorFaction faction;
        private SolarSystem destination;
        private int waitLeft;
        private Hex myHex;
        public Gate(SolarSystem dest, ValbedorFaction fac)
        {
            destination = dest;
            faction = fac;
        }
        public ValbedorFaction Faction
        {
            get { return faction; }
        }
        public int Interval
        {
            get {return interval;}
        }
        public Hex MyHex
        {
            get { return myHex; }
            // Writes the back-reference into the new hex, so the value must not be null; a
            // previous hex keeps its MyGate.
            set 
            { 
                myHex = value;
                myHex.MyGate = this;
            }
        }
        public int WaitLeft
        {
            get { return waitLeft; }
            // Negative values are stored as 0.
            set 
            { 
                waitLeft = value;
                if (waitLeft < 0)
                {
                    waitLeft = 0;
                }
            }
        }
        public SolarSystem Destination
        {
            get { return destination; }
        }
    }
}
