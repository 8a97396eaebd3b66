/*
 * Completes a tutorial step once the main camera has turned more than m_magnitudeTrigger degrees
 * from the rotation it had when the step began. BeginTutorialStep records that rotation and starts
 * a coroutine that checks the angle once per frame.
 */
using UnityEngine;

namespace PrisonTutorial
{
  public class TutorialDragScreen : TutorialStep
  {
    private Quaternion m_originalRotation;
    private Camera mainCamera;

    public float m_magnitudeTrigger = 50;
    
    public override void BeginTutorialStep()
    {
      mainCamera = Camera.main;
      base.BeginTutorialStep();
      m_originalRotation = mainCamera.transform.rotation;

      StartCoroutine(CheckCameraAngles());
    }

    System.Collections.IEnumerator CheckCameraAngles()
    {
      float difference = 0;
      bool stayInLoop = true;
      
      while (stayInLoop)
      {
        yield return null;
        
        // A destroyed camera also ends the loop, so the step still completes.
        if (mainCamera == null)
          break;

        difference = Quaternion.Angle(m_originalRotation, mainCamera.transform.rotation);
          
        if(difference > m_magnitudeTrigger)
          stayInLoop = false;
      }

      TutorialStepCompleted();
    }
  }
}
