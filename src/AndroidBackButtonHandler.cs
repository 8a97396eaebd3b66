using System.Collections.Generic;
using UnityEngine;

/// Attach this to any persistent, frequently used object
public class AndroidBackButtonHandler : MonoBehaviour
{
	[SerializeField]
	private FyBooleanAsset m_IsCutscenePlayingAsset;
	[SerializeField]
	private FyBooleanAsset m_IsMemoryAsset;

    //Static instance of AndroidBackButtonHandler which allows it to be accessed by any other script.
	private static AndroidBackButtonHandler m_Instance = null;
    //Stores the button stack
	private List<AndroidRegisterBackButton> m_ButtonStack = new List<AndroidRegisterBackButton>();

    // Make instance accessible
	public static AndroidBackButtonHandler Instance
	{
		// Lazily creates a handler object if none exists yet, so callers always get an instance.
		get
		{
            // Create an instance if required
            if (m_Instance == null)
            {
                Create();
            }
            return m_Instance;
		}
	}

    // Create new AndroidBackButtonHandler
	private static void Create()
	{
		var gameObject = new GameObject("AndroidBackButtonHandler");
		gameObject.AddComponent<AndroidBackButtonHandler>();
	}

	void Awake()
    {
        //Check if instance already exists
        if (m_Instance != null && m_Instance != this)
        {
            //if yes destroy gameObject.
            Destroy(gameObject);
            return;
        }

        //Set static instance to this.
        m_Instance = this;
        //Dont destroy this object when loading new scenes
        DontDestroyOnLoad(gameObject);
	}

    // Check for when the device back button is pressed.
    void Update()
    {
        // Back presses are ignored while a cutscene plays, unless the memory asset is set. When
        // either asset is unassigned, that part of the check does not block.
        if ( m_IsCutscenePlayingAsset != null && m_IsCutscenePlayingAsset.Get() &&
            ( m_IsMemoryAsset != null && !m_IsMemoryAsset.Get() ) )
            return;

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Get the top registered button.
            AndroidRegisterBackButton buttonRegistrer = GetStackTop();

            // Skip buttons in the list that have been destroyed
            while (buttonRegistrer == null)
            {
                if (m_ButtonStack.Count == 0)
                    break;

                m_ButtonStack.RemoveAt(m_ButtonStack.Count - 1);
                buttonRegistrer = GetStackTop();
            }

            // If stack is not empty the call the OnBackButtonPressed method
            if (buttonRegistrer != null)
            {
                // Only the most recently registered live button handles the press. Lower entries
                // are left untouched.
                buttonRegistrer.OnBackButtonPressed();
            }
        }
    }

    // Allow registering buttons from otherscripts
	public void Register( AndroidRegisterBackButton buttonRegistrer )
	{
		Push( buttonRegistrer );
	}

    // Allow deregistering of scripts.
	public void Deregister( AndroidRegisterBackButton buttonRegistrer )
	{
		if (m_ButtonStack.Contains(buttonRegistrer))
		{
			m_ButtonStack.Remove(buttonRegistrer);
		}
	}

    // Add button to the top of the stack if it doesn't already exist.
	private void Push(AndroidRegisterBackButton button)
	{
		// Duplicates are ignored, so re-registering an entry already in the stack does not move it
		// to the top.
		if (!m_ButtonStack.Contains(button))
		{
			m_ButtonStack.Add(button);
		}
	}

    // Get the button on top of the stack.
    private AndroidRegisterBackButton GetStackTop()
    {
        if (m_ButtonStack == null || m_ButtonStack.Count == 0)
        {
            return null;
        }

        // Get the top/last button in the stack.
        return m_ButtonStack[m_ButtonStack.Count - 1];
    }

}
