using System.Collections.Generic;

using System.Linq;

namespace Valbedor
{
    /// <summary>
    /// A fleet holding one hex on the map; it keeps that hex's Occupant pointing back at itself
    /// whenever it moves or merges.
    /// </summary>
    public class Fleet
    {
        private int numShips;
        private double hitFreq;
        private double avgKillCount;
        private double firstStrikeKillCount;
        private double lastStrikeKillCount;

        private Hex currentHex;

        private ValbedorFaction faction;

        private bool moved;
        private bool splitFleetThisTurn;
        private int turnsTilBoost = 10;

        public Fleet(int num, double freq, Hex startHex, ValbedorFaction fac)
        {
            numShips = num;
            hitFreq = freq;
            currentHex = startHex;
            startHex.Occupant = this;
            faction = fac;

            calcAvgKillCounts();
        }

        public Battle moveTo(Hex hex)
        {
            // If there is a fleet on the hex when a move attempt is made, either make a battle or merge the fleets.
            if (hex.Occupant != null)
            {
                // If the fleet that is on the hex is an allied fleet, merge the fleets.
                if (hex.Occupant.Faction == faction)
                {
                    // If a fleet that has already moved merges with another fleet, that fleet's boost timer will reset.
                    // (Thus tryin to snowball by moving forces around to build control units will not work.)
                    if (moved)
                    {
                        turnsTilBoost = 10;
                    }

                    // Remove the fleet from the proper fleets list.
                    if (faction == ValbedorFaction.Enemy)
                    {
                        // The absorbed occupant is dropped from its faction's list before its hex
                        // is taken over, so the merged fleet is the one left tracked.
                        ValbedorGame.eFleets.Remove(hex.Occupant);
                    }
                    else
                    {
                        ValbedorGame.pFleets.Remove(hex.Occupant);
                    }

                    // Take the time till boost of the higher turn count
                    if (hex.Occupant.TurnsTilBoost > turnsTilBoost)
                    {
                        turnsTilBoost = hex.Occupant.TurnsTilBoost;
                    }

                    // Average the attack values.
                    hitFreq = (hex.Occupant.HitFreq * hex.Occupant.numShips + hitFreq * numShips) / (hex.Occupant.NumShips + numShips);

                    // Add the numbers of ships
                    numShips += hex.Occupant.NumShips;

                    // Set properties
                    moved = true;
                    splitFleetThisTurn = true;

                    // Clear the old hex first so that no hex points at this fleet once it has
                    // left.
                    currentHex.Occupant = null;
                    currentHex = hex;
                    currentHex.Occupant = this;

                    calcAvgKillCounts();
                }
                else
                {
                    // Starting a battle leaves the fleet on its own hex and resets its boost
                    // countdown.
                    moved = false;
                    turnsTilBoost = 10;
                    if (faction == ValbedorFaction.Player)
                    {
                        // The player's fleet always goes in the first Battle slot, whichever side
                        // made the move.
                        return new Battle(this, hex.Occupant, faction);
                    }
                    return new Battle(hex.Occupant, this, faction);
                }
            }
            // If there isn't a fleet on the hex, move normally.
            else
            {
                // If a fleet that has already moved moves again, reset that fleet's boost timer to 10.
                if (moved)
                {
                    turnsTilBoost = 10;
                }

                moved = true;
                splitFleetThisTurn = true;
                currentHex.Occupant = null;
                currentHex = hex;
                hex.Occupant = this;
            }
            return null;
        }


        public void calcAvgKillCounts()
        {
            // The average kill count is the amount of ships this ship expects to kill on a given strike.
            if (numShips <= 100)
            {
                avgKillCount = hitFreq * numShips;
            }
            // Exactly 100 ships passes both checks, and both give the same value, hitFreq * 100.
            if (numShips >= 100)
            {
                avgKillCount = hitFreq * 100;
                // Ships past the first 100 strike at a tenth of the hit frequency, e.g. hitFreq
                // 0.5 with 150 ships gives 50 + 2.5 = 52.5.
                avgKillCount += (hitFreq * .1) * (numShips - 100);
            }

            // The last strike kill count is similar, except with a 10% hit frequency.
            lastStrikeKillCount = hitFreq * .1 * numShips;

            // The first strike kill count is similar except x2, except not if the group is bigger than 20.
            if (numShips >= 20)
            {
                // First strike is capped at 20 ships, e.g. hitFreq 0.5 with 50 ships gives 20.
                firstStrikeKillCount = 2 * hitFreq * 20;
            }
            else
            {
                firstStrikeKillCount = 2 * hitFreq * numShips;
            }
        }


        public bool SplitThisTurn
        {
            get { return splitFleetThisTurn; }
            set { splitFleetThisTurn = value; }
        }
        public int TurnsTilBoost
        {
            get { return turnsTilBoost; }
            // Clamped so the countdown never goes below zero.
            set { turnsTilBoost = value; if (turnsTilBoost < 0) { turnsTilBoost = 0; } }
        }
        public double AverageKillCount
        {
            get { return avgKillCount; }
            set { avgKillCount = value; }
        }
        public double LastStrikeKillCount
        {
            get { return lastStrikeKillCount; }
            set { lastStrikeKillCount = value; }
        }
        public double FirstStrikeKillCount
        {
            get { return firstStrikeKillCount; }
            set { firstStrikeKillCount = value; }
        }
        public int NumShips
        {
            get { return numShips; }
            set { numShips = value; }
        }
        public double HitFreq
        {
            get { return hitFreq; }
            set { hitFreq = value; }
        }
        public bool Moved
        {
            get { return moved; }
            // Setting Moved also sets the split flag to the same value.
            set { moved = value; splitFleetThisTurn = value; }
        }
        public ValbedorFaction Faction
        {
            get { return faction; }
            set { faction = value; }
        }
        public Hex CurrentHex
        {
            get { return currentHex; }
            set { currentHex = value; }
        }
    }
}
