/*
 * Streams chunks around a tracked object. Every frame, chunks farther than range cells from the
 * object are hidden; then a fixed pattern of cell offsets around the object's cell is walked, and
 * chunks within range are shown or created. ChunkDictionary keeps every chunk ever made, which is
 * only toggled through its renderer, while VisibleChunks holds the shown subset. ChunkUnit wraps
 * each instantiated chunk, caching its renderer and ChunkInternal and forwarding settings, outer
 * faces and March calls, and ChunkSettings carries the values a manager hands to a chunk.
 */
using System.Collections.Generic;
using UnityEngine;
using static UUtility;
using static MCModel;

public class ChunkManger : MonoBehaviour
{
    public GameObject playerDummy;
    public GameObject ChunkPrefab;

    /// <summary>
    /// Radius in chunk cells: offsets use integers below range, and the distance test accepts up to
    /// range.
    /// </summary>
    public float range = 5;
    public bool testing;

    public float NoiseScale = 16f;
    [Range(-1, 1)] public float SurfaceLevel = 0f;
    public bool SmoothSurface = false;
    /// <summary>
    /// Not in the inspector, so chunks made here always get flat shading.
    /// </summary>
    bool FlatShade = true;

    public float test;
    public float test2;

    // For testing in inspector
    public bool DebugMode = false;


    /// <summary>
    /// Every chunk ever created, keyed by cell; none are destroyed, only hidden.
    /// </summary>
    private Dictionary<Vector3, ChunkUnit> ChunkDictionary = new Dictionary<Vector3, ChunkUnit>();
    private Dictionary<Vector3, ChunkUnit> VisibleChunks = new Dictionary<Vector3, ChunkUnit>();

    /// <summary>
    /// Keys gathered during the visibility pass and removed after it, since the dictionary cannot
    /// change while it is being enumerated.
    /// </summary>
    private List<Vector3> RemoveRefenceToChunks = new List<Vector3>();

    [HeaderAttribute("ChunkSettings")]
    public Vector3 chunkSize;

    void Start()
    {
    }

    void Update()
    {
        // Runs every frame, so the offset list is rebuilt every frame.
        UpdateChunks();
    }

    void OnDrawGizmos()
    {
    }

    void UpdateChunks()
    {
        Vector3 centroidPoint = playerDummy.transform.position;
        List<Vector3> allchunkPositions = GetChunkRelativePositions();

        // Set all previously Visible Chunks as Non-Visible
        UpdateVisibleChunks(centroidPoint);

        foreach (Vector3 position in allchunkPositions)
        {
            // the centroid Point of all the Chunks
            // Position Rounded of Centroided Point
            // Chunks amount away from Centroid Point
            // Chunk to check weather it should be visible/enabled or not
            Vector3 chunkPoint = SnapToGrid(centroidPoint, chunkSize);
            // Cell key of the tracked object, its snapped position divided by chunkSize, which is
            // the same for every offset in this loop.
            Vector3 chunkKeyPoint = DivideVecter(chunkPoint, chunkSize);
            Vector3 checkChunkPoint = chunkKeyPoint + position;

            // Distance from the object's unsnapped position in cell units to the candidate cell,
            // so the shown region follows the object smoothly rather than jumping cell by cell.
            float checkDistance = Vector3.Distance(DivideVecter(centroidPoint, chunkSize), checkChunkPoint);
            if (Mathf.Abs(checkDistance) <= range)
            {
                if (ChunkDictionary.ContainsKey(checkChunkPoint))
                {
                    // Only hidden chunks are re-added: a shown chunk is already in VisibleChunks,
                    // and a second Add with the same key would throw.
                    if (ChunkDictionary[checkChunkPoint].IsVisible() == false)
                    {
                        ChunkDictionary[checkChunkPoint].SetVisible(true);
                        VisibleChunks.Add(checkChunkPoint, ChunkDictionary[checkChunkPoint]);
                    }
                }
                else
                {
                    // New chunk placed at key times chunkSize; the ChunkUnit constructor applies
                    // settings, but this path never calls March.
                    GameObject tChunk = Instantiate(ChunkPrefab, MultiplyVecter(checkChunkPoint, chunkSize), Quaternion.identity, transform);
                    ChunkDictionary.Add(checkChunkPoint, new ChunkUnit(tChunk, chunkSettings()));
                    VisibleChunks.Add(checkChunkPoint, ChunkDictionary[checkChunkPoint]);
                }
            }
        }
    }

    /// <summary>
    /// Change the status of all VisibleChunks to non-visible that are outside range of centroidPoint, and delete reference from VisibleChunks.
    /// </summary>
    /// <param name="centroidPoint"> The middle point of the cameras frustum-trapezoid </param>
    void UpdateVisibleChunks(Vector3 centroidPoint)
    {
        // Uses the same unsnapped distance as UpdateChunks, so a chunk is hidden exactly when it
        // would fail the show test.
        foreach (KeyValuePair<Vector3, ChunkUnit> chunk in VisibleChunks)
        {
            float checkDistance = Vector3.Distance(DivideVecter(centroidPoint, chunkSize), chunk.Key);
            if (Mathf.Abs(checkDistance) > range)
            {
                chunk.Value.SetVisible(false);
                RemoveRefenceToChunks.Add(chunk.Key);
            }
        }

        foreach (Vector3 removeChunk in RemoveRefenceToChunks)
        {
            VisibleChunks.Remove(removeChunk);
        }

        RemoveRefenceToChunks.Clear();
    }

