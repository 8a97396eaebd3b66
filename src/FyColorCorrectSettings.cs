/*
 * Holds colour-correction inputs and turns a 2D strip LUT into a 3D texture. A strip is size²
 * pixels wide and size pixels tall, with one size×size tile per slice. GenerateTexture converts
 * m_Texture, or a generated size-32 default strip if m_Texture fails the shape check.
 * ColorCorrectTexture builds the texture lazily on first read.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class FyColorCorrectSettings : FyPostProcessSetting
{
    public Texture2D m_Texture;

    [FyToggle()]
    public bool m_SetTexture = true;

    [FyToggle()]
    public bool m_SetBlend = true;

    [Range(0f, 1f)]
    public float m_Blend = 0f;
    Texture3D m_3DTexture;
    public FyColorCorrectSettings() { }

    public Texture3D ColorCorrectTexture
    {
        set { m_3DTexture = value; }
        get {
            if(m_3DTexture == null)
            {
                GenerateTexture();
            }
            return m_3DTexture;
        }
    }

    public void GenerateTexture()
    {
        if(IsValidTexture(m_Texture))
        {
            m_3DTexture = ConvertTo3D(m_Texture);
        }
        else
        {
            m_3DTexture = ConvertTo3D(CreateDefaultLUT(32));
        }
    }

    public static bool IsValidTexture(Texture2D texture)
    {
        if (texture == null)
            return false;

        // Shape check: 256×16 passes since floor(√256) = 16, while a 16×16 image fails.
        if (texture.height != Mathf.FloorToInt(Mathf.Sqrt(texture.width)))
            return false;

        return true;
    }

    public static Texture3D ConvertTo3D(Texture2D texture2d)
    {
        if(IsValidTexture(texture2d) == false)
        {
            texture2d = CreateDefaultLUT(16);
        }
        // Each tile is tileSize wide. In the 3D texture, x is the column within a tile, y is the
        // row counted from the top and z is the tile index.
        int tileSize = texture2d.height;
        Color[] colors = texture2d.GetPixels();
        Color[] newColor = new Color[colors.Length];
        for (int tileSlice = 0; tileSlice < tileSize; tileSlice++)
        {
            for (int tileRow = 0; tileRow < tileSize; tileRow++)
            {
                for (int tileCol = 0; tileCol < tileSize; tileCol++)
                {
                    int opRow = (tileSize - tileRow - 1);
                    // Example, size 16: voxel (3,0,2) reads 2D pixel x = 2·16+3 = 35 in the top
                    // row (GetPixels row 15).
                    newColor[tileSlice + tileRow * tileSize + tileCol * tileSize * tileSize] =
                       colors[tileCol * tileSize + tileSlice + opRow * tileSize * tileSize];
                }
            }
        }

        Texture3D texture = new Texture3D(tileSize, tileSize, tileSize, TextureFormat.RGBA32, false);
        texture.SetPixels(newColor);
        texture.Apply();
        texture.wrapMode = TextureWrapMode.Clamp;
        return texture;
    }

    public static Texture2D CreateDefaultLUT(int size)
    {
        Color[] colors = new Color[size * size * size];
        // Channels span 0..1: with size 32, scale is 1/31, so index 31 gives 1.
        float scale = 1f / (1f * size - 1f);
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                for (int z = 0; z < size; z++)
                {
                    // The flat index maps to pixel column x+y·size and row z. Red varies within a
                    // tile, blue varies by tile, and green falls from 1 at row 0 to 0 at the last
                    // row.
                    colors[x + y * size + z * size * size] = new Color(1f * x * scale, Mathf.Abs(1f * z * scale - 1f), 1f * y * scale, 1f);
                }
            }
        }

        Texture2D texture = new Texture2D(size * size, size, TextureFormat.RGBA32, false);
        texture.SetPixels(colors);
        texture.Apply();
        return texture;
    }
}
