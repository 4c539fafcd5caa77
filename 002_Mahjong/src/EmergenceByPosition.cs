using System.Collections;
using UnityEngine;

/// <summary>
/// Moves its transform between positionHide and positionShow on EmergenceShow/EmergenceHide and
/// reports the end, as EmergenceByAlphaUI does for alpha.
/// </summary>
public class EmergenceByPosition : MonoBehaviour
{
    public float timeout = 1;
    public Transform positionHide;
    public Transform positionShow;
    public GameObject callbackTarget;
    public string messageShowEnd = "EmergenceShowEnd";
    public string messageHideEnd = "EmergenceHideEnd";
    float state;

    public void EmergenceShow()
    {
        StopAllCoroutines();
        StartCoroutine(Moving(1, messageShowEnd));
    }

    public void EmergenceHide()
    {
        StopAllCoroutines();
        StartCoroutine(Moving(0, messageHideEnd));
    }

    public void EmergenceReset()
    {
        StopAllCoroutines();
        state = 0;
        SetPosition();
    }

    IEnumerator Moving(float target, string message)
    {
        // The target is 0 or 1, so the clamp stops the move on it.
        while (state != target)
        {
            state = Mathf.Clamp(state + (target > state ? 1 : -1) * Time.deltaTime / timeout, 0, 1);
            SetPosition();
            yield return null;
        }
        if (message.Length > 0)
        {
            (callbackTarget != null ? callbackTarget : gameObject).SendMessage(message, true);
        }
    }

    void SetPosition()
    {
        transform.position = Vector3.Lerp(positionHide.position, positionShow.position, state);
    }
}
