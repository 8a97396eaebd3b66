/*
 * Project asset holding fog, bloom and colour-correction settings. Enabling it builds the
 * colour-correction 3D texture from its strip or from the default LUT.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Post-Process-Profile", menuName = "Studio/Art/Post-Processing Profile", order = 1020)]
public class FyPostProcessProfileAsset : ScriptableObject
{
    public FyFogSettings m_FogSettings = new FyFogSettings();
    public FyBloomSettings m_BloomSettings = new FyBloomSettings();
    public FyColorCorrectSettings m_ColorCorrectSettings = new FyColorCorrectSettings();

    private void OnEnable()
    {
        m_ColorCorrectSettings.GenerateTexture();
    }
}
