/*
 * Checks MCModel's case tables and UUtility's sizing helpers directly, then builds chunks through
 * Scenes and inspects them after frames pass: cave and terrain meshes, closure walls drawn as
 * gizmos, settings reaching chunks, renderers toggled by the player dummy's distance, and the
 * options of one ChunkInternal, which March sets up the same way each time so two options compare
 * vertex for vertex.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChunkTests : SceneTest
{
    [Fact]
    public void TriangleTableCutsExactlyTheEdgesBetweenInsideAndOutsideCorners()
    {
        // Bit i of sample marks corner i inside. For sample 1 only corner 0 is set, so the row
        // lists just the edges touching corner 0; for 0 and 255 no bits differ and the row is
        // empty.
        for (int sample = 0; sample < 256; sample++)
        {
            int[] row = UUtility.GetArrayAt(MCModel.TriangleTable, sample);
            List<int> edges = row.TakeWhile(edge => edge != -1).ToList();
            Assert.Equal(0, edges.Count % 3);
            for (int edge = 0; edge < 12; edge++)
            {
                int a = MCModel.EdgeIndexes[edge, 0];
                int b = MCModel.EdgeIndexes[edge, 1];
                // Edge ends lie 2 apart: every edge is a cube side, not a face diagonal of about
                // 2.83.
                Assert.Equal(2f, Vector3.Distance(MCModel.CornerTable[a], MCModel.CornerTable[b]));
                Assert.Equal(((sample >> a) & 1) != ((sample >> b) & 1), edges.Contains(edge));
            }
        }
    }

    [Theory]
    [InlineData(10)]
    [InlineData(11)]
    public void OuterEdgeIsTheChunksLastBlock(float size)
    {
        Vector3 chunkSize = new Vector3(size, size, size);
        float lastBlock = UUtility.GetBlocksInCube(UUtility.RoundToVectorInt(chunkSize) / 2).Max(block => block.x);
        Assert.Equal(lastBlock, (UUtility.RoundToOdd(chunkSize) / 2 - Vector3.one / 2).x);
    }

    [Fact]
    public void CaveMarchesEveryChunkAndCreateChunksReplacesThem()
    {
        BezierChunk cave = Scenes.MakeCave();
        Scenes.Frames(1);
        ChunkInternal[] chunks = Scenes.Chunks(cave);
        Assert.NotEmpty(chunks);
        Assert.All(chunks, chunk => Assert.Same(chunk.meshFilter.mesh, chunk.GetComponent<MeshCollider>().sharedMesh));
        Assert.True(Scenes.Triangles(cave) > 0);

        cave.CreateChunks();
        Assert.NotEmpty(Scenes.Chunks(cave));
        Assert.Empty(Scenes.Chunks(cave).Intersect(chunks));
        Assert.DoesNotContain(chunks[0].gameObject, GameObject.Scene);
    }

    [Fact]
    public void ClosureWallsStandOnlyOnFacesWithoutNeighbour()
    {
        BezierChunk cave = Scenes.MakeCave();
        cave.CIDebugMode = true;
        Scenes.Frames(1);
        Scenes.DrawGizmos();
        // Closure walls are the red draws of size one over 1.1, matched exactly by the stub's
        // Vector3 ==.
        HashSet<Vector3> outerBlocks = Gizmos.drawn.Where(draw => draw.color.Equals(Color.red) && draw.size == Vector3.one / 1.1f).Select(draw => draw.centre).ToHashSet();
        HashSet<Vector3> positions = Scenes.Chunks(cave).Select(chunk => chunk.transform.position).ToHashSet();

        foreach (Vector3 position in positions)
        {
            foreach (Vector3 face in MCModel.Axis.Concat(MCModel.Axis.Select(axis => -axis)))
            {
                // Chunks 8 apart share a face halfway, at 4: a marker must stand there exactly
                // when no chunk lies beyond that face.
                bool neighbour = positions.Contains(position + face * 8);
                Assert.Equal(!neighbour, outerBlocks.Contains(position + face * 4));
            }
        }
    }

    [Fact]
    public void AutoUpdatePushesAChangedSettingToEveryChunk()
    {
        BezierChunk cave = Scenes.MakeCave();
        Scenes.Frames(1);
        // With autoUpdate off, the new level and OnValidate leave the chunks at 1.8; once it is
        // on, one frame passes 0.5 to all.
        cave.SurfaceLevel = 0.5f;
        cave.gameObject.SendMessage("OnValidate");
        Scenes.Frames(1);
        Assert.All(Scenes.Chunks(cave), chunk => Assert.Equal(1.8f, chunk.surfaceLevel));

        cave.autoUpdate = true;
        Scenes.Frames(1);
        Assert.All(Scenes.Chunks(cave), chunk => Assert.Equal(0.5f, chunk.surfaceLevel));
    }

    [Fact]
    public void TerrainShowsChunksInRangeHidesTheRestAndShowsThemAgain()
    {
        ChunkManger terrain = Scenes.MakeTerrain();
        Scenes.Frames(2);
        ChunkInternal[] near = Scenes.Chunks(terrain);
        Assert.Equal(27, near.Length);
        Assert.Equal(27, near.Select(chunk => chunk.transform.position).Distinct().Count());
        Assert.True(Scenes.Triangles(terrain) > 0);

        terrain.playerDummy.transform.position = new Vector3(40, 0, 0);
        Scenes.Frames(1);
        Assert.All(near, chunk => Assert.False(chunk.GetComponent<MeshRenderer>().enabled));

        terrain.playerDummy.transform.position = Vector3.zero;
        Scenes.Frames(1);
        // 54 = 27 + 27: chunks made away from the origin are kept, and the first 27 are shown
        // again.
        Assert.Equal(54, Scenes.Chunks(terrain).Length);
        Assert.All(near, chunk => Assert.True(chunk.GetComponent<MeshRenderer>().enabled));
    }

    static ChunkInternal March(bool invert = false, bool flatShade = true, bool smoothPoint = false)
    {
        ChunkInternal chunk = Object.Instantiate(Scenes.ChunkPrefab(true), new Vector3(3, 5, 7), Quaternion.identity).GetComponent<ChunkInternal>();
        chunk.ChunkSize = new Vector3(8, 8, 8);
        chunk.surfaceLevel = 1.8f;
        chunk.Invert = invert;
        chunk.flatShade = flatShade;
        chunk.smoothPoint = smoothPoint;
        Scenes.Frames(1);
        return chunk;
    }

    [Fact]
    public void IndependentChunkMarchesItselfAndAgainWhenMoved()
    {
        ChunkInternal chunk = March();
        Mesh mesh = chunk.meshFilter.mesh;
        Assert.NotEmpty(mesh.triangles);
        // 4.5 is 8 / 2 + 0.5; with the chunk at (3, 5, 7), world z would reach 11.5, so the
        // vertices are local.
        Assert.All(mesh.vertices, vertex => Assert.True(Mathf.Abs(vertex.x) <= 4.5f && Mathf.Abs(vertex.y) <= 4.5f && Mathf.Abs(vertex.z) <= 4.5f));

        Scenes.Frames(1);
        Assert.Same(mesh, chunk.meshFilter.mesh);
        Vector3[] vertices = mesh.vertices;
        chunk.transform.position = new Vector3(30, 0, 0);
        Scenes.Frames(1);
        Assert.NotSame(mesh, chunk.meshFilter.mesh);
        // Moving builds a new Mesh with other local vertices, so the shape follows world position.
        Assert.NotEqual(vertices, chunk.meshFilter.mesh.vertices);
    }

    [Fact]
    public void InvertKeepsTheSurfaceButSwapsSolidAndEmpty()
    {
        Mesh plain = March().meshFilter.mesh;
        Mesh inverted = March(invert: true).meshFilter.mesh;
        Assert.Equal(plain.vertices.ToHashSet(), inverted.vertices.ToHashSet());
        Assert.NotEqual(plain.triangles.Select(i => plain.vertices[i]), inverted.triangles.Select(i => inverted.vertices[i]));
    }

    [Fact]
    public void FlatShadeGivesEachTriangleItsOwnVerticesWhereSharedOnesRepeatNone()
    {
        Mesh flat = March().meshFilter.mesh;
        Mesh shared = March(flatShade: false).meshFilter.mesh;
        // Flat gives one vertex per triangle index; shared stores each position once, and both
        // give the same triangles.
        Assert.Equal(flat.triangles.Length, flat.vertices.Length);
        Assert.Equal(shared.vertices.Length, shared.vertices.Distinct().Count());
        Assert.True(shared.vertices.Length < flat.vertices.Length);
        Assert.Equal(flat.triangles.Select(i => flat.vertices[i]), shared.triangles.Select(i => shared.vertices[i]));
    }

    [Fact]
    public void SmoothPointsLieBetweenCornersWhereMidPointsHalveTheEdge()
    {
        // Each coordinate a multiple of 0.5: 1.5 doubles to 3, remainder 0; 1.25 doubles to 2.5
        // and fails.
        static bool OnHalves(Vector3 v) => v.x * 2 % 1 == 0 && v.y * 2 % 1 == 0 && v.z * 2 % 1 == 0;
        Assert.All(March().meshFilter.mesh.vertices, vertex => Assert.True(OnHalves(vertex)));
        Assert.Contains(March(smoothPoint: true).meshFilter.mesh.vertices, vertex => !OnHalves(vertex));
    }
}
