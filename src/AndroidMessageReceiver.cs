/*
 * Asks an Android-side license checker to validate the license as soon as the component wakes,
 * then polls for the reply that arrives through ReceiveMessage. A coroutine waits frame by frame
 * until any message arrives or a frame limit passes. It raises OnValidLicence only if the stored
 * messages include the valid-license string. Anything else, including a timeout, raises
 * OnInvalidLicence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class used to receive messages from android libraries
/// </summary>
public class AndroidMessageReceiver : MonoBehaviour
{
    private HashSet<string> m_ReceivedMessages = new HashSet<string>();

    public event Action OnValidLicence;
    public event Action OnInvalidLicence;

    /// <summary>
    /// Called by the LicenseChecker android object to send messages to Unity
    /// </summary>
    /// <param name="message"></param>
    public void ReceiveMessage(string message)
    {
        m_ReceivedMessages.Add(message);
    }

    private void Awake()
    {
        StartCoroutine(WaitForLicenceValidation());
    }

    private IEnumerator WaitForLicenceValidation()
    {
        using (var checkerClass = new AndroidJavaClass("com.IxneRel.launcher.LicenseChecker"))
        {
            Debug.Log("Found checker class");
            checkerClass.CallStatic("CheckLicence");
        }

        int time = 0;
        // The limit counts frames, not seconds: 18000 frames is five minutes at 60 frames per
        // second. Any message ends the wait, even one that is not the valid-license string.
        while (m_ReceivedMessages.Count == 0 && time < 18000)
        {
            time++;
            yield return null;
        }

        if (m_ReceivedMessages.Contains("LICENCE_VALID"))
        {
            Debug.Log("License is valid.");
            if (OnValidLicence != null)
            {
                OnValidLicence();
            }
        }
        else
        {
            Debug.Log("License is invalid or the wait for response timed out.");
            if (OnInvalidLicence != null)
            {
                OnInvalidLicence();
            }
        }
    }
}
