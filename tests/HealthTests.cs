/*
 * Checks HealthSystem damage against its bar's x scale, the random colours enemies get, and the
 * gizmos of a cave scene with a guided chunk, each scene built through Scenes after SceneTest has
 * cleared the last.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HealthTests : SceneTest
{
    [Fact]
    public void DamageKeepsHealthWithinZeroToHundredOnTheBarAndNeedsNoBar()
    {
        HealthSystem enemy = Scenes.MakeEnemy(true);
        HealthSystem barless = Scenes.MakeEnemy(false);
        Scenes.Frames(1);
        Transform bar = enemy.GetComponentInChildren<HealthBar>().transform;

        // The bar's x scale follows health over 100, clamped: 30 damage gives 0.7, 200 more would
        // reach -1.3 but stays 0, and -500 heals only up to 1.
        enemy.DealDamage(30);
        Assert.Equal(0.7f, bar.localScale.x, 5);
        enemy.DealDamage(200);
        Assert.Equal(0, bar.localScale.x);
        enemy.DealDamage(-500);
        Assert.Equal(1, bar.localScale.x);
        // An enemy made without a bar must take damage without throwing.
        barless.DealDamage(30);
    }

    [Fact]
    public void EnemiesTakeRandomOpaqueColours()
    {
        HealthSystem[] enemies = { Scenes.MakeEnemy(false), Scenes.MakeEnemy(false) };
        Scenes.Frames(1);
        Color first = enemies[0].GetComponent<Renderer>().material.color;
        Color second = enemies[1].GetComponent<Renderer>().material.color;
        Assert.Equal(1, first.a);
        Assert.All(new[] { first.r, first.g, first.b }, value => Assert.InRange(value, 0, 1));
        Assert.NotEqual(first, second);
    }

    [Fact]
    public void DebugGizmosDrawCurvePointsChunkBoundsGuidesAndTheDummy()
    {
        BezierChunk cave = Scenes.MakeGizmoScene(out ChunkInternal guided);
        Scenes.Frames(1);

        Scenes.DrawGizmos();
        Assert.InRange(Gizmos.drawn.Count(draw => draw.shape == "sphere" && draw.color.Equals(Color.blue)), 10, 11);
        // The stub records the radius in every size component, so (2, 2, 2) is the one sphere of
        // radius 2.
        Assert.Single(Gizmos.drawn, draw => draw.shape == "sphere" && draw.size == new Vector3(2, 2, 2));
        Assert.Equal(6, Gizmos.drawn.Count(draw => draw.color.Equals(Color.yellow)));
        foreach (ChunkInternal chunk in Scenes.Chunks(cave).Append(guided))
        {
            Assert.Contains(Gizmos.drawn, draw => draw.centre == chunk.transform.position && draw.size == chunk.ChunkSize && draw.color.Equals(Color.red));
            Assert.Contains(Gizmos.drawn, draw => draw.centre == chunk.transform.position && draw.size == UUtility.RoundToOdd(chunk.ChunkSize) && draw.color.Equals(Color.green));
        }

        cave.ShowPoints = false;
        // The record must start empty on each draw, or the blue spheres of the first draw would
        // still be found.
        Scenes.DrawGizmos();
        Assert.DoesNotContain(Gizmos.drawn, draw => draw.color.Equals(Color.blue));

        guided.transform.position = new Vector3(0, 50, 0);
        Scenes.Frames(1);
        Scenes.DrawGizmos();
        Assert.Equal(6, Gizmos.drawn.Count(draw => draw.color.Equals(Color.yellow)));
    }
}
