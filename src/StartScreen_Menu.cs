/*
 * Start screen that fades out the transition cover only the first time in the process, then fires
 * continueEvent on every Space or Return press.
 */
using UnityEngine;
using UnityEngine.Events;

public class StartScreen_Menu : MonoBehaviour
{
    [SerializeField] private UnityEvent continueEvent;
    [SerializeField] private TransitionScreenApplier transitionScreen;
    private static bool isStarted;

    private void Start() {

        if (!isStarted)
        {
            transitionScreen.LaunchEndTransition();

            isStarted = true;
        }
    }

    private void Update() {
        if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
        {
            continueEvent.Invoke();
        }
    }
}
