/*
 * Completes the step on the first TutorialEventTriggered after it begins. Triggers that arrive
 * before it begins, or after it completes, are ignored.
 */
namespace PrisonTutorial
{
    public class TutorialWaitingForEvent : TutorialStep
    {
        private bool waitingForEvent;

        public void TutorialEventTriggered()
        {
            if (waitingForEvent)
            {
                waitingForEvent = false;
                TutorialStepCompleted();
            }
        }

        public override void BeginTutorialStep()
        {
            base.BeginTutorialStep();
            waitingForEvent = true;
        }
    }
}
