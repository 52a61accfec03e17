/*
 * Turns the generator's fine grid into a world of cube GameObjects and keeps track of them.
 * Hotcraft is a scene singleton (current, set in Start) that owns a list of HotcraftCube records,
 * one per occupied integer position. Each record builds its mesh from the settings on current, so
 * Start must run before any cube is made. rogueGenerate clears the old area, generates a 7 by 7
 * layout and stacks blocks from the bits of each map value, and holding Return repeats this.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One block at integer position (x, y, z), where y is the height level; its world position is each
/// coordinate times gridSize.
/// </summary>
public class HotcraftCube
{
    public int x;
    public int y;
    public int z;

    public GameObject cube;

    public int id;

    public bool sloped;

    public HotcraftCube(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;

        // Ids come from a static counter shared by all cubes.
        id = Hotcraft.GetId();

        Destroy();

        Reset();
    }

    /// <summary>
    /// Replaces any existing GameObject with a new gridSize cube that carries a non-convex
    /// MeshCollider, sits on the Environment layer and uses blockMaterial.
    /// </summary>
    public void Reset()
    {
        Destroy();

        cube = pb_Shape_Generator.CubeGenerator(new Vector3(Hotcraft.current.gridSize, Hotcraft.current.gridSize, Hotcraft.current.gridSize)).gameObject;
        cube.AddComponent<MeshCollider>().convex = false;

        cube.transform.position = new Vector3(x * Hotcraft.current.gridSize, y * Hotcraft.current.gridSize, z * Hotcraft.current.gridSize);

        cube.layer = LayerMask.NameToLayer("Environment");

        cube.GetComponent<Renderer>().material = Hotcraft.current.blockMaterial;
    }

    public void Destroy()
    {
        if (cube != null)
            Object.Destroy(cube);
    }
}

public class Hotcraft : MonoBehaviour {

    //! Current instance of Hotcraft.
    public static Hotcraft current;

    //! Size of the grid.
    public float gridSize = 0.5f;

    //! Material used for the generated blocks.
    public Material blockMaterial;

    //! Cubes container.
    public List<HotcraftCube> cubes;

    //! Current generator
    HotCraftGenerator generator = new HotCraftGenerator(0.15f, 5);

    //! Last cube id.
    private static int id;

    void Start () {
        current = this;

        cubes = new List<HotcraftCube>();

        rogueGenerate();
	}

    public void rogueGenerate()
    {
        int i, j, k;

        // Clears x and z from -30 to 29 at levels 0 to 6; each RemoveCube call scans the whole
        // cube list, so this makes 25,200 scans.
        for (i = -30; i < 30; i++)
        {
            for (j = -30; j < 30; j++)
            {
                for (k = 0; k < 7; k++)
                {
                    RemoveCube(i, k, j);
                }
            }
        }

        generator.generate(7, 7);

        int[,] map = generator.getMap();
        
        int val = 0;

        for (i = 0; i < map.GetLength(0); i++)
        {
            for (j = 0; j < map.GetLength(1); j++)
            {
                // Every fine cell gets a ground block at level 0; map x becomes world x and map y
                // becomes world z, both shifted by -30.
                AddCube(i - 30, 0, j - 30);
                if (map[i, j] > 0)
                {
                    val = map[i, j];

                    // Bit k of the value adds a block at level k + 1: 7 stacks levels 1 to 3, 6
                    // levels 2 and 3 with level 1 open, and 1 only level 1.
                    for(k = 0; k < 8; k++)
                    {
                        if((val & 1) == 1)
                        {
                            AddCube(i - 30, 1 + k, j - 30);
                        }
                        val >>= 1;
                    }
                }
            }
        }

        // Respawn player
        int[] spawn = generator.getSpawn();

        // Places the object named _Player above the spawn tile's centre at height 8, using the
        // same -30 shift and gridSize scale.
        GameObject.Find("_Player").transform.position = new Vector3((spawn[0] - 30) * gridSize, 8.0f, (spawn[1] - 30) * gridSize);
    }
    
    /// <summary>
    /// Increments before returning, so the first id is 1; the counter is static and never reset.
    /// </summary>
    public static int GetId()
    {
        id += 1;

        return id;
    }
    
    public void ToggleCubeInWorld(float x, float y, float z)
    {
        if(GetCubeInWorld(x, y, z) != null)
        {
            RemoveCubeInWorld(x, y, z);
        }
        else
        {
            AddCubeInWorld(x, y, z);
        }
    }
    
    public void AddCubeInWorld(float x, float y, float z)
    {
        AddCube(AlignToGrid(x), AlignToGrid(y), AlignToGrid(z));
    }
    
    public void RemoveCubeInWorld(float x, float y, float z)
    {
        RemoveCube(AlignToGrid(x), AlignToGrid(y), AlignToGrid(z));
    }
    
    public HotcraftCube GetCubeInWorld(float x, float y, float z)
    {
        return GetCube(AlignToGrid(x), AlignToGrid(y), AlignToGrid(z));
    }
    
    /// <summary>
    /// Example: v = 1.3 with gridSize 0.5 gives round(2.6) = 3; Mathf.Round sends halves to the
    /// even integer, so 0.25 gives 0.
    /// </summary>
    public int AlignToGrid(float v)
    {
        return (int)Mathf.Round(v / gridSize);
    }
    
    public void AddCube(int x, int y, int z)
    {
        // An occupied position is left as it is, so AddCube never puts two cubes on one position.
        if (GetCube(x, y, z) == null)
        {
            cubes.Add(new HotcraftCube(x, y, z));
        }
    }
    
    public void RemoveCube(int x, int y, int z)
    {
        HotcraftCube cube = GetCube(x, y, z);

        if (cube != null)
        {
            cube.Destroy();
            cubes.Remove(cube);
        }
    }
    
    /// <summary>
    /// Linear search that returns the first match, or null when none matches.
    /// </summary>
    public HotcraftCube GetCube(int x, int y, int z)
    {
        for (int i = 0; i < cubes.Count; i++)
        {
            if (cubes[i].x == x && cubes[i].y == y && cubes[i].z == z)
            {
                return cubes[i];
            }
        }

        return null;
    }
    
    /// <summary>
    /// Matches on the id of the component on each cube's GameObject, and returns null when none
    /// matches.
    /// </summary>
    public HotcraftCube GetCube(pb_Object cube)
    {
        for (int i = 0; i < cubes.Count; i++)
        {
            if (cubes[i].cube.GetComponent<pb_Object>().id == cube.id)
            {
                return cubes[i];
            }
        }

        return null;
    }

    void Update()
    {
        // GetKey is true on every frame the key is held, so holding Return regenerates each frame.
        if(Input.GetKey(KeyCode.Return))
        {
            rogueGenerate();
        }
    }
}
