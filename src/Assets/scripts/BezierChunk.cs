/*
 * Generates random control points, samples a chained cubic Bézier curve from them, and places a
 * neighbourhood of chunk prefabs around each grid cell the curve passes through, keyed by cell in
 * ChunkDictionary. Start calls CreateChunks, which destroys any previous chunks, builds the new
 * set, optionally works out which sides of each chunk border empty cells (ClosureChunk), and then
 * asks every chunk to march. Inspector edits set onChange, and when autoUpdate is on, FixedUpdate
 * pushes a fresh ChunkSettings to every existing chunk. Each chunk is wrapped in a ChunkUnit that
 * forwards settings, outer faces and March calls to the chunk's ChunkInternal.
 */
using System.Collections.Generic;
using UnityEngine;
using static UUtility;
using static MCModel;

public class BezierChunk : MonoBehaviour
{
    public int numberOfPoints = 1;
    public Vector3 pointRadius = Vector3.one;
    public Vector3 RandomScale = Vector3.one * 10;
    public Vector3 RandomScaleMin = Vector3.one / 3;

    /// <summary>
    /// Step in the curve parameter t per sample; each segment yields about 1/den samples, so 0.1
    /// gives roughly ten.
    /// </summary>
    [Range(0.01f, 1f)] public float den = 0.1f;

    [Header("Chunk")]
    public bool DebugMode = false;
    public bool ShowPoints = false;

    public bool autoUpdate = false;
    public bool closureChunk = false;
    public bool ShowSurroundingChunk = true;

    public GameObject ChunkPrefab;

    public float NoiseScale = 16f;
    public float WallNoiseScale = 16f;
    public bool Invert = false;
    [Range(0, 2)] public float SurfaceLevel = 0f;
    public bool SmoothSurface = false;
    /// <summary>
    /// Not exposed in the inspector, so every chunk built here gets true unless code changes it.
    /// </summary>
    bool FlatShade = true;
    public bool CIDebugMode = false;

    /// <summary>
    /// Chunks keyed by grid cell (snapped curve position divided by chunkSize); the key lets
    /// MakeChunk skip cells that already hold a chunk.
    /// </summary>
    private Dictionary<Vector3, ChunkUnit> ChunkDictionary = new Dictionary<Vector3, ChunkUnit>();
    /// <summary>
    /// Filled only by ClosureChunk and cleared on each CreateChunks, so its Add calls never meet a
    /// key left from an earlier build.
    /// </summary>
    private Dictionary<Vector3, ChunkUnit> OuterFacingChunks = new Dictionary<Vector3, ChunkUnit>();
    private Dictionary<Vector3, ChunkUnit> VisibleChunks = new Dictionary<Vector3, ChunkUnit>();

    private List<Vector3> RemoveRefenceToChunks = new List<Vector3>();

    private bool onChange = false;

    public bool test = false;
    [HeaderAttribute("ChunksISettings")]
    public Vector3 chunkSize;
    /// <summary>
    /// Sampled curve points in unscaled space; they are multiplied by pointSize wherever they are
    /// placed or drawn.
    /// </summary>
    private List<Vector3> BezierPoints = new List<Vector3>();
    public Vector3 pointSize;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;

