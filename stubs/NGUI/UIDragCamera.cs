// Stand-in for UIDragCamera (NGUI 3.0.x): put on a widget so that dragging it scrolls a UIDraggableCamera; keeps the link.
using UnityEngine;

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;
}
