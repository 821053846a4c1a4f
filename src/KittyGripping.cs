/*
 * Spins the three kitty models about the world up axis while this UI element is dragged, turning
 * them -10 degrees per unit of the "Mouse X" axis rather than by eventData's delta.
 */
using UnityEngine;

using UnityEngine.EventSystems;

public class KittyGripping : MonoBehaviour, IDragHandler
{
    public RectTransform rectTr;

    public Transform cat01;
    public Transform cat02;
    public Transform cat03;

	// Use this for initialization
	void Awake ()
    {
        if(rectTr == null)
        {
            rectTr = gameObject.GetComponent<RectTransform>();
        }
	}

    public void OnDrag(PointerEventData eventData)
    {
        var mov = Input.GetAxis("Mouse X");
        cat01.Rotate(Vector3.up * mov * -10f, Space.World);
        cat02.Rotate(Vector3.up * mov * -10f, Space.World);
        cat03.Rotate(Vector3.up * mov * -10f, Space.World);
    }
}
