/*
 * Checks the colours of a point cloud against its threshold, one pixel of LevelMap's texture
 * against two Perlin layers, and UNoise's octave sum against Mathf.PerlinNoise.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NoiseTests : SceneTest
{
    [Fact]
    public void PointsAreGreyByTheirNormalisedNoiseAboveTheadAndRedBelow()
    {
        Scenes.MakePoints();
        Scenes.Frames(1);
        Color[] colors = Scenes.PointColors();
        Color[] grey = colors.Where(color => color.r == color.g && color.g == color.b).ToArray();
        Assert.Equal(1000, colors.Length);
        Assert.All(colors.Except(grey), color => Assert.Equal(new Color(1, 0, 0, 1), color));
        Assert.All(grey, color => Assert.True(color.r > 0.5f));
        Assert.Equal(1f, grey.Max(color => color.r));
        Assert.NotEmpty(colors.Except(grey));

        Scenes.Clear();
        // Noise is normalised so the brightest point is 1; a value equal to thead is not above it,
        // so every point turns red.
        Scenes.MakePoints().thead = 1;
        Scenes.Frames(1);
        Assert.All(Scenes.PointColors(), color => Assert.Equal(new Color(1, 0, 0, 1), color));
    }

    [Fact]
    public void MapPixelIsTheMeanOfItsTwoPerlinLayers()
    {
        LevelMap map = Scenes.MakeMap();
        Texture2D texture = map.GetComponent<Renderer>().material.mainTexture;
        float first = Mathf.PerlinNoise(3f / 256 * map.scale1, 7f / 256 * map.scale1);
        float second = Mathf.PerlinNoise(3f / 256 * map.scale2 + map.xOffset2, 7f / 256 * map.scale2);
        Assert.Equal(256, texture.width);
        // Pixel (3, 7) sits at 7 * 256 + 3, as the stub's SetPixel lays out rows.
        Assert.Equal((first + second) / 2, texture.GetPixels()[7 * 256 + 3].g, 5);
    }

    [Fact]
    public void NoiseGridAddsEachOctaveAtItsFrequencyAndAmplitude()
    {
        UNoise.GenrateNoise(20f, 1, 0.5f, 2f);
        Assert.Equal(Mathf.PerlinNoise(13 / 20f, 27 / 20f), UNoise.GetNoiseAt(13, 27), 5);

        UNoise.GenrateNoise(20f, 2, 0.5f, 2f);
        // The second octave doubles the coordinates to (26, 54) and weighs 0.5, and the octaves
        // are summed without dividing.
        Assert.Equal(Mathf.PerlinNoise(13 / 20f, 27 / 20f) + 0.5f * Mathf.PerlinNoise(26 / 20f, 54 / 20f), UNoise.GetNoiseAt(13, 27), 5);
    }
}