    ChunkSettings chunkSettings()
    {
        // WallNoiseScale and Invert are not set here, so chunks get the ChunkSettings defaults of
        // 4 and false.
        ChunkSettings newSettings = new ChunkSettings();
        newSettings.ChunkSize = chunkSize;
        newSettings.NoiseScale = NoiseScale;
        newSettings.SurfaceLevel = SurfaceLevel;
        newSettings.SmoothSurface = SmoothSurface;
        newSettings.FlatShade = FlatShade;
        newSettings.DebugMode = DebugMode;

        return newSettings;
    }

    /// <summary>
    /// Get all chunk positions that must be updated
    /// </summary>
    /// <returns></returns>
    List<Vector3> GetChunkRelativePositions()
    {
        List<Vector3> chunkScanBlocks = new List<Vector3>();

        // Axis offsets come first, followed by the off-axis offsets.
        GetRelativeChunksOnAxis(ref chunkScanBlocks);
        GetRelativeChunksInVolume(ref chunkScanBlocks);

        return chunkScanBlocks;
    }

    List<Vector3> GetRelativeChunksOnAxis(ref List<Vector3> chunkBlocks)
    {
        // i runs over integers below range; with range 5 that is 0 to 4.
        for (int i = 0; i < range; i++)
        {
            for (int j = 0; j < MCModel.Axis.Length; j++)
            {
                Vector3 chunkToCheck = MCModel.Axis[j] * i;

                chunkBlocks.Add(chunkToCheck);
                // At i = 0 the offset is zero, so it is added once and the rest of that pass is
                // skipped.
                if (i == 0 & j == 0)
                {
                    break;
                }
                // Each nonzero axis step is added in both signs.
                chunkBlocks.Add(-chunkToCheck);
            }
        }

        return chunkBlocks;
    }

    List<Vector3> GetRelativeChunksInVolume(ref List<Vector3> chunkBlocks)
    {
        for (int x = 0; x < range; x++)
        {
            for (int y = 0; y < range; y++)
            {
                for (int z = 0; z < range; z++)
                {
                    Vector3 chunkToCheck = new Vector3(x, y, z);
                    // All three coordinates nonzero: every Volume pattern is applied to (x,y,z)
                    // and to its negation.
                    if (x != 0 & y != 0 & z != 0)
                    {
                        for (int i = 0; i < MCModel.Volume.Length; i++)
                        {
                            chunkBlocks.Add(MultiplyVecter(MCModel.Volume[i], chunkToCheck));
                            chunkBlocks.Add(MultiplyVecter(MCModel.Volume[i], -chunkToCheck));
                        }
                    }
                    else
                    {
                        // Exactly two nonzero coordinates match one of the checks below; offsets
                        // with one or no nonzero coordinate add nothing here, since the axis pass
                        // covers them.
                        if (x != 0 & y != 0)
                        {
                            // Each plane uses two AxisArea multipliers, each added in both signs.
                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[0], chunkToCheck));
                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[0], -chunkToCheck));

                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[1], chunkToCheck));
                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[1], -chunkToCheck));
                        }
                        if (y != 0 & z != 0)
                        {
                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[2], chunkToCheck));
                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[2], -chunkToCheck));

                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[3], chunkToCheck));
                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[3], -chunkToCheck));
                        }
                        if (z != 0 & x != 0)
                        {
                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[4], chunkToCheck));
                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[4], -chunkToCheck));

                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[5], chunkToCheck));
                            chunkBlocks.Add(MultiplyVecter(MCModel.AxisArea[5], -chunkToCheck));
                        }
                    }
                }
            }
        }
        return chunkBlocks;
    }
}

/// <summary>
/// Handle for one chunk GameObject; the prefab must carry a MeshRenderer and a ChunkInternal, which
/// are looked up once in the constructor.
/// </summary>
public class ChunkUnit
{
    private GameObject chunk;
    private MeshRenderer chunkRenderer;
    private ChunkInternal chunkInternal;

    private ChunkSettings chunkSettings;

    public ChunkUnit(GameObject newChunk, ChunkSettings settings)
    {
        chunk = newChunk;
        chunkRenderer = chunk.GetComponent<MeshRenderer>();
        chunkInternal = chunk.GetComponent<ChunkInternal>();
        // Settings are applied at construction, which also clears the chunk's noise cache.
        UpdateSettings(settings);
    }

    public void March()
    {
        chunkInternal.March();
    }

    public void SetVisible(bool visible)
    {
        // Only the renderer is toggled; the GameObject and its collider stay active.
        chunkRenderer.enabled = visible;
    }

    public bool IsVisible()
    {
        return chunkRenderer.enabled;
    }

    public GameObject GetChunk()
    {
        return chunk;
    }

    /// <summary>
    /// The same list object that is also handed to the ChunkInternal.
    /// </summary>
    List<Vector3> outerFaces = new List<Vector3>();

    public void UpdateSettings(ChunkSettings settings)
    {
        chunkSettings = settings;
        chunkInternal.UpdateSettings(chunkSettings);
    }

    public void SetOuterFaces(List<Vector3> faces)
    {
        outerFaces = faces;
        chunkInternal.SetOuterFaces(faces);
    }
}

/// <summary>
/// Plain value carrier; any property a manager leaves unset keeps these defaults.
/// </summary>
public class ChunkSettings
{
    public bool Invert { get; set; } = false;

    public Vector3 ChunkSize { get; set; }
    public float NoiseScale { get; set; } = 16f;
    public float WallNoiseScale { get; set; } = 4f;
    public float SurfaceLevel { get; set; } = 0;
    public bool SmoothSurface { get; set; } = false;
    public bool FlatShade { get; set; } = true;
    public bool DebugMode { get; set; } = false;
}
