/*
 * Meshes one chunk with marching cubes: the chunk is split into unit blocks around its centre,
 * each block's eight corners are sampled from layered Simplex3D noise, and the resulting corner
 * bitmask selects triangles from the lookup tables. March clears the vertex and triangle lists,
 * passes every block through SetBlockData and hands the lists to a new Mesh shared by the
 * MeshFilter and MeshCollider. Blocks on a side listed in outerFaces are sampled with wall noise
 * in place of the base noise. posNoise caches corner values, and GetCornerSample must fill it
 * before GetEdgeAproxPoint reads it. An owner normally sets faces and settings and then calls
 * March; with Independent set, FixedUpdate rebuilds the chunk by itself.
 */
using UnityEngine.Rendering;
using System.Collections.Generic;
using UnityEngine;
using static UUtility;
using static MCModel;

public class ChunkInternal : MonoBehaviour
{
    [Header("Debug")]
    public bool DebugMode = true;
    public bool showBlock = false;
    public bool showOuterBlock = false;
    public bool showOuterBlockGuide = false;
    public bool blockGap = true;
    public bool Independent = false;
    public bool Closure = false;
    [Range(0, 2)] public float surfaceLevel = 0f;
    [Range(0, 2)] public float outerSurfaceLevel = -1f;
    bool onChange = false;

    public bool smoothPoint = false;
    public bool flatShade = true;

    /// <summary>
    /// Every block is a unit cube; corner and edge offsets use half of this size.
    /// </summary>
    Vector3 BlockSize = Vector3.one;

    /// <summary>
    /// Per-march output: a flat vertex list and triangle indices, three per triangle.
    /// </summary>
    List<Vector3> blockList = new List<Vector3>();
    List<Vector3> verticeList = new List<Vector3>();
    List<int> triangleList = new List<int>();

    [Header("Noise")]
    public bool UpdateNoise = false;
    public bool Invert = false;
    public int seed = 100;
    public Vector3 positionScale = Vector3.one;
    public float noiseScale = 16f;
    public float wallNoiseScale = 4f;
    public int numOctaves = 4;
    public float lacunarity = 2f;
    public float persistence = 0.5f;
    public float noiseWeight = 1f;
    public float floorOffset = 1f;
    public float weightMultiplier = 1f;

    public Vector3 ChunkSize;
    /// <summary>
    /// Directions of chunk sides that face empty space; blocks on these sides are sampled with wall
    /// noise.
    /// </summary>
    List<Vector3> outerFaces = new List<Vector3>();

    /// <summary>
    /// All six unit face directions, used when Independent and Closure together make every side
    /// outer.
    /// </summary>
    Vector3[] faces = new Vector3[]
    {
        new Vector3(1, 0, 0),
        new Vector3(0, 1, 0),
        new Vector3(0, 0, 1),
        new Vector3(-1, 0, 0),
        new Vector3(0, -1, 0),
        new Vector3(0, 0, -1)
    };

    /// <summary>
    /// Keyed by corner position relative to the chunk while the value is sampled at the world
    /// position, so it holds only while the transform stays put; the key also ignores the
    /// outer/inner choice, so a corner shared by an outer and an inner block keeps whichever value
    /// was computed first.
    /// </summary>
    Dictionary<Vector3, float> posNoise = new Dictionary<Vector3, float>();

    /// <summary>
    /// Blocks found on an outer side; GetCornerSample checks this list to choose wall noise.
    /// </summary>
    List<Vector3> OuterBlock = new List<Vector3>();

    /// <summary>
    /// Last position seen by FixedUpdate, used to detect movement.
    /// </summary>
    Vector3 oldPos = Vector3.zero;

    private Mesh mesh;
    private MeshCollider meshCollider;
    public MeshFilter meshFilter;