        // Curve samples exist only after CreateChunks has run, so nothing is drawn before Start.
        if (DebugMode)
        {
            if (ShowPoints)
            {
                for (int i = 0; i < BezierPoints.Count; i++)
                {
                    Gizmos.DrawSphere(UUtility.MultiplyVecter(BezierPoints[i], pointSize), .4f);
                }
            }
        }
    }

    void OnValidate()
    {
        // Inspector edits only raise a flag; the work waits for FixedUpdate and happens there only
        // when autoUpdate is set.
        onChange = true;
    }

    private void FixedUpdate()
    {
        if (onChange & autoUpdate)
        {
            onChange = false;
            // Only pushes settings, which also clears each chunk's noise cache; meshes are not
            // rebuilt here.
            UpdateChunksSettings();
        }
    }

    void Start()
    {
        CreateChunks();
    }

    List<Vector3> CreateNewPoints()
    {
        List<Vector3> newPoints = new List<Vector3>();

        // Four random control points per numberOfPoints, e.g. 2 gives 8 points.
        for (int i = 0; i < numberOfPoints * 4; i++)
        {
            newPoints.Add(GetRandomPoint());
        }

        return newPoints;
    }

    List<Vector3> GetBezierCurvePoints(List<Vector3> ps)
    {
        List<Vector3> bezierCurvePointsList = new List<Vector3>();
        // Segments step by 3, so consecutive segments share an end point and the curve stays
        // continuous. The bound drops leftover points that cannot complete a four-point segment:
        // with 8 points, 7 - 7 % 3 = 6, so a takes 0 and 3 and point 7 is unused; with 4 points
        // only a = 0 runs; fewer than 4 gives no samples.
        for (int a = 0; a < ps.Count - 1 - (ps.Count - 1) % 3; a += 3)
        {
            // t runs from 0 up to just below 1, so each segment's end point is produced by the
            // next segment's t = 0 sample, and the curve's last point is never sampled.
            for (float b = 0f; b < 1f; b += den)
            {
                bezierCurvePointsList.Add(GetBezierPoint(ps[a], ps[a + 1], ps[a + 2], ps[a + 3], b));
            }
        }

        return bezierCurvePointsList;
    }

    public void CreateChunks()
    {
        BezierPoints = GetBezierCurvePoints(CreateNewPoints());

        // Cell offsets inside the ellipsoid of pointRadius; the one-argument overload always
        // applies the sphere filter.
        List<Vector3> chunksOnCurrentPoint = GetBlocksInRadius(pointRadius);

        Vector3 chunkKeyId = Vector3.zero;
        Vector3 oldChunkKeyId = Vector3.zero;
        Vector3 newChunkKeyId = Vector3.zero;

        // Destroy Existing Chunks

        foreach (KeyValuePair<Vector3, ChunkUnit> chunk in ChunkDictionary)
        {
            // Unity defers Destroy to the end of the frame, so old and new chunks exist side by
            // side until then.
            Destroy(chunk.Value.GetChunk());
        }

        ChunkDictionary.Clear();
        OuterFacingChunks.Clear();

        // Make new Chunks

        foreach (Vector3 point in BezierPoints)
        {
            // Scale the curve point to world space, snap it to the chunk grid, then divide by
            // chunkSize to get the cell key; if SnapToGrid yields 32 on an axis with chunkSize 16,
            // the key there is 2.
            chunkKeyId = SnapToGrid(MultiplyVecter(point, pointSize), chunkSize);
            newChunkKeyId = DivideVecter(chunkKeyId, chunkSize);

            // A neighbourhood is stamped only when a sample lands in a different cell from the
            // previous sample, so consecutive samples in one cell add nothing; the comparison
            // starts from Vector3.zero.
            if (newChunkKeyId != oldChunkKeyId)
            {
                oldChunkKeyId = newChunkKeyId;

                foreach (Vector3 chunkPoint in chunksOnCurrentPoint)
                {
                    // The key is the cell plus the offset, and the position is the snapped world
                    // point plus that offset in world units, so key and position stay in step.
                    MakeChunk(newChunkKeyId + chunkPoint, chunkKeyId + MultiplyVecter(chunkPoint, chunkSize));
                }
            }
        }

        // Both branches end in StartMarching; ClosureChunk first gives each chunk its outer faces.
        if (closureChunk)
        {
            ClosureChunk();
        }
        else
        {
            StartMarching();
        }
    }

    private void MakeChunk(Vector3 keyId, Vector3 newPosition)
    {
        // Neighbourhoods of nearby samples overlap and reach the same keys; the first call creates
        // the chunk and later ones do nothing.
        if (!ChunkDictionary.ContainsKey(keyId))
        {
            GameObject tChunk = Instantiate(ChunkPrefab, newPosition, Quaternion.identity, transform);
            // Each chunk gets its own ChunkSettings instance from chunkSettings().
            ChunkDictionary.Add(keyId, new ChunkUnit(tChunk, chunkSettings()));
        }
    }

    private void ClosureChunk()
    {
        // A direction counts as an outer face when the neighbouring cell in that direction has no
        // chunk; Axis and AxisArea offsets are checked in both signs.
        foreach (KeyValuePair<Vector3, ChunkUnit> chunk in ChunkDictionary)
        {
            List<Vector3> faces = new List<Vector3>();

            for (int i = 0; i < MCModel.Axis.Length; i++)
            {
                if (!ChunkDictionary.ContainsKey(chunk.Key + MCModel.Axis[i]))
                {
                    faces.Add(MCModel.Axis[i]);
                }
                if (!ChunkDictionary.ContainsKey(chunk.Key + -MCModel.Axis[i]))
                {
                    faces.Add(-MCModel.Axis[i]);
                }
            }

            for (int j = 0; j < MCModel.AxisArea.Length; j++)
            {
                if (!ChunkDictionary.ContainsKey(chunk.Key + MCModel.AxisArea[j]))
                {
                    faces.Add(MCModel.AxisArea[j]);
                }
                if (!ChunkDictionary.ContainsKey(chunk.Key + -MCModel.AxisArea[j]))
                {
                    faces.Add(-MCModel.AxisArea[j]);
                }
            }

            // The chunk uses these faces to pick wall noise for its boundary blocks, so they must
            // be set before StartMarching.
            chunk.Value.SetOuterFaces(faces);
            OuterFacingChunks.Add(chunk.Key, chunk.Value);
        }

        StartMarching();
    }

    Vector3 GetBezierPoint(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, float t)
    {
        // Cubic Bernstein form (1-t)^3 p1 + 3(1-t)^2 t p2 + 3(1-t) t^2 p3 + t^3 p4: t = 0 gives
        // p1, t = 1 gives p4, and at t = 0.5 the weights are 1/8, 3/8, 3/8, 1/8.
        return (UUtility.Pow(1 - t, 3)) * p1 + 3 * UUtility.Pow(1 - t, 2) * t * p2 + 3 * (1 - t) * UUtility.Pow(t, 2) * p3 + UUtility.Pow(t, 3) * p4;
    }

    Vector3 GetRandomPoint()
    {
        // Each component is drawn from the range -RandomScale to RandomScale on its axis.
        Vector3 tPoint = new Vector3(Random.Range(-RandomScale.x, RandomScale.x), Random.Range(-RandomScale.y, RandomScale.y), Random.Range(-RandomScale.z, RandomScale.z));
        // A component whose magnitude is below RandomScaleMin is shifted by RandomScaleMin in the
        // direction Signum gives, moving it away from the origin plane on that axis.
        return new Vector3(Abs(tPoint.x) < RandomScaleMin.x ? tPoint.x + RandomScaleMin.x * Signum(tPoint.x) : tPoint.x, Abs(tPoint.y) < RandomScaleMin.y ? tPoint.y + RandomScaleMin.y * Signum(tPoint.y) : tPoint.y, Abs(tPoint.z) < RandomScaleMin.z ? tPoint.z + RandomScaleMin.z * Signum(tPoint.z) : tPoint.z);
    }

    List<Vector3> GetBlocksInRadius(Vector3 size)
    {
        return GetBlocksInRadius(size, true);
    }

    List<Vector3> GetBlocksInRadius(Vector3 size, bool absolute = false)
    {
        List<Vector3> blocks = GetBlocksInCube(size);

        if (absolute)
        {
            // Array til at holde blocks i sfæren
            List<Vector3> blocksInSphere = new List<Vector3>();

            foreach (Vector3 block in blocks)
            {
                // Keeps offsets inside the ellipsoid with semi-axes size, (x/sx)^2 + (y/sy)^2 +
                // (z/sz)^2 <= 1; with size (2,2,2), (1,1,1) sums to 0.75 and stays, while (2,1,0)
                // sums to 1.25 and is dropped.
                if (1 >= (UUtility.Pow(Abs(block.x), 2) / UUtility.Pow(size.x, 2)) + (UUtility.Pow(Abs(block.y), 2) / UUtility.Pow(size.y, 2)) + (UUtility.Pow(Abs(block.z), 2) / UUtility.Pow(size.z, 2)))
                {
                    blocksInSphere.Add(block);
                }
            }
            return blocksInSphere;
        }
        else
        {
            return blocks;
        }
    }

    public void UpdateChunksSettings()
    {
        foreach (KeyValuePair<Vector3, ChunkUnit> chunk in ChunkDictionary)
        {
            chunk.Value.UpdateSettings(chunkSettings());
        }
    }

    public void StartMarching()
    {
        // Chunks are marched one after another within the calling frame, each rebuilding its whole
        // mesh.
        foreach (KeyValuePair<Vector3, ChunkUnit> chunk in ChunkDictionary)
        {
            chunk.Value.March();
        }
    }

    ChunkSettings chunkSettings()
    {
        // CIDebugMode, not DebugMode, drives the chunks' own debug drawing.
        ChunkSettings newSettings = new ChunkSettings();
        newSettings.ChunkSize = chunkSize;
        newSettings.NoiseScale = NoiseScale;
        newSettings.WallNoiseScale = WallNoiseScale;
        newSettings.Invert = Invert;
        newSettings.SurfaceLevel = SurfaceLevel;
        newSettings.SmoothSurface = SmoothSurface;
        newSettings.FlatShade = FlatShade;
        newSettings.DebugMode = CIDebugMode;

        return newSettings;
    }
}
