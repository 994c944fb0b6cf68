/*
 * One cell of a Board: it keeps its grid indices, screen position and drawing origin, its
 * neighbour list assigned by Board, and what sits on it, a Fleet occupant or a Gate. OpenForFleet
 * combines these, so a hex accepts a fleet only when empty, gate-free and visible.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;


namespace Valbedor
{
    public class Hex
    {
        private Vector2 position;
        private Vector2 origin;
        private int spaceX, spaceY;
        private List<Hex> neighbors;
        private Boolean invisible;
        private Fleet occupant;
        private Boolean mouseFocused;
        private Gate myGate;

        public Hex(int i, int j, float x,float y, int sizeX, int sizeY)
        {
            spaceX = i;
            spaceY = j;
            position = new Vector2(x,y);
            // Integer division: a 72 × 62 hex gets origin (36, 31).
            origin = new Vector2(sizeX / 2, sizeY / 2);
        }

        //go through the neighbors and choose the one closest to the position you give it
        public Hex closestNeighbor(Vector2 pos)
        {
            double minDist = 1000000000;
            Hex closest = neighbors[0];
            foreach (Hex hex in neighbors)
            {
                if (!hex.Invisible)
                {
                    if (Vector2.DistanceSquared(pos, hex.Position) < minDist)
                    {
                        minDist = Vector2.DistanceSquared(pos, hex.Position);
                        closest = hex;
                    }
                }
            }
            return closest;
        }
        public Boolean OpenForFleet
        {
            get { return (occupant == null && myGate == null && !invisible); }
        }
        public Gate MyGate
        {
            get { return myGate; }
            set { myGate = value; }
        }

        public Boolean MouseFocused
        {
            get { return mouseFocused; }
            set { mouseFocused = value; }
        }
        public Boolean Invisible
        {
            get { return invisible; }
            set { invisible = value; }
        }
        public List<Hex> Neighbors
        {
            get { return neighbors; }
            set { neighbors = value; }
        }
        public Vector2 Position
        {
           get { return position; }
        }
        public Vector2 Origin
        {
            get { return origin; }
        }
        public int SpaceX
        {
            get { return spaceX; }
        }
        public int SpaceY
        {
            get { return spaceY; }
        }
        public Fleet Occupant
        {
            get { return occupant; }
            set { occupant = value; }
        }
    }
}