    void OnDrawGizmos()
    {
        // Because this is always true, the outer test runs for every block whenever DebugMode is
        // on.
        bool forceOuter = true;
        if (DebugMode)
        {

            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(transform.position, ChunkSize);

            Gizmos.color = Color.green;
            // The green box shows the odd-rounded size that OuterFacingID uses for edge positions;
            // the red box shows the raw ChunkSize.
            Gizmos.DrawWireCube(transform.position, RoundToOdd(ChunkSize));

            if (showOuterBlockGuide)
            {
                for (int i = 0; i < outerFaces.Count; i++)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawWireCube(transform.position + MultiplyVecter(outerFaces[i], ChunkSize), ChunkSize / 4);
                }
            }

            if (showBlock | showOuterBlock | forceOuter)
            {
                List<Vector3> chunkBlocks = GetChunkBlocks();

                foreach (Vector3 newBlock in chunkBlocks)
                {
                    if (showOuterBlock | forceOuter)
                    {
                        if (IsOuterFacing(newBlock))
                        {
                            Gizmos.color = Color.red;

                            // With showBlock on, the block is drawn by the shared call below,
                            // which then uses this red.
                            if(!showBlock)
                            Gizmos.DrawWireCube(transform.position + newBlock, blockGap ? BlockSize / 1.1f : BlockSize);
                        }
                        else
                        {
                            Gizmos.color = Color.green;
                        }
                    }

                    // Outer blocks come out red and the rest green, from the colour chosen above.
                    if (showBlock)
                    Gizmos.DrawWireCube(transform.position + newBlock, blockGap ? BlockSize / 1.1f : BlockSize);
                }
            }
        }
    }

    void Awake()
    {
        // BuildMesh needs this collider and the meshFilter assigned in the inspector.
        meshCollider = GetComponent<MeshCollider>();
    }

    void Start()
    {
    }

    void OnValidate()
    {
        onChange = true;
    }

    private void FixedUpdate()
    {
        // Only a chunk running on its own rebuilds here; other chunks rebuild when their owner
        // calls March.
        if (Independent)
        {
            if (onChange | oldPos != transform.position)
            {
                onChange = false;

                // March does not clear OuterBlock, so it is reset here before the outer blocks are
                // found again.
                OuterBlock.Clear();
                // Cache keys are chunk-relative, so moving the chunk makes every cached value
                // stale, while a plain setting change keeps the cache.
                if (oldPos != transform.position)
                    posNoise.Clear();
                oldPos = transform.position;
                March();
            }
        }
    }

    public void March()
    {
        verticeList.Clear();
        triangleList.Clear();

        if (Independent & Closure)
        {
            // Each missing direction is added once, so repeated marches add no duplicates;
            // outerFaces may be the list passed to SetOuterFaces, which then changes as well.
            foreach (var face in faces)
                if (!outerFaces.Contains(face))
                    outerFaces.Add(face);
        }

        // SetMarchingData fills the lists that BuildMesh turns into the mesh, so it must run
        // first.
        SetMarchingData();
        BuildMesh();
    }

    void SetMarchingData()
    {
        blockList = GetChunkBlocks();

        foreach (var blockP in blockList)
        {
            SetBlockData(blockP);
        }
    }

    void BuildMesh()
    {
        // A new Mesh every pass; the filter's previous mesh is cleared and replaced.
        mesh = new Mesh();
        mesh.vertices = verticeList.ToArray();
        mesh.triangles = triangleList.ToArray();
        // With flat shading every triangle has its own vertices, so this gives per-face normals;
        // shared vertices give averaged, smooth normals.
        mesh.RecalculateNormals();

        meshFilter.mesh.Clear();
        meshFilter.mesh = mesh;
        // The collider gets the same mesh, so physics matches what is rendered.
        meshCollider.sharedMesh = mesh;
    }

    void SetBlockData(Vector3 blockP)
    { 
        // Must run before GetCornerSample, which checks OuterBlock to choose the noise.
        SetBlockState(blockP);
        
        int cornerSample = GetCornerSample(blockP);

        // 0 means no corner and 255 means all eight corners are past the surface level; the block
        // then lies wholly on one side and yields no triangles.
        if (cornerSample == 0 | cornerSample == 255)
            return;

        // Row of edge indices for this corner pattern, read in threes as triangles and ended by
        // -1.
        int[] triSamples = GetArrayAt(TriangleTable, cornerSample);

        int triArrayLoc = 0;
        for(int i=0; i<triSamples.Length; i++)
        {
            int triSample = triSamples[triArrayLoc];
            if (triSample == -1)
                return;

            // EdgeIndexes maps the edge to its two corner indices, and the vertex is placed on
            // that edge.
            Vector3 vertPos = GetEdgePoint(EdgeIndexes[triSample, 0], EdgeIndexes[triSample, 1], blockP);

            AddMeshData(vertPos);

            triArrayLoc++;
        }
    }

    void SetBlockState(Vector3 blockP)
    {
        if (IsOuterFacing(blockP))
            OuterBlock.Add(blockP);
    }

    /// <summary>
    /// A samp is 8 corners
    /// </summary>
    /// <param name="blockP"></param>
    /// <returns></returns>
    int GetCornerSample(Vector3 blockP)
    {
        int samp = 0;

        // Looked up once per block, so all eight corners use the same noise choice.
        bool outerState = OuterBlock.Contains(blockP);

        for (int i = 0; i < CornerTable.Length; i++)
        {
            // Corner offset from the block centre: the table entry scaled by half the block size.
            Vector3 cornerPos = MultiplyVecter(CornerTable[i], BlockSize/2);
            Vector3 worldCoord = blockP + cornerPos;
            float noise = GetNoiseAtPosition(worldCoord, outerState);

            // Invert flips which side of the surface level sets a bit, swapping solid and empty.
            if (Invert)
            {
                if (noise < surfaceLevel)
                {
                    // Bit i records corner i; e.g. only corners 0 and 3 past the level give 1 + 8
                    // = 9.
                    samp |= 1 << i;
                }
            }
            else
            {
                if (noise > surfaceLevel)
                {
                    samp |= 1 << i;
                }
            }
        }

        return samp;
    }

    float GetNoiseAtPosition(Vector3 cornerP, bool outerState)
    {
        Vector3 worldCoord = transform.position + cornerP;
        float noise;

        // UpdateNoise forces resampling but still writes the cache, so GetEdgeAproxPoint can read
        // the new value.
        if (posNoise.ContainsKey(cornerP) & !UpdateNoise)
        {
            noise = posNoise[cornerP];
        }
        else
        {
            noise = SSimplex3D(worldCoord, noiseScale);
            UnClamp(ref noise, 0, 255, 0, 2);

            // Outer blocks replace the base value with wall noise at wallNoiseScale, passed to
            // UnClamp with its last two arguments reversed.
            if (outerState)
            {
                float n = SSimplex3D(worldCoord, wallNoiseScale);
                UnClamp(ref n, 0, 255, 2, 0);
                noise = n;
            }

            posNoise[cornerP] = noise;
        }

        return noise;
    }

    /// <summary>
    /// Checks if a vertice has already been made, and returns its index, if not already created, return last created index after creating it
    /// </summary>
    /// <param name="vert"></param>
    /// <returns></returns>
    int CheckIfExists(Vector3 vert)
    {
        // Linear search, so with smooth shading each added vertex costs time in proportion to the
        // vertices already listed.
        for (int i = 0; i < verticeList.Count; i++)
            if (verticeList[i] == vert)
                return i;

        verticeList.Add(vert);
        return verticeList.Count - 1;
    }

    void AddMeshData(Vector3 vertice)
    {
        // Flat shading never shares vertices: each triangle corner appends a new vertex and
        // indexes it.
        if (flatShade)
        {
            verticeList.Add(vertice);
            triangleList.Add(verticeList.Count - 1);
        }
        else
        {
            triangleList.Add(CheckIfExists(vertice));
        }
    }

    /// <summary>
    ///  Once the corners have had their values determined, the program knows whether a corner is inside or outside the isosurface (by determining if their values are higher or lower than the isosurface value). 
    /// From this point on, the program simply determines where the isosurface intersects the edges of the current box based on the values of each corner of the edge.
    /// </summary>
    /// <param name="corner1"></param>
    /// <param name="corner2"></param>
    /// <param name="blockPos"></param>
    /// <returns></returns>
    Vector3 GetEdgePoint(int corner1, int corner2, Vector3 blockPos)
    {
        // Both branches return positions relative to the chunk, offset from blockPos.
        if (smoothPoint)
        {
            return GetEdgeAproxPoint(corner1, corner2, blockPos);
        }
        else
        {
            return blockPos + MultiplyVecter(GetEdgeMidPoint(corner1, corner2), BlockSize / 2);
        }
    }

    /// <summary>
    /// Return the coordinates of the intersection between the isosurface and a given edge of the box
    /// </summary>
    /// <param name="corner1"></param>
    /// <param name="corner2"></param>
    /// <returns></returns>
    Vector3 GetEdgeMidPoint(int corner1, int corner2)
    {
        // Average of the two unscaled corner table entries; GetEdgePoint scales it by half the
        // block size.
        return (CornerTable[corner1] + CornerTable[corner2]) / 2f;
    }

    /// <summary>
    /// Return the aproximate coordinates of the intersection between the isosurface and a given edge of the box based on noise values
    /// </summary>
    /// <param name="corner1"></param>
    /// <param name="corner2"></param>
    /// <returns></returns>
    Vector3 GetEdgeAproxPoint(int corner1, int corner2, Vector3 blockP)
    {
        Vector3 c1 = MultiplyVecter(CornerTable[corner1], BlockSize/2);
        Vector3 c2 = MultiplyVecter(CornerTable[corner2], BlockSize/2);

        // Reads the values GetCornerSample cached for this block's corners, which exist because it
        // sampled them first.
        float v1 = posNoise[blockP + c1];
        float v2 = posNoise[blockP + c2];

        // Linear interpolation fraction t = (level - v1) / (v2 - v1): with v1 = 0.8, v2 = 1.6 and
        // level 1, t = 0.25, a quarter of the way from c1; equal values use surfaceLevel itself as
        // the fraction.
        float diff = v2 - v1;
        if (diff == 0)
            diff = surfaceLevel;
        else
            diff = (surfaceLevel - v1) / diff;

        return blockP + (c1 + ((c2 - c1) * diff));
    }

    List<Vector3> GetChunkBlocks()
    {
        // Block centres relative to the chunk centre, from half the chunk size rounded to
        // integers.
        return GetBlocksInCube(RoundToVectorInt(ChunkSize) / 2);
    }

    bool IsOuterFacing(Vector3 blockP)
    {
        return OuterFacingID(blockP, Vector3.zero) > 0;
    }

    int OuterFacingID(Vector3 blockP, Vector3 extra)
    {
        foreach (var point in outerFaces)
        {
            // Edge plane for this side: half the odd-rounded chunk size minus half a block, minus
            // extra, signed by the face direction; with RoundToOdd(ChunkSize).x = 9 and face
            // (1,0,0), blocks at x = 4 match, and for (-1,0,0) it is x = -4.
            Vector3 chunkEdges = MultiplyVecter((RoundToOdd(ChunkSize) / 2) - (BlockSize / 2) - extra, point);

            // The first listed face that matches decides: 1 for a one-axis match, 2 for a case
            // that needs two axes, and 0 after the loop when none match; comparisons use exact
            // float equality.
            switch (Case(point))
            {

                case 0 when blockP.x == chunkEdges.x:
                    {
                        return 1;
                    }
                case 1 when blockP.y == chunkEdges.y:
                    {
                        return 1;
                    }
                case 2 when blockP.z == chunkEdges.z:
                    {
                        return 1;
                    }
                case 3 when blockP.x == chunkEdges.x & blockP.y == chunkEdges.y:
                    {
                        return 2;
                    }
                case 4 when blockP.y == chunkEdges.y & blockP.z == chunkEdges.z:
                    {
                        return 2;
                    }
                case 5 when blockP.z == chunkEdges.z & blockP.x == chunkEdges.x:
                    {
                        return 2;
                    }
            }
        }
        return 0;
    }

    float SSimplex3D(Vector3 pos, float scale)
    {
        float v = 0;
        float frequency = 1;
        float amplitude = 1;
        // Each octave's amplitude is multiplied by persistence and its frequency by lacunarity,
        // and the frequency divides the scale; with 4 octaves, scale 16, persistence 0.5 and
        // lacunarity 2, scales 16, 8, 4, 2 get weights 1, 0.5, 0.25, 0.125.
        for (int i = 0; i < numOctaves; i++)
        {
            float sample = Simplex3D(MultiplyVecter(pos, positionScale), scale / frequency);
            v += sample * amplitude;
            amplitude *= persistence;
            frequency *= lacunarity;
        }

        // Replaces an infinite sum with the largest finite float of the same sign; NaN passes
        // through unchanged.
        if (v > float.MaxValue)
        {
            v = float.MaxValue;
        }
        else if (v < float.MinValue)
        {
            v = float.MinValue;
        }

        return v;
    }

    public void UpdateSettings(ChunkSettings settings)
    {
        ChunkSize = settings.ChunkSize;
        noiseScale = settings.NoiseScale;
        wallNoiseScale = settings.WallNoiseScale;
        Invert = settings.Invert;
        surfaceLevel = settings.SurfaceLevel;
        smoothPoint = settings.SmoothSurface;
        flatShade = settings.FlatShade;
        DebugMode = settings.DebugMode;

        // Cached noise belongs to the old settings, so it is dropped; the mesh is not rebuilt
        // until March runs.
        posNoise.Clear();
    }

    public void SetOuterFaces(List<Vector3> faces)
    {
        // Keeps the caller's list itself, not a copy.
        outerFaces = faces;
    }
}
