/*
 * Fades every CanvasRenderer under this object between a minimum and a maximum alpha state. Show,
 * Hide and EmergenceReset set the state at once, while EmergenceShow and EmergenceHide start the
 * Showing or Hiding coroutine to move it a step each frame. The shared counter idCoroutine ends a
 * running fade at its next frame whenever a later Show, Hide or fade increments it. When a fade
 * ends, it sends its end message with true only if nothing superseded it. The state is raised to
 * the power exponentiation before it is applied as alpha.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class EmergenceByAlphaUI : MonoBehaviour
    {
    /// <summary>
    /// Seconds for a full 0-to-1 fade, since each frame moves state by deltaTime/timeout; with
    /// timeout 2, going from 0.5 to 1 takes about 1 s.
    /// </summary>
    public float timeout = 1;
    /// <summary>
    /// With exponentiation 2, a state of 0.5 gives alpha 0.25.
    /// </summary>
    public float exponentiation = 1;
    public GameObject callbackTarget;
    public string messageShowEnd = "EmergenceShowEnd";
    public string messageHideEnd = "EmergenceHideEnd";
    float maxStateValue = 1;
    float state;
    float minStateValue;
    int idCoroutine;
    /// <summary>
    /// When true, EmergenceShow and EmergenceHide query the children again before fading, so
    /// renderers added after Awake are included.
    /// </summary>
    public bool updateCanvasList;
    CanvasRenderer[] canvases;
    public float Timeout
        {
        get
            {
            return timeout;
            }
        set
            {
            timeout = value;
            }
        }
    /// <summary>
    /// The two setters clamp against each other, so the minimum stays within [0, max] and the
    /// maximum within [min, 1].
    /// </summary>
    public float MinStateValue
        {
        get
            {
            return minStateValue;
            }
        set
            {
            minStateValue = Mathf.Clamp(value, 0, maxStateValue);
            }
        }
    public float MaxStateValue
        {
        get
            {
            return maxStateValue;
            }
        set
            {
            maxStateValue = Mathf.Clamp(value, minStateValue, 1);
            }
        }

    /// <summary>
    /// Incrementing idCoroutine makes a running fade leave its loop and report false.
    /// </summary>
    public void Show()
        {
        ++idCoroutine;
        state = MaxStateValue;
        CanvasesSetColor(state);
        }
    public void Hide()
        {
        ++idCoroutine;
        state = MinStateValue;
        CanvasesSetColor(state);
        }
    public void EmergenceShow()
        {
        if (updateCanvasList)
            {
            canvases = GetComponentsInChildren<CanvasRenderer>();
            }
        // The previous fade is stopped outright, so it sends no end message.
        StopAllCoroutines();
        StartCoroutine(Showing());
        }
    public void EmergenceHide()
        {
        if (updateCanvasList)
            {
            canvases = GetComponentsInChildren<CanvasRenderer>();
            }
        StopAllCoroutines();
        StartCoroutine(Hiding());
        }
    public void EmergenceReset()
        {
        StopAllCoroutines();
        state = MinStateValue;
        CanvasesSetColor(state);
        }
    public void RefreshCanvases()
        {
        canvases = GetComponentsInChildren<CanvasRenderer>();
        }
    void Awake()
        {
        canvases = GetComponentsInChildren<CanvasRenderer>();
        }
    IEnumerator Showing()
        {
        int id = ++idCoroutine;
        // If state already equals the maximum, the loop is skipped and the end message goes out at
        // once with true.
        while (id == idCoroutine && state < MaxStateValue)
            {
            // The overshoot is clamped: from 0.95 with a step of 0.1, state becomes 1.05 and then
            // 1.
            if ((state += Time.deltaTime / timeout) > MaxStateValue)
                {
                state = MaxStateValue;
                }
            CanvasesSetColor(state);
            yield return null;
            }
        // An empty message name turns the callback off; callbackTarget falls back to this object
        // when it is null.
        if (messageShowEnd.Length > 0)
            {
            (callbackTarget != null ? callbackTarget : gameObject).SendMessage(messageShowEnd, id == idCoroutine);
            }
        }
    IEnumerator Hiding()
        {
        int id = ++idCoroutine;
        while (id == idCoroutine && state > MinStateValue)
            {
            if ((state -= Time.deltaTime / timeout) < MinStateValue)
                {
                state = MinStateValue;
                }
            CanvasesSetColor(state);
            yield return null;
            }
        if (messageHideEnd.Length > 0)
            {
            (callbackTarget != null ? callbackTarget : gameObject).SendMessage(messageHideEnd, id == idCoroutine);
            }
        }
    void CanvasesSetColor(float progress)
        {
        float value = Mathf.Pow(progress, exponentiation);
        for (int i = 0; i < canvases.Length; i++)
            {
            canvases[i].SetAlpha(value);
            }
        }
    }
