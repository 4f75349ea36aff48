/*
 * Forwards pointer-down, not click, to a serializable UnityEvent so that Inspector listeners fire
 * as soon as the press begins.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PressHandler : MonoBehaviour, IPointerDownHandler {
    [System.Serializable]
    public class ButtonPressEvent : UnityEvent { }
    public ButtonPressEvent OnPress = new ButtonPressEvent();

    public void OnPointerDown(PointerEventData eventData)
    {
        OnPress.Invoke();
    }
}
