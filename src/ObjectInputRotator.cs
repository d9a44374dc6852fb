/*
 * Rotates a target object about the center of its bounds as the pointer drags across this UI
 * element, using the event system's drag callbacks. The pivot is computed once, when setTarget
 * runs. Horizontal drag turns the object about its own up axis and vertical drag about its right
 * axis, and either axis can be locked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjectInputRotator : MonoBehaviour, IDragHandler, IEndDragHandler {

	public GameObject target;
	public bool lockX;
	public bool lockY;
	
	private bool isDragging;
	private Vector3 center;

	private void Start() {
		setTarget(target);
	}

	public void setTarget(GameObject target) {
		this.target = target;
		
		if (target == null) {
			return;
		}
		
		center = target.transform.position;
		// Collider bounds take priority over Renderer bounds. With neither component, the pivot
		// stays at the transform position.
		if (target.GetComponent<Collider>()) {
			center = target.GetComponent<Collider>().bounds.center; 	
		} else if (target.GetComponent<Renderer>()) {     
			center = target.GetComponent<Renderer>().bounds.center;
		}
	}

	void IDragHandler.OnDrag(PointerEventData data) {
		if (!target) {
			return;
		}
		
		if (!lockX) {
			target.transform.RotateAround(center, target.transform.up, -data.delta.x);
		}
		
		if (!lockY) {
			target.transform.RotateAround(center, target.transform.right, -data.delta.y);
		}
		
		isDragging = true;
	}

	void IEndDragHandler.OnEndDrag(PointerEventData data) {
		if (!target) {
			return;
		}
		
		isDragging = false;
	}
}
