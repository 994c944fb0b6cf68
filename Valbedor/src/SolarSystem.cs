/*
 * Holds the state of one star system: each faction's pooled ship count and average hit frequency,
 * a build rate and owner, and a Board whose extra hidden cells are chosen by the system name.
 * initializeBoard builds the board, fixes the entry and start hexes and places gates toward linked
 * systems; the LeftSystem and RightSystem setters also build gates, on whatever board exists at
 * that moment. addShips and the three-argument removeShips keep each hit frequency a ship-weighted
 * average as ships arrive and leave.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Valbedor
{
    public class SolarSystem
    {
        private Boolean active;
        private int pNumShips;
        private double pHitFreq;
        private int eNumShips;
        private double eHitFreq;
        private int buildRate;
        private ValbedorFaction faction;
        private String name;
        private SolarSystem leftSystem;
        private SolarSystem rightSystem;
        private Gate leftGate;
        private Gate rightGate;
        private Hex playerEntry, enemyEntry;
        private Hex playerStart,enemyStart;
        /// <summary>
        /// Replaced whole by each initializeBoard call, so Hex references taken from an earlier
        /// board no longer belong to it.
        /// </summary>
        public Board board;

        public SolarSystem(int pships, int eships, double phitrate, double ehitrate,int rate,
            String sysname, ValbedorFaction fac)
        {
            pNumShips = pships;
            eNumShips = eships;
            pHitFreq = phitrate;
            eHitFreq = ehitrate;
            buildRate = rate;
            name = sysname;
            faction = fac;
            // leftSystem and rightSystem are still null here, so this first build makes no gates;
            // they appear when the link setters run.
            initializeBoard();
        }
        public void initializeBoard()
        {
            // A 10 × 20 grid drawn from (128, 106) with 72 × 62 hexes; Board itself already hides
            // the corners and a fixed block.
            board = new Board(10, 20, 128, 106, 72, 62);
            // Names not listed keep only the hidden cells set by Board.
            if (name == "Valbedor")
            {
                board.Hexes[6, 8].Invisible = true;
                board.Hexes[6, 10].Invisible = true;
                board.Hexes[3, 8].Invisible = true;
                board.Hexes[3, 10].Invisible = true;

                board.Hexes[4, 0].Invisible = true;
                board.Hexes[5, 0].Invisible = true;

                board.Hexes[4, 19].Invisible = true;
                board.Hexes[5, 18].Invisible = true;
                board.Hexes[4, 18].Invisible = true;
                board.Hexes[3, 19].Invisible = true;
                board.Hexes[5, 19].Invisible = true;
            }
            else if (name == "Verutum")
            {
                board.Hexes[5, 7].Invisible = true;
                board.Hexes[6, 6].Invisible = true;
                board.Hexes[6, 5].Invisible = true;
                board.Hexes[7, 4].Invisible = true;

                board.Hexes[5, 11].Invisible = true;
                board.Hexes[6, 12].Invisible = true;
                board.Hexes[6, 13].Invisible = true;
                board.Hexes[7, 14].Invisible = true;

            }
            else if (name == "Aegis")
            {
                board.Hexes[3, 11].Invisible = true;
                board.Hexes[3, 12].Invisible = true;
                board.Hexes[2, 13].Invisible = true;
                board.Hexes[2, 14].Invisible = true;

                board.Hexes[3, 7].Invisible = true;
                board.Hexes[3, 6].Invisible = true;
                board.Hexes[2, 5].Invisible = true;
                board.Hexes[2, 4].Invisible = true;
            }
            else if (name == "Azrael")
            {
                board.Hexes[3, 15].Invisible = true;
                board.Hexes[3, 14].Invisible = true;
                board.Hexes[2, 13].Invisible = true;
                board.Hexes[2, 12].Invisible = true;
                board.Hexes[2, 10].Invisible = true;
                board.Hexes[2, 8].Invisible = true;
                board.Hexes[2, 6].Invisible = true;
                board.Hexes[2, 5].Invisible = true;
                board.Hexes[3, 4].Invisible = true;
                board.Hexes[3, 3].Invisible = true;

                board.Hexes[6, 4].Invisible = true;
                board.Hexes[6, 5].Invisible = true;
                board.Hexes[7, 6].Invisible = true;
                board.Hexes[7, 7].Invisible = true;
                board.Hexes[7, 9].Invisible = true;
                board.Hexes[7, 11].Invisible = true;
                board.Hexes[7, 13].Invisible = true;
                board.Hexes[7, 14].Invisible = true;
                board.Hexes[6, 15].Invisible = true;
                board.Hexes[6, 16].Invisible = true;
            }
            else if (name == "Raguel")
            {
                board.Hexes[5, 3].Invisible = true;
                board.Hexes[6, 4].Invisible = true;
                board.Hexes[6, 5].Invisible = true;
                board.Hexes[7, 6].Invisible = true;
                board.Hexes[7, 8].Invisible = true;
                board.Hexes[7, 10].Invisible = true;
                board.Hexes[7, 12].Invisible = true;
                board.Hexes[6, 13].Invisible = true;
                board.Hexes[6, 14].Invisible = true;
                board.Hexes[5, 15].Invisible = true;
                board.Hexes[3, 16].Invisible = true;
                board.Hexes[2, 15].Invisible = true;
                board.Hexes[2, 14].Invisible = true;
                board.Hexes[1, 13].Invisible = true;
                board.Hexes[1, 11].Invisible = true;
                board.Hexes[1, 9].Invisible = true;
                board.Hexes[1, 7].Invisible = true;
                board.Hexes[2, 6].Invisible = true;
                board.Hexes[2, 5].Invisible = true;
                board.Hexes[3, 4].Invisible = true;
            }
            else if (name == "Sheol")
            {
                board.Hexes[2, 10].Invisible = true;
                board.Hexes[1, 9].Invisible = true;
                board.Hexes[2, 12].Invisible = true;
                board.Hexes[1, 13].Invisible = true;
                board.Hexes[1, 12].Invisible = true;
                board.Hexes[1, 10].Invisible = true;
                board.Hexes[1, 11].Invisible = true;
            }
            else if (name == "Eden")
            {
                board.Hexes[8, 6].Invisible = true;
                board.Hexes[7, 7].Invisible = true;
                board.Hexes[7, 9].Invisible = true;
                board.Hexes[8, 10].Invisible = true;
                board.Hexes[8, 9].Invisible = true;
                board.Hexes[8, 7].Invisible = true;
                board.Hexes[8, 8].Invisible = true;
            }
            // Each entry hex touches its gate hex: [9, 10] neighbours the right gate at [9, 9],
            // and [0, 9] neighbours the left gate at [0, 10].
            playerEntry = board.Hexes[9, 10];
            enemyEntry = board.Hexes[0, 9];
            playerStart = board.Hexes[6, 9];
            enemyStart = board.Hexes[2, 9]; 
            // True only when initializeBoard runs again after the links were set; the new board
            // then gets fresh gates.
            if (rightSystem != null)
            {
                rightGate = new Gate(rightSystem, ValbedorFaction.Player);
                rightGate.MyHex = board.Hexes[9,9];
            }
            if (leftSystem != null)
            {
                leftGate = new Gate(leftSystem, ValbedorFaction.Enemy);
                leftGate.MyHex = board.Hexes[0, 10];
            }
        }
        /// <summary>
        /// Example: 10 player ships at 0.5 plus 30 arriving at 0.3 give (5 + 9) / 40 = 0.35. The
        /// early return for zero ships avoids 0 / 0 when the pool is empty.
        /// </summary>
        public void addShips(ValbedorFaction fac, int num, double hitFreq)
        {
            if (num == 0)
            {
                return;
            }
            //Hit Frequency in this system begins as the occupying's hitfrequency
            //Each time another fleet arrives it is averaged proportionally to the number of ships
            if (fac == ValbedorFaction.Player)
            {
                pHitFreq = (pHitFreq * pNumShips + hitFreq * num) / (pNumShips + num);
                pNumShips += num;
            }
            else
            {
                eHitFreq = (eHitFreq * eNumShips + hitFreq * num) / (eNumShips + num);
                eNumShips += num;
            }
        }
        //Removes ships from a defending fleet
        public void removeShips(ValbedorFaction fac, int num,double hitFreq)
        {
            if (fac == ValbedorFaction.Player)
            {
                //subtract the players ships
                pNumShips -= num;
                //check for a division by zero error
                if (pNumShips == 0)
                {
                    pHitFreq = 0;
                    return;
                }
                //The new hit frequency after the battle is proportional to the number of ships lost
                pHitFreq += ((double)num)/pNumShips * (pHitFreq - hitFreq);
                return;
            }
            else
            {
                //same for enemy
                eNumShips -= num;
                //check for zero error
                if (eNumShips == 0)
                {
                    eHitFreq = 0;
                    return;
                }
                eHitFreq += ((double)num) / eNumShips * (eHitFreq - hitFreq);
            }
        }

        //completely removes a faction from a system
        public void removeShips(ValbedorFaction fac)
        {
            if (fac == ValbedorFaction.Player)
            {
                pNumShips = 0;
                pHitFreq = 0;
            }
            else
            {
                eNumShips = 0;
                eHitFreq = 0;
            }
        }
        //Getter and Setters follow
        public Hex PlayerStartingPoint
        {
            get { return playerStart; }
        }
        public Hex EnemyStartingPoint
        {
            get { return enemyStart; }
        }
        public Hex PlayerEntryPoint
        {
            get { return playerEntry; }
        }
        public Hex EnemyEntryPoint
        {
            get { return enemyEntry; }
        }
        public double PHitFreq
        {
            get { return pHitFreq; }
            set { pHitFreq = value; }
        }
        public double EHitFreq
        {
            get { return eHitFreq; }
            set { eHitFreq = value; }
        }

        public Gate LeftGate
        {
            get {return leftGate;}
        }
        public Gate RightGate
        {
            get { return rightGate; }
        }

        public SolarSystem LeftSystem
        {
            get { return leftSystem; }
            // Each assignment builds a new Enemy-faction gate at [0, 10] on the current board,
            // overwriting that hex's MyGate.
            set { leftSystem = value;
            leftGate = new Gate(leftSystem, ValbedorFaction.Enemy);
                leftGate.MyHex = board.Hexes[0,10];
            }
        }
        public SolarSystem RightSystem
        {
            get { return rightSystem; }
            // Each assignment builds a new Player-faction gate at [9, 9] on the current board,
            // overwriting that hex's MyGate.
            set { rightSystem = value;
            rightGate = new Gate(rightSystem, ValbedorFaction.Player);
            rightGate.MyHex = board.Hexes[9,9];
            }
        }

        public ValbedorFaction Faction
        {
            get { return faction; }
            set { faction = value; }
        }
        public Boolean Active
        {
            get { return active; }
            set { active = value; }
        }
        public int PNumShips
        {
            get { return pNumShips; }
            set { pNumShips = value; }
        }
        public int ENumShips
        {
            get { return eNumShips; }
            set { eNumShips = value; }
        }
        public int BuildRate
        {
            get { return buildRate; }
            set { buildRate = value; }
        }
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
