/*
 * Slides this transform off to one side, runs a callback there, then brings it back to the origin
 * from the opposite side, so content can be swapped while out of view.
 */
using System;
using System.Collections;
using UnityEngine;

public class FieldMoves : MonoBehaviour
{
    public Transform positionLeft, positionRight;
    public float moveTime;

    Transform node;
    Vector3 left, right, zero;

    public void MoveRight(Action callback)
    {
        StartCoroutine(Moving(node.localPosition, right, left, callback));
    }
    public void MoveLeft(Action callback)
    {
        StartCoroutine(Moving(node.localPosition, left, right, callback));
    }

    void Awake()
    {
        node = transform;
    }

    /// <summary>
    /// Side positions are read in Start, so moves need Start to have run.
    /// </summary>
    void Start()
    {
        left = positionLeft.localPosition;
        right = positionRight.localPosition;
        zero = Vector3.zero;
    }

    /// <summary>
    /// Eases from fromA to to, calls back, then runs time backwards so delta falls from about 1 to
    /// 0: the node jumps to fromB and eases back to zero. MoveRight exits right and enters from the
    /// left.
    /// </summary>
    IEnumerator Moving(Vector3 fromA, Vector3 to, Vector3 fromB, Action callback = null)
    {
        float counterTime = 0f;
        while (counterTime < moveTime)
        {
            counterTime += Time.deltaTime;
            float delta = counterTime / moveTime;
            node.localPosition = Vector3.Lerp(fromA, to, delta * delta * delta);
            yield return null;
        }
        if (callback != null) callback();
        while (counterTime > 0f)
        {
            counterTime -= Time.deltaTime;
            float delta = counterTime / moveTime;
            node.localPosition = Vector3.Lerp(zero, fromB, delta * delta * delta);
            yield return null;
        }
    }
}
