/*
 * Builds a random level layout at two resolutions. generate grows rooms from random seed cells on
 * a coarse grid (miniMap: -1 empty, 1 floor) until mapIsProper's floor target is met, then joins
 * each seed to the next with an L-shaped corridor. translate then turns every coarse cell into a
 * cellScale by cellScale tile of the fine grid (map), with a wall ring, openings between
 * neighbouring floor cells and removal of wall pillars, and putFurnitures draws extra pieces into
 * some corner floor tiles. Hotcraft reads each fine value as a bit mask of stacked blocks, so 7 is
 * a wall three blocks high, 1 a single low block, and 0 or -1 nothing. getMap and getSpawn read
 * what generate leaves, so they need a prior call.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

public class HotCraftGenerator
{
    /// <summary>
    /// Coarse grid indexed [x, y]: -1 is empty and 1 is floor; 3 marks corridor cells only while
    /// connectRooms runs.
    /// </summary>
    private int[,] miniMap;
    /// <summary>
    /// Number of the last room that covered each coarse cell, counted from 1 in seeding order;
    /// cells no room reached, including corridor cells, stay 0 because generate allocates a new
    /// zeroed array.
    /// </summary>
    public int[,] miniRoomMap;
    /// <summary>
    /// Seed cell {x, y} of each room in creation order: index i holds room i + 1, the list order
    /// fixes the corridor chain, and entry 0 is the spawn room.
    /// </summary>
    private List<int[]> roomDoor;

    /// <summary>
    /// Fine grid with cellScale times the coarse size on each axis, indexed [x, y].
    /// </summary>
    int[,] map;
    /// <summary>
    /// Chance that a coarse cell seeds a room on each seeding pass.
    /// </summary>
    float frequency = 0.10f;
    /// <summary>
    /// Chance that a coarse cell is tested for a corner piece in putFurnitures.
    /// </summary>
    float furnitureFrequency = 0.5f;
    int maxRoomSize = 3;

    /// <summary>
    /// Side length, in fine cells, of the tile each coarse cell becomes; with 5 a tile is a
    /// one-cell wall ring around a 3 by 3 interior whose middle offset is 2.
    /// </summary>
    private int cellScale = 5;
    
    public HotCraftGenerator(float newFrequency, int newMaxRoomSize)
    {
        frequency = newFrequency;
        // Room sizes are floor(Random.value * maxRoomSize), and the stored bound is one above the
        // argument, so the default argument 5 gives 6.
        maxRoomSize = 1 + newMaxRoomSize;
    }
    
    public void generate(int sizeX, int sizeY)
    {
        miniMap = new int[sizeX, sizeY];
        miniRoomMap = new int[sizeX, sizeY];
        roomDoor = new List<int[]>();
        
        
        map = new int[sizeX * cellScale, sizeY * cellScale];

        // Runs after both arrays are allocated and sets every coarse and fine cell to -1.
        clear(sizeX, sizeY);
        // Passes repeat until mapIsProper reports enough floor cells; rooms and seeds from earlier
        // passes are kept, so each pass only adds. The loop ends only if rooms get placed, so
        // frequency must be above zero.
        while (true)
        {
            // Seeds start at index 1, so row and column 0 become floor only when a room grows into
            // them.
            for (int y = 1; y < sizeY; y++)
            {
                for (int x = 1; x < sizeX; x++)
                {
                    if (Random.value < frequency)
                    {
                        // Example: maxRoomSize 6 and Random.value 0.42 give floor(2.52) = 2; a
                        // size of 0 places nothing and records no seed.
                        int roomSize = Mathf.FloorToInt(Random.value * maxRoomSize);
                        if (roomSize > 0)
                        {
                            // The seed is stored before putRoom so that roomDoor.Count is this
                            // room's 1-based number.
                            roomDoor.Add(new int[] { x, y });
                            putRoom(roomDoor.Count, x, y, roomSize);
                        }
                    }
                }
            }
            if (!mapIsProper()) break;
        }

        // Corridors need every seed, translate needs the final miniMap, and putFurnitures draws
        // over the tiles translate writes, so the three run in this order.
        connectRooms();

        translate();

        putFurnitures();
    }
    
    /// <summary>
    /// Sets the coarse rectangle from (fromX, fromY) up to but excluding (sizeX, sizeY) to -1, plus
    /// the matching fine rectangle scaled by cellScale; generate uses the defaults to clear
    /// everything.
    /// </summary>
    private void clear(int sizeX, int sizeY, int fromX = 0, int fromY = 0)
    {
        for (int x = fromX; x < sizeX; x++)
        {
            for (int y = fromY; y < sizeY; y++)
            {
                miniMap[x, y] = -1;
            }
        }

        for (int x = fromX * cellScale; x < sizeX * cellScale; x++)
        {
            for (int y = fromY * cellScale; y < sizeY * cellScale; y++)
            {
                map[x, y] = -1;
            }
        }
    }

    /// <summary>
    /// Returns true while fewer than a quarter of the cells hold a room. Cleared cells are -1 and
    /// do not count: with a 7 by 7 grid the target is 12 room cells.
    /// </summary>
    private bool mapIsProper()
    {
        // The target counts down as floor cells are found. The test sits in the inner loop, so the
        // scan stops at the cell that reaches it, and a grid of under 4 cells has target 0 and
        // returns false at the first cell.
        int requiredCubeCount = Mathf.FloorToInt(0.25f * miniMap.GetLength(1) * miniMap.GetLength(0));

        for (int i = 0; i < miniMap.GetLength(1); i++)
        {
            for (int j = 0; j < miniMap.GetLength(0); j++)
            {
                if (miniMap[j, i] > 0)
                {
                    requiredCubeCount--;
                }
                if (requiredCubeCount <= 0)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Marks the cell as floor with the room number, then with one less size recurses into both x
    /// neighbours or both y neighbours, picked anew at each cell. Example: size 2 at (3,3) marks
    /// (3,3), then (2,3) and (4,3) or (3,2) and (3,4), so a size s room reaches at most s - 1 cells
    /// from its seed. Off-grid cells and size 0 end a branch, and cells already marked get the new
    /// number.
    /// </summary>
    private void putRoom(int roomID, int x, int y, int size)
    {
        if (x < 0 || y < 0 || x >= miniMap.GetLength(0) || y >= miniMap.GetLength(1) || size <= 0)
            return;
        
        miniMap[x, y] = 1;
        miniRoomMap[x, y] = roomID;
        size--;

        if (Random.value < 0.5f)
        {
            putRoom(roomID, x - 1, y, size);
            putRoom(roomID, x + 1, y, size);
        }
        else
        {
            putRoom(roomID, x, y - 1, size);
            putRoom(roomID, x, y + 1, size);
        }
    }
    
    /// <summary>
    /// Links the rooms in roomDoor order and closes the loop from the last room back to the first,
    /// because nextID wraps to 0. Each link runs along seed i's row to the next seed's x, then
    /// along that column to the next seed's y, and the next seed's own cell is not visited.
    /// Example: seeds (1,2) and (4,5) carve x 1 to 3 on row 2, then y 2 to 4 on column 4. With a
    /// single room every link points to itself and nothing is carved.
    /// </summary>
    private void connectRooms()
    {
        for (int i = 0; i < roomDoor.Count; i++)
        {
            int shiftX = 0;
            int shiftY = 0;
            int nextID = (i + 1) % roomDoor.Count;

            int currX = 0;
            int currY = 0;

            // shiftX stays 0 only when the x values match, and in that case the loop below does
            // not run.
            if (roomDoor[nextID][0] < roomDoor[i][0]) shiftX = -1;
            else if (roomDoor[nextID][0] > roomDoor[i][0]) shiftX = 1;
            
            currX = roomDoor[i][0];
            while(currX != roomDoor[nextID][0])
            {
                // Only empty cells (-1) are carved; room cells are left as they are.
                if (miniMap[currX, roomDoor[i][1]] == -1)
                {
                    // If the cell at y - 1 or y + 1 in the same column already holds corridor,
                    // this cell is not carved; it becomes 3 only when neither neighbour does.
                    if (roomDoor[i][1] - 1 >= 0 && miniMap[currX, roomDoor[i][1] - 1] == 3)
                    {
                        miniMap[currX, roomDoor[i][1] - 1] = 3;
                    }
                    else if (roomDoor[i][1] + 1 < miniMap.GetLength(1) && miniMap[currX, roomDoor[i][1] + 1] == 3)
                    {
                        miniMap[currX, roomDoor[i][1] + 1] = 3;
                    }
                    else
                    {
                        miniMap[currX, roomDoor[i][1]] = 3;
                    }
                }
                currX += shiftX;
            }

            if (roomDoor[nextID][1] < roomDoor[i][1]) shiftY = -1;
            else if (roomDoor[nextID][1] > roomDoor[i][1]) shiftY = 1;
            
            currY = roomDoor[i][1];
            while(currY != roomDoor[nextID][1])
            {
                // currX now equals the next seed's x, so this leg runs down that column and carves
                // every empty cell without a neighbour test.
                if (miniMap[currX, currY] == -1)
                {
                    miniMap[currX, currY] = 3;
                }
                currY += shiftY;
            }
        }

        // Retranslate doors to regular empty floor
        for (int i = 0; i < miniMap.GetLength(1); i++)
        {
            for (int j = 0; j < miniMap.GetLength(0); j++)
            {
                if (miniMap[j, i] == 3)
                {
                    // Corridor cells become ordinary floor here, so from now on miniMap holds only
                    // -1 and 1 and translate treats corridors like room cells.
                    miniMap[j, i] = 1;
                }
            }
        }

    }
    
    /// <summary>
    /// Rebuilds map from miniMap in five passes, each reading the fine grid left by the pass
    /// before.
    /// </summary>
    private void translate()
    {
        for (int y = 0; y < map.GetLength(1); y++)
        {
            for (int x = 0; x < map.GetLength(0); x++)
            {
                // Hotcraft gives -1 and 0 only a ground block, so empty coarse cells become bare
                // floor.
                map[x, y] = -1;
            }
        }

        for (int y = 0; y < miniMap.GetLength(1); y++)
        {
            for (int x = 0; x < miniMap.GetLength(0); x++)
            {
                switch (miniMap[x, y])
                {
                    case 1:
                    // Floor room
                    {
                        // Here k is the x offset and j the y offset. Example: cell (1,2) covers
                        // fine x 5 to 9 and y 10 to 14, with the ring at the edges and a zero
                        // interior at x 6 to 8, y 11 to 13.
                        for (int j = 0; j < cellScale; j++)
                        {
                            for (int k = 0; k < cellScale; k++)
                            {
                                if (((j == 0 || j == (cellScale - 1)) || ((k == 0 || k == (cellScale - 1)))))
                                {
                                    map[x * cellScale + k, y * cellScale + j] = 7;
                                }
                                else
                                {
                                    map[x * cellScale + k, y * cellScale + j] = 0;
                                }
                            }
                        }
                    }
                    break;
                    case 3:
                    // Door room
                    {
                        // Draws the same ring-and-interior tile as case 1.
                        for (int j = 0; j < cellScale; j++)
                        {
                            for (int k = 0; k < cellScale; k++)
                            {
                                if (((j == 0 || j == (cellScale - 1)) || ((k == 0 || k == (cellScale - 1)))))
                                {
                                    map[x * cellScale + k, y * cellScale + j] = 7;
                                }
                                else
                                {
                                    map[x * cellScale + k, y * cellScale + j] = 0;
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }

        for (int y = 0; y < miniMap.GetLength(1); y++)
        {
            for (int x = 0; x < miniMap.GetLength(0); x++)
            {
                if (miniMap[x, y] == 1)
                {
                    if (x + 1 < miniMap.GetLength(0) && miniMap[x + 1, y] == 1)
                    {
                        // A floor neighbour at x + 1 opens the shared wall: k spans this tile's
                        // last column and the next tile's first (fine x 4 and 5 when x is 0), and
                        // j spans rows 1 to 3, so the gap is 3 wide and the corners at rows 0 and
                        // 4 stay 7.
                        for (int k = (cellScale - 1); k < (cellScale + 1); k++)
                        {
                            for (int j = 1; j < (cellScale - 1); j++)
                            {
                                map[x * cellScale + k, y * cellScale + j] = 0;
                            }
                        }
                    }
                    if (y + 1 < miniMap.GetLength(1) && miniMap[x, y + 1] == 1)
                    {
                        // Same opening toward a floor neighbour at y + 1; here k runs along y and
                        // j along x.
                        for (int k = (cellScale - 1); k < (cellScale + 1); k++)
                        {
                            for (int j = 1; j < (cellScale - 1); j++)
                            {
                                map[x * cellScale + j, y * cellScale + k] = 0;
                            }
                        }
                    }
                }
            }
        }

        for (int y = 0; y < (map.GetLength(1) - 1); y++)
        {
            for (int x = 0; x < (map.GetLength(0) - 1); x++)
            {
                // Clears a 2 by 2 wall block only when its top-left cell sits at offset 1 to
                // cellScale - 2 on both axes, away from the tile border.
                if (map[x,y] == 7 && 
                    map[x+1,y] == 7 &&
                    map[x+1,y+1] == 7 &&
                    map[x,y+1] == 7 &&
                    x % cellScale != 0 && x % cellScale != (cellScale - 1) &&
                    y % cellScale != 0 && y % cellScale != (cellScale - 1))
                {
                    map[x,y] = 0;
                    map[x+1,y] = 0;
                    map[x+1,y+1] = 0;
                    map[x,y+1] = 0;
                }
            }
        }

        for (int y = 0; y < miniMap.GetLength(1); y++)
        {
            for (int x = 0; x < miniMap.GetLength(0); x++)
            {
                // Where a floor cell touches a coarse cell holding 3, the middle of the shared
                // wall (offset 2) becomes 6, which Hotcraft builds as blocks at levels 2 and 3
                // over an open level 1.
                if (x - 1 > 0 && miniMap[x,y] == 1 && miniMap[x-1,y] == 3)
                {
                    map[x * cellScale, y * cellScale + 2] = 6;
                }
                if (x + 1 < miniMap.GetLength(0) && miniMap[x, y] == 1 && miniMap[x + 1, y] == 3)
                {
                    map[x * cellScale + (cellScale - 1), y * cellScale + 2] = 6;
                }
                if (y - 1 > 0 && miniMap[x, y] == 1 && miniMap[x, y - 1] == 3)
                {
                    map[x * cellScale + 2, y * cellScale] = 6;
                }
                if (y + 1 < miniMap.GetLength(1) && miniMap[x, y] == 1 && miniMap[x, y + 1] == 3)
                {
                    map[x * cellScale + 2, y * cellScale + (cellScale - 1)] = 6;
                }
            }
        }

        for (int y = 0; y < (map.GetLength(1) - 1); y++)
        {
            for (int x = 0; x < (map.GetLength(0) - 1); x++)
            {
                // Random.value never exceeds 1, so this test always passes and every 2 by 2 wall
                // block is cleared in x-then-y scan order, meaning a cleared block can break a
                // later overlapping one. Example: four floor cells in a square at the origin leave
                // their meeting corners, fine x 4 to 5 and y 4 to 5, as a pillar, which this pass
                // removes.
                if (map[x, y] == 7 &&
                    map[x + 1, y] == 7 &&
                    map[x + 1, y + 1] == 7 &&
                    map[x, y + 1] == 7 &&
                    Random.value < 2.0f)
                {
                    map[x, y] = 0;
                    map[x + 1, y] = 0;
                    map[x + 1, y + 1] = 0;
                    map[x, y + 1] = 0;
                }
            }
        }
    }
    
    /// <summary>
    /// Lists corner floor cells, then draws a piece into each one's tile. A cell matches when its
    /// neighbours on one y side and one x side, and the diagonal between them, are empty, and the
    /// cell on its other x side is floor. The third entry names the empty sides: 0 is lower y and
    /// higher x, 1 lower y and lower x, 2 higher y and lower x, 3 higher y and higher x.
    /// </summary>
    private void putFurnitures()
    {
        List<int[]> furnitures = new List<int[]>();

        // The bounds keep x - 1, x + 2 and y + 1 on the grid; on a 7 by 7 grid x and y run from 1
        // to 4.
        for (int y = 1; y < (miniMap.GetLength(1) - 2); y++)
        {
            for (int x = 1; x < (miniMap.GetLength(0) - 2); x++)
            {
                // A failed roll skips this window, but the same floor cell can still be listed by
                // another window with another orientation, and every entry is drawn.
                if (Random.value < furnitureFrequency)
                {
                    if (miniMap[x, y] == -1 && 
                        miniMap[x + 1, y] == -1 && 
                        miniMap[x + 1, y + 1] == -1 && 
                        miniMap[x, y + 1] == 1 && 
                        miniMap[x - 1, y + 1] == 1)
                    {
                        furnitures.Add(new int[] { x, y + 1, 0 });
                    }
                    else if (miniMap[x, y] == -1 && 
                        miniMap[x + 1, y] == -1 && 
                        miniMap[x + 1, y + 1] == 1 &&
                        miniMap[x, y + 1] == -1 && 
                        miniMap[x + 2, y + 1] == 1)
                    {
                        furnitures.Add(new int[] { x + 1, y + 1, 1 });
                    }
                    else if (miniMap[x, y] == -1 && 
                        miniMap[x + 1, y] == 1 && 
                        miniMap[x + 1, y + 1] == -1 && 
                        miniMap[x, y + 1] == -1 && 
                        miniMap[x + 2, y] == 1)
                    {
                        furnitures.Add(new int[] { x + 1, y, 2 });
                    }
                    else if (miniMap[x, y] == 1 && 
                        miniMap[x + 1, y] == -1 && 
                        miniMap[x + 1, y + 1] == -1 && 
                        miniMap[x, y + 1] == -1 && 
                        miniMap[x - 1, y] == 1)
                    {
                        furnitures.Add(new int[] { x, y, 3 });
                    }
                }
            }
        }

        for (int i = 0; i < furnitures.Count; i++)
        {
            // Orientation 0 draws 7 along y offset 0 and x offset cellScale - 1, its open sides,
            // then single blocks (1) along y offset cellScale - 1 for x offsets 0 to cellScale -
            // 2, plus one at x offset 0, y offset cellScale - 2.
            if (furnitures[i][2] == 0)
            {
                for (int j = 0; j < cellScale; j++)
                {
                    for (int k = 0; k < cellScale; k++)
                    {
                        if (j == 0 || k == (cellScale - 1))
                        {
                            map[furnitures[i][0] * cellScale + k, furnitures[i][1] * cellScale + j] = 7;
                        }
                    }
                }

                for (int j = 0; j < (cellScale - 1); j++)
                {
                    map[furnitures[i][0] * cellScale + j, furnitures[i][1] * cellScale + (cellScale - 1)] = 1;
                }

                map[furnitures[i][0] * cellScale, furnitures[i][1] * cellScale + (cellScale - 2)] = 1;
            }
            else if (furnitures[i][2] == 1) {
                for (int j = 0; j < cellScale; j++)
                {
                    for (int k = 0; k < cellScale; k++)
                    {
                        if (j == 0 || k == 0)
                        {
                            map[furnitures[i][0] * cellScale + k, furnitures[i][1] * cellScale + j] = 7;
                        }
                    }
                }

                for (int j = 1; j < (cellScale ); j++)
                {
                    map[furnitures[i][0] * cellScale + j, furnitures[i][1] * cellScale + (cellScale - 1)] = 1;
                }

                map[furnitures[i][0] * cellScale + (cellScale - 1), furnitures[i][1] * cellScale + (cellScale - 2)] = 1;
            }
            else if (furnitures[i][2] == 2)
            {
                for (int j = 0; j < cellScale; j++)
                {
                    for (int k = 0; k < cellScale; k++)
                    {
                        if (j == (cellScale - 1) || k == 0)
                        {
                            map[furnitures[i][0] * cellScale + k, furnitures[i][1] * cellScale + j] = 7;
                        }
                    }
                }

                for (int j = 1; j < (cellScale); j++)
                {
                    map[furnitures[i][0] * cellScale + j, furnitures[i][1] * cellScale] = 1;
                }

                map[furnitures[i][0] * cellScale + (cellScale - 1), furnitures[i][1] * cellScale + 1] = 1;
            }
            else if (furnitures[i][2] == 3)
            {
                for (int j = 0; j < cellScale; j++)
                {
                    for (int k = 0; k < cellScale; k++)
                    {
                        if (j == (cellScale - 1) || k == (cellScale - 1))
                        {
                            map[furnitures[i][0] * cellScale + k, furnitures[i][1] * cellScale + j] = 7;
                        }
                    }
                }

                for (int j = 0; j < (cellScale - 1); j++)
                {
                    map[furnitures[i][0] * cellScale + j, furnitures[i][1] * cellScale] = 1;
                }

                map[furnitures[i][0] * cellScale, furnitures[i][1] * cellScale + 1] = 1;
            }
        }
    }

    /// <summary>
    /// Fine-grid centre of the first room's seed tile, e.g. seed (3, 1) gives (17, 7) with
    /// cellScale 5; needs generate to have recorded at least one room.
    /// </summary>
    public int[] getSpawn()
    {
        return new int[] { roomDoor[0][0] * cellScale + 2, roomDoor[0][1] * cellScale + 2 };
    }

    /// <summary>
    /// Returns the array itself; generate allocates a new one on every call, so a reference taken
    /// earlier keeps the old layout.
    /// </summary>
    public int[,] getMap()
    {
        return map;
    }

}
