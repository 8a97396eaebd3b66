/*
 * A selector button for the energy steps puzzle that holds a value from 1 to 6. Each press while
 * interactable advances the value, wraps 6 back to 1, and relights the child meshes so the first
 * value-many show m_MaterialON. If the energized asset is assigned and false, all lights show off.
 * The puzzle master reads GetValue, and SetComplete paints every light with the complete material.
 */
using UnityEngine;

public class EnergyStepsButton : MonoBehaviour
{
    [SerializeField] Transform m_InputButtonParentModel;
    [SerializeField] int m_CurrentValue = 1;
    [SerializeField] FyBooleanAsset m_IsEnergized;

    MeshRenderer[] m_ButtonLights;
    Material m_MaterialOFF;
    [SerializeField] Material m_MaterialON;
    [SerializeField] Material m_MaterialCOMPLETE;

    [SerializeField] FyAudioAsset audio_OnPress;

    bool isInteractable;

    void Awake()
    {
        m_ButtonLights = m_InputButtonParentModel.GetComponentsInChildren<MeshRenderer>();
        // The off material comes from the first child renderer as found at Awake.
        m_MaterialOFF = m_ButtonLights[0].material;
        UpdateLightsInButton();
    }

    public void SetInteractability(bool status)
    {
        isInteractable = status;
    }

    public void OnPress()
    {
        if (!isInteractable)
            return;

        m_CurrentValue++;
        // Example: pressing at 6 gives 7, which wraps to 1.
        if (m_CurrentValue>6)
        {
            m_CurrentValue = 1;
        }
        UpdateLightsInButton();
        audio_OnPress.Play(this.gameObject);

    }

    public void UpdateLightsInButton()
    {
        bool isEnergized = true;
        // With no asset assigned, the button counts as energized.
        if (m_IsEnergized != null)
        {
            isEnergized = m_IsEnergized.Get();
        }


        for (int i = 0; i < m_ButtonLights.Length; i++)
        {
            if (isEnergized)
            {
                // Lights as many entries as the value; value 1 lights one.
                m_ButtonLights[i].material = (i < m_CurrentValue) ? m_MaterialON : m_MaterialOFF;
            }
            else
            {
                m_ButtonLights[i].material = m_MaterialOFF;
            }
        }
    }

    public void SetComplete()
    {
        for (int i = 0; i < m_ButtonLights.Length; i++)
        {
            m_ButtonLights[i].material = m_MaterialCOMPLETE;
        }
    }

  
    public int GetValue()
    {
        return m_CurrentValue;
    }

}
