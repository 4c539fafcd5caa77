/*
 * Passes the string given to ButtonClick on to OnClick subscribers, ignoring the call when none
 * are subscribed.
 */
using UnityEngine;
using System;
public class ButtonsComponent : MonoBehaviour
{
    public event Action<string> OnClick; 

    void Awake()
    {
    }

    void Start()
    {	
    }

    

    public void ButtonClick(string message)
    {
        if(OnClick != null)
        OnClick.Invoke(message);
    }


}
