/*
 * Builds the grid of hexes for one map: it places each Hex on screen in a staggered layout, hides
 * the board's corners and a fixed block of cells by marking them Invisible, and gives each hex its
 * list of adjacent hexes. Rows indexed by j sit half a hex height apart, and odd rows are shifted
 * sideways by half the column spacing, so rows interleave into a honeycomb. Other code reads the
 * grid through Hexes and walks the neighbour lists, and SolarSystem hides further cells
 * afterwards.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Valbedor
{
    public class Board
    {
        private int sizeX;
        private int sizeY;
        private Hex[,] hexes;

        /// <summary>
        /// Requires sX of at least 6 and sY of at least 12, because the fixed cells hidden below go
        /// up to index [5, 11].
        /// </summary>
        public Board(int sX, int sY,float offsetX, float offsetY, int hexSizeX, int hexSizeY)
        {
            sizeX = sX;
            sizeY = sY;
            hexes = new Hex[sX, sY];
            for (int i = 0; i < sX; i++)
            {
                for (int j = 0; j < sY; j++)
                {
                    float xOffset = 0;
                    if (j % 2 != 0)
                    {
                        // hexSizeX / (4/3) is 0.75 × hexSizeX, half the 1.5 × hexSizeX column
                        // spacing; with 72-pixel hexes columns are 108 px apart and odd rows shift
                        // 54 px.
                        xOffset = hexSizeX / (4f / 3f);
                        hexes[i, j] = new Hex(i, j, offsetX + (xOffset) + (hexSizeX * i * (3f / 2f)), offsetY + (hexSizeY * j * (.5f)), hexSizeX, hexSizeY);
                    }
                    else
                    {
                        hexes[i, j] = new Hex(i, j, offsetX + (hexSizeX * i * (3f / 2f)), offsetY + (hexSizeY * j * (.5f)), hexSizeX, hexSizeY);
                    }
                    //Make it so the edges of the board don't render

                    if (i * 2 + j + 1 < 6)
                    {
                        hexes[i, j].Invisible = true;
                    }
                    if (i * 2 + (sY - j) + 1 < 6)
                    {
                        hexes[i, j].Invisible = true;
                    }
                    if ((sX - i) * 2 + j < 6)
                    {
                        hexes[i, j].Invisible = true;
                    }
                    if ((sX - i) * 2 + (sY - j) - 2 < 6)
                    {
                        hexes[i, j].Invisible = true;
                    }
                    
                }
            }
            //Let there be a last little area where ships wait
            hexes[4, 10].Invisible = true;
            hexes[5, 10].Invisible = true;
            hexes[4, 11].Invisible = true;
            hexes[4, 9].Invisible = true;
            hexes[4, 8].Invisible = true;
            hexes[4, 7].Invisible = true;
            hexes[5, 8].Invisible = true;

            //AssignNeighbors

            for (int i = 0; i < sX; i++)
            {
                for (int j = 0; j < sY; j++)
                {
                    // Neighbours go in a fixed order, on screen down, lower-left, upper-left, up,
                    // upper-right, lower-right, skipping any off the grid; an interior hex gets
                    // six and index k faces index k + 3. Invisible hexes are included.
                    List<Hex> neighbors = new List<Hex>();
                    if (j + 2 < sY)
                    {
                        neighbors.Add(hexes[i, j + 2]);
                    }
                    // Even rows sit half a column left of odd rows, so their diagonal neighbours
                    // lie in columns i − 1 and i, while odd rows use i and i + 1.
                    if (j % 2 == 0)
                    {
                        if (i - 1 >= 0 && j + 1 < sY)
                        {
                            neighbors.Add(hexes[i - 1, j + 1]);
                        }
                    }
                    else
                    {
                        if (j + 1 < sY)
                        {
                            neighbors.Add(hexes[i, j + 1]);
                        }
                    }
                    if (j % 2 == 0)
                    {
                        if (i - 1 >= 0 && j - 1 >= 0)
                        {
                            neighbors.Add(hexes[i - 1, j - 1]);
                        }
                    }
                    else
                    {
                        if (j - 1 >= 0)
                        {
                            neighbors.Add(hexes[i, j - 1]);
                        }
                    }
                    if (j - 2 >= 0)
                    {
                        neighbors.Add(hexes[i, j - 2]);
                    }
                    if (j % 2 == 0)
                    {
                        if (j - 1 >= 0)
                        {
                            neighbors.Add(hexes[i, j - 1]);
                        }
                    }
                    else
                    {
                        if (i + 1 < sX && j - 1 >= 0)
                        {
                            neighbors.Add(hexes[i + 1, j - 1]);
                        }
                    }

                    if (j % 2 == 0)
                    {
                        if (j + 1 < sY)
                        {
                            neighbors.Add(hexes[i, j + 1]);
                        }
                    }
                    else
                    {
                        if (i + 1 < sX && j + 1 < sY)
                        {
                            neighbors.Add(hexes[i + 1, j + 1]);
                        }
                    }
                    hexes[i, j].Neighbors = neighbors;
                }
            }
        }

        public Hex[,] Hexes
        {
            get { return hexes; }
        }

        public int SizeX
        {
            get { return sizeX; }
        }

        public int SizeY
        {
            get { return sizeY; }
        }
    }
}
