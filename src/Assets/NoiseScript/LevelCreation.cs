/*
 * Spawns a copy of the point prefab at every integer position from -5 to 4 on each axis, 1000 in
 * all, and colours each copy by a 3D simplex noise sample when the object starts. Samples go into
 * pv and the spawned objects into points in the same loop order, so one index pairs them. Later
 * passes find the sample range, map each sample with it and pick a colour. Awake caches the
 * MeshFilter's mesh, which MakeMeshData and CreateMesh fill with one triangle.
 */
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

[RequireComponent(typeof(MeshFilter))]
public class LevelCreation : MonoBehaviour
{
    Mesh mesh ;
    Vector3[] vectors;
    int[] triangles;
    private List<float> pv = new  List<float>();
    private List<GameObject> points = new List<GameObject>();
    /// <summary>
    /// High and Low start at 0, so the range found later always includes 0, even when every sample
    /// has the same sign.
    /// </summary>
    private float High = 0f;
    private float Low = 0f;
    public float noiseScale = .5f;
    public GameObject point ;
    public Vector3 test ;
    public float test2;
    private Dictionary<GameObject,float> pointValues = new Dictionary<GameObject, float>();
    [Range(0,1)]
    public float thead = .5f;
    
    void Awake()
    {
         mesh = GetComponent<MeshFilter>().mesh;
    }
    void Start()
    {
        ShowNoiseAtPoint();
    }
    private void MakeMeshData()
    {
        vectors = new Vector3[]
        {
          new Vector3( 0 , 0 , 0), new Vector3( 0 , 0 , 1), new Vector3( 1 , 0 , 0)
        };
        triangles = new int[]
        {
            0 , 1, 2
        };

    }
    private void CreateMesh()
    {
        mesh.Clear();
        mesh.vertices = vectors;
        mesh.triangles = triangles;

    }
    private void ShowNoiseAtPoint()
    {
        int WidthPoint = 5;
        int HeightPoint = 5;
        int DepthPoint = 5;
        for (int i = -WidthPoint ; i<WidthPoint ; i++)
        {
            for(int j = -HeightPoint; j< HeightPoint; j++)
            {
                for(int d = -DepthPoint; d<DepthPoint ;d++)
                {
                    // Noise is sampled at the grid position scaled by noiseScale, while the object
                    // sits at the unscaled position: with 0.5, the point at (-5, 0, 2) samples
                    // (-2.5, 0, 1).
                    Vector3 TempVector = new Vector3(
                        i * noiseScale, j * noiseScale, d * noiseScale
                        );
                    pv.Add(UUtility.Simplex3D(TempVector, 1f));
                    points.Add(Instantiate(point, new Vector3(i, j, d),
                      Quaternion.identity)); 
                }
            }
        }

        for (int i = 0;i<pv.Count;i++)
        {
            if (pv[i] > High)
            {
                High = pv[i];
            }if (pv[i] < Low)
            {
                Low = pv[i];
            }
        }

        for (int c = 0; c < points.Count; c++)
        {
          float value = UUtility.UnClamp(pv[c], Low, High, 0, 1);
            pointValues.Add(points[c], value);
            // Values above thead get a grey of that brightness and the rest get red; the point
            // prefab must carry a PointColor component.
            if (value > thead)
            {
                Color tempColor = new Color(value, value, value, 1);
                points[c].GetComponent<PointColor>().SetColor(tempColor); 
            }
            else
            {
                points[c].GetComponent<PointColor>().SetColor(new Color(1, 0, 0, 1));
            }
            
        }
    }

}
