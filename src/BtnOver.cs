/*
 * Hover feedback for a UI element: on pointer enter it scales to 103% and moves the optional icon
 * to iconX left of the element's starting local X; on exit only the scale is restored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BtnOver : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject icon;
    private Vector3 iconVector;
    public float iconX;
    private float myX;

    public void Start()
    {
        if (icon != null)
            iconVector = icon.transform.localPosition;
        myX = this.transform.localPosition.x;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.localScale = new Vector3(1.03f, 1.03f, 1.03f);
        if (icon != null)
        {
            // The two-argument Vector3 sets z to 0, and the icon is not moved back on exit.
            icon.transform.localPosition = new Vector3(myX - iconX, iconVector.y);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        transform.localScale = new Vector3(1f, 1f, 1f);
    }
}
