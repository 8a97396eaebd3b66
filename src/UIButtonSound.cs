/*
 * Plays one audio player when any button in the collection is clicked. Listeners are added on
 * enable and removed on disable, so the component stays silent while disabled and re-enabling does
 * not stack a second listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonSound : MonoBehaviour
{
    [SerializeField]
    FyAudioPlayer m_AudioPlayer;
    [SerializeField]
    FyCollection m_Buttons = new FyCollection(typeof(Button), false);

    private void OnEnable() { Register(); }
    private void OnDisable() { Deregister(); }
    
    private void Register()
    {
        foreach (Button button in m_Buttons)
        {
            button.onClick.AddListener(OnButtonPressed);
        }
    }

    private void Deregister()
    {
        foreach (Button button in m_Buttons)
        {
            button.onClick.RemoveListener(OnButtonPressed);
        }
    }

    void OnButtonPressed()
    {
        m_AudioPlayer.Play();
    }
}
