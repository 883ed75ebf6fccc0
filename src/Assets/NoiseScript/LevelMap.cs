/*
 * Builds two greyscale Perlin noise textures, each from its own size, scale and offset settings,
 * averages them pixel by pixel, and sets the result as this renderer's main texture whenever
 * values change in the editor. CreateTexture fills each texture pixel by pixel through GetColor,
 * which maps pixel indices to noise coordinates, and GenerateTexture then blends the two textures.
 */
using UnityEngine;

public class LevelMap : MonoBehaviour
{
    public int width1 = 256;
    public int height1 = 256;
    public int width2 = 256;
    public int height2 = 256;

    public float scale1 = 20f;
    public float scale2 = 20f;

    public float xOffset1 = 0f;
    public float yOffset1 = 0f;

    public float xOffset2 = 0f;
    public float yOffset2 = 0f;

    public float con1 =0f ;
    public float con2 =0f;
    


    // Start is called before the first frame update
    void Start()
    {
       
    }

    private void OnValidate()
    {
        Renderer rend = GetComponent<Renderer>();
        rend.material.mainTexture = GenerateTexture();
    }
    // Update is called once per frame
    void Update()
    {
        
    }

    private Texture2D GenerateTexture()
    {
        Texture2D texture1 =  CreateTexture(width1, height1, scale1, xOffset1, yOffset1);

        Texture2D texture2 = CreateTexture(width2, height2, scale2, xOffset2, yOffset2);


        Color[] pixels1 = texture1.GetPixels();
        Color[] pixels2 = texture2.GetPixels();

        // The loop runs over pixels1's length and reads pixels2 at the same index, so the second
        // texture must have at least as many pixels as the first. Halving the sum keeps each
        // channel within 0 to 1.
        for (int i = 0; i < pixels1.Length; i++)
        {
            pixels1[i] += pixels2[i];
            pixels1[i] = pixels1[i] / 2;
        }
        
        texture1.SetPixels(pixels1);
        texture1.Apply();
        return texture1;
    }

    private Texture2D CreateTexture(int width, int height  , float scale, float xoffset, float yoffset)
    {
        Texture2D texture = new Texture2D(width, height);

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                Color color = GetColor(i, j, width, height, scale, xoffset, yoffset);
                 texture.SetPixel(i, j, color);
            }
        }
        texture.Apply();
        return texture;

    }
    private Color GetColor(int x, int y,int width ,int height ,float scale , float xoffset , float yoffset)
    {
        // Dividing by width puts x between 0 and just under 1 before scaling, so scale sets how
        // many noise units the texture spans: with width 256, scale 20 and offset 0, x = 128
        // samples at 10.
        float xCoord = (float)x / width * scale + xoffset;
        float yCoord = (float)y / height * scale + yoffset;

        float value = Mathf.PerlinNoise(xCoord, yCoord);
        return new Color(value, value, value);

    }
}
