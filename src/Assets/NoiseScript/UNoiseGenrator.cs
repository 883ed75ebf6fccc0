/*
 * Fills a fixed 256 by 256 table with fractal Perlin noise, summing numOctaves layers per cell,
 * and GetNoiseAt reads cells back; until GenrateNoise runs, every read returns 0.
 */
using UnityEngine;

public static class UNoise
{
    private static float[,] TDNoise = new float[256, 256];
    public static void GenrateNoise(float scale, int numOctaves, float persistence, float lacunarity)
    {
        for (int i = 0; i < 256; i++)
        {
            for (int j = 0; j < 256; j++)
            {
                float noiseH = 0f;
                float frequency = 1f;
                float amplitude = 1f;

                // Each octave multiplies amplitude by persistence and frequency by lacunarity:
                // with 0.5 and 2, three octaves add noise at frequencies 1, 2 and 4, weighted 1,
                // 0.5 and 0.25.
                for (int o = 0; o < numOctaves; o++)
                {
                    float x = (((i) / scale) * frequency) ;
                    float y = (((j) / scale) * frequency) ;
                    float baseNoise = Mathf.PerlinNoise(x, y);

                    noiseH += baseNoise * amplitude;
                    amplitude *= persistence;
                    frequency *= lacunarity;
                }

                if (noiseH > float.MaxValue)
                {
                    noiseH = float.MaxValue;
                }
                else if (noiseH < float.MinValue)
                {
                    noiseH = float.MinValue;
                }

                TDNoise[i, j] = noiseH;// ****** Only 3 dimentions are neaded i,j  and Value at (i,j).

            }
        }


    }

    /// <summary>
    /// x and y must each lie in 0 to 255, or the array access throws.
    /// </summary>
    public static float GetNoiseAt(int x, int y)
    {
        return TDNoise[x, y];
    }
}
