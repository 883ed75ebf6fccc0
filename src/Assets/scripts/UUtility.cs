/*
 * Static maths helpers for the scripts: range remapping, per-component vector arithmetic and grid
 * snapping, small numeric helpers, whole points in a cube, and seeded 3D simplex noise. Simplex3D
 * finds the simplex around a point and sums four corner contributions from SimplexCorner. Both
 * read one permutation table of 0..255, shuffled once when the class is first used. Because the
 * table is fixed, a position gives the same value on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public static class UUtility
{
    static readonly int[] permutation = Permutation();

    /// <summary>
    /// Maps value from min..max onto newMin..newMax, without clamping
    /// </summary>
    public static float UnClamp(float value, float min, float max, float newMin, float newMax)
    {
        // For example, 5 in 0..10 mapped onto 100..200 gives 150, and 15 gives 250 because nothing
        // is clamped; min equal to max divides by zero.
        return newMin + (value - min) * (newMax - newMin) / (max - min);
    }

    public static void UnClamp(ref float value, float min, float max, float newMin, float newMax)
    {
        value = UnClamp(value, min, max, newMin, newMax);
    }

    public static void lerpToValue(float target, float speed, ref float value)
    {
        // Closes the fraction speed * deltaTime of the gap on each call: from 0 toward 10 at speed
        // 5 and 0.02 seconds this gives 1. With a fraction above 1 it overshoots the target.
        value += (target - value) * speed * Time.deltaTime;
    }

    public static Vector3 MultiplyVecter(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public static Vector3 DivideVecter(Vector3 a, Vector3 b)
    {
        // A zero component of b gives infinity or NaN in that component.
        return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public static Vector3 SnapToGrid(Vector3 position, Vector3 grid)
    {
        // (13, 4, -5) on an 8 grid scales to (1.625, 0.5, -0.625) and rounds to (2, 0, -1), since
        // Mathf.Round takes a half to the even number, giving (16, 0, -8).
        return MultiplyVecter(RoundToVectorInt(DivideVecter(position, grid)), grid);
    }

    public static float Pow(float value, int power)
    {
        float result = 1;
        // A power of zero or below returns 1.
        for (int i = 0; i < power; i++)
        {
            result *= value;
        }
        return result;
    }

    public static float Abs(float value)
    {
        return value < 0 ? -value : value;
    }

    public static float Signum(float value)
    {
        return value > 0 ? 1 : value < 0 ? -1 : 0;
    }

    /// <summary>
    /// Every whole point from -half to half on each axis
    /// </summary>
    public static List<Vector3> GetBlocksInCube(Vector3 half)
    {
        List<Vector3> blocks = new List<Vector3>();
        // Runs from -floor(half) up to half inclusive: half 2 gives -2..2, five points; half 1.5
        // gives -1..1, three points; a negative half gives none.
        for (float x = -Mathf.Floor(half.x); x <= half.x; x++)
        {
            for (float y = -Mathf.Floor(half.y); y <= half.y; y++)
            {
                for (float z = -Mathf.Floor(half.z); z <= half.z; z++)
                {
                    blocks.Add(new Vector3(x, y, z));
                }
            }
        }
        return blocks;
    }

    public static Vector3 RoundToVectorInt(Vector3 vector)
    {
        return new Vector3(Mathf.Round(vector.x), Mathf.Round(vector.y), Mathf.Round(vector.z));
    }

    /// <summary>
    /// Rounded, an even component up to the next odd one: the blocks GetBlocksInCube gives on each axis for half the size
    /// </summary>
    public static Vector3 RoundToOdd(Vector3 vector)
    {
        Vector3 rounded = RoundToVectorInt(vector);
        // 4 becomes 5, 3.6 rounds to 4 and becomes 5, 3 stays 3, and -2 becomes -1 because its
        // remainder is zero.
        return rounded + new Vector3(rounded.x % 2 == 0 ? 1 : 0, rounded.y % 2 == 0 ? 1 : 0, rounded.z % 2 == 0 ? 1 : 0);
    }

    /// <summary>
    /// 0, 1, 2 for x, y, z alone; 3, 4, 5 for x and y, y and z, z and x
    /// </summary>
    public static int Case(Vector3 direction)
    {
        // Checked in this order, so a direction with all three components non-zero gives 3, and
        // the zero vector falls through to 2.
        if (direction.x != 0 & direction.y != 0)
            return 3;
        if (direction.y != 0 & direction.z != 0)
            return 4;
        if (direction.z != 0 & direction.x != 0)
            return 5;
        if (direction.x != 0)
            return 0;
        return direction.y != 0 ? 1 : 2;
    }

    public static int[] GetArrayAt(int[,] table, int row)
    {
        int[] array = new int[table.GetLength(1)];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = table[row, i];
        }
        return array;
    }

    /// <summary>
    /// 3D simplex noise at position / scale, mapped from -1..1 to 0..255
    /// </summary>
    public static float Simplex3D(Vector3 position, float scale)
    {
        // Skews by a third of the coordinate sum to find the cell, then unskews by a sixth of the
        // cell's sum, so d is the offset from the cell's first corner.
        Vector3 p = position / scale;
        float skew = (p.x + p.y + p.z) / 3f;
        Vector3 cell = new Vector3(Mathf.Floor(p.x + skew), Mathf.Floor(p.y + skew), Mathf.Floor(p.z + skew));
        Vector3 d = p - cell + Vector3.one * ((cell.x + cell.y + cell.z) / 6f);

        // The simplex holding d is reached from its first corner by two steps, largest component first
        Vector3 step1, step2;
        if (d.x >= d.y & d.x >= d.z)
        {
            step1 = new Vector3(1, 0, 0);
            step2 = d.y >= d.z ? new Vector3(1, 1, 0) : new Vector3(1, 0, 1);
        }
        else if (d.y >= d.z)
        {
            step1 = new Vector3(0, 1, 0);
            step2 = d.x >= d.z ? new Vector3(1, 1, 0) : new Vector3(0, 1, 1);
        }
        else
        {
            step1 = new Vector3(0, 0, 1);
            step2 = d.x >= d.y ? new Vector3(1, 0, 1) : new Vector3(0, 1, 1);
        }

        // Each later corner's offset gains another sixth from unskewing; for the last corner,
        // three sixths is the half added back.
        float noise = SimplexCorner(cell, Vector3.zero, d)
            + SimplexCorner(cell, step1, d - step1 + Vector3.one / 6f)
            + SimplexCorner(cell, step2, d - step2 + Vector3.one / 3f)
            + SimplexCorner(cell, Vector3.one, d - Vector3.one / 2f);

        // 32 * noise + 1 scaled by 127.5 maps -1/32 to 0 and 1/32 to 255; a zero sum gives 127.5.
        return (32f * noise + 1) * 127.5f;
    }

    static float SimplexCorner(Vector3 cell, Vector3 step, Vector3 d)
    {
        // Corners farther than the square root of 0.6 add nothing, and nearer ones fall off as t
        // to the fourth power.
        float t = 0.6f - d.x * d.x - d.y * d.y - d.z * d.z;
        if (t < 0)
            return 0;

        Vector3 corner = cell + step;
        // Masking with 255 wraps each coordinate and each sum into the table, negatives included,
        // so the pattern repeats every 256 cells; % 12 picks the gradient.
        int hash = permutation[((int)corner.x + permutation[((int)corner.y + permutation[(int)corner.z & 255]) & 255]) & 255] % 12;

        // One of the twelve gradients (+-1, +-1, 0), (+-1, 0, +-1), (0, +-1, +-1)
        float a = (hash & 1) == 0 ? 1 : -1;
        float b = (hash & 2) == 0 ? 1 : -1;
        // Hash 0..3 uses x and y, 4..7 uses x and z, and 8..11 uses y and z; bits 0 and 1 set the
        // two signs.
        float dot = hash < 4 ? a * d.x + b * d.y : hash < 8 ? a * d.x + b * d.z : a * d.y + b * d.z;
        return t * t * t * t * dot;
    }

    static int[] Permutation()
    {
        int[] values = new int[256];
        for (int i = 0; i < 256; i++)
        {
            values[i] = i;
        }
        // The fixed seed makes the shuffle repeat from run to run.
        new System.Random(1).Shuffle(values);
        return values;
    }
}
