/*
 * Forwards the end of a drag on this object to the one callback set by SetOnEndDragCallback. A
 * later call replaces that callback, and with none set nothing happens.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class TabScrollController : MonoBehaviour, IEndDragHandler
{
    private Action OnEndDragCallback;

    public void SetOnEndDragCallback(Action action)
    {
        OnEndDragCallback = action;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(OnEndDragCallback != null) OnEndDragCallback(); 
    }
    
    private void Start()
    {
        
    }
    
    private void Update()
    {
        
    }
}
