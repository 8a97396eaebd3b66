/*
 * Represents one collectible button in a list. Initialize binds the collectible and label, and its
 * click starts the collectible's UI view and marks the element selected. Selection subscribes to
 * the collectible's playback-end callback, so deselection happens either there or on an explicit
 * call. Registered listeners hear both selection and deselection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UICollectibleElement : MonoBehaviour
{
    [SerializeField] private Image m_Image;
    [SerializeField] private Text m_Text;
    [SerializeField] private Button m_Button;
    private bool m_IsSelected;
    private Collectible m_Collectible;

    public Collectible Collectible { get { return m_Collectible; } }

    private event Action<UICollectibleElement> OnSelected;
    private event Action<UICollectibleElement> OnDeselected;
    
    public void OnElementSelected()
    {
        if (OnSelected != null)
        {
            OnSelected(this);
        }

        m_IsSelected = true;
        // Deselects automatically when playback ends; the handler removes itself again in
        // OnElementDeselected.
        m_Collectible.m_OnPlayBackEnded += OnElementDeselected;
    }

    public void OnElementDeselected()
    {
        m_Collectible.m_OnPlayBackEnded -= OnElementDeselected;
        m_IsSelected = false;
        m_Collectible.OnDeselected();

        if (OnDeselected != null)
        {
            OnDeselected(this);
        }
    }

    public void Initialize(Collectible collectible, string label)
    {
        // Each Initialize call adds another click listener, so it is meant to run once per
        // element.
        m_Button.onClick.AddListener(() =>
        {
            collectible.OnSelectedUI(Camera.main.transform);
            OnElementSelected();
        });
        m_Collectible = collectible;
        m_Text.text = label;
    }

    public void Refresh(bool bCollected)
    {
        m_Image.sprite = bCollected == true ? Collectible.CollectedIcon : Collectible.NotCollectedIcon;
        // Only collected items can be clicked.
        m_Button.interactable = bCollected;
    } 

    public void Register(Action<UICollectibleElement> onSelected, Action<UICollectibleElement> onDeselected)
    {
        OnSelected += onSelected;
        OnDeselected += onDeselected;
    }

    public void Deregister(Action<UICollectibleElement> onSelected, Action<UICollectibleElement> onDeselected)
    {
        OnSelected -= onSelected;
        OnDeselected -= onDeselected;
    }
}
