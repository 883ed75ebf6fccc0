// Stand-in of the Unity engine for running the scripts here: meshes, renderers, textures, the character
// controller on one flat ground at y = 0, gizmos recorded instead of drawn, the cursor and attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        /// <summary>
        /// Fields hand out the array itself; Unity's vertices and triangles getters return copies.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
        }

        /// <summary>
        /// Unity rebuilds normals from the triangles; this stub does nothing.
        /// </summary>
        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        Mesh filterMesh;

        public Mesh mesh
        {
            get => filterMesh ??= new Mesh();
            set => filterMesh = value;
        }
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh;
    }

    public class Material : Object
    {
        public Color color;
        public Texture2D mainTexture;
    }

    public class Renderer : Component
    {
        Material rendererMaterial;

        public bool enabled = true;
        public Material material => rendererMaterial ??= new Material();
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Texture2D : Object
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();

        public void Apply()
        {
        }
    }

    public class CharacterController : Component
    {
        public bool enabled = true;
        public bool isGrounded { get; private set; }

        /// <summary>
        /// Unity sweeps the capsule against colliders; here only the plane y = 0 stops the move,
        /// and isGrounded is true only for a move that would end below it.
        /// </summary>
        public void Move(Vector3 motion)
        {
            Vector3 next = transform.position + motion;
            isGrounded = next.y < 0;
            if (isGrounded)
            {
                next.y = 0;
            }
            transform.position = next;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Gizmos
    {
        public static Color color;
        public static readonly List<(string shape, Vector3 centre, Vector3 size, Color color)> drawn = new List<(string, Vector3, Vector3, Color)>();

        public static void DrawSphere(Vector3 center, float radius) => drawn.Add(("sphere", center, Vector3.one * radius, color));
        public static void DrawWireCube(Vector3 center, Vector3 size) => drawn.Add(("wirecube", center, size, color));
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}

// Holds nothing the scripts use; a namespace is only seen through a type in it.
namespace UnityEngine.Rendering
{
    class Namespace
    {
    }
}
