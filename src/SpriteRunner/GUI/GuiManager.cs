/*
 * Turns mouse and touch input into PressDown and PressUp calls on GuiComponents found by
 * raycasting from this object's camera. Each Update first rebuilds the selection: the component
 * under the mouse while the button is held, and a map from this frame's touches to components. It
 * then processes mouse input in the editor only, and touch input every frame. Mouse state lives in
 * clickedComponent and prevClickedComponent. Touch presses are kept per finger ID in
 * downComponents, so a release reaches the component that finger pressed, even after it has moved
 * off.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpriteRunner.GUI
{
	using Components;

	public class GuiManager : MonoBehaviour 
	{
		private RaycastHit rayCastHit;
		private GuiComponent prevClickedComponent;
		private GuiComponent clickedComponent;

		// Multitouch
		private Dictionary<Touch, GuiComponent> touches = new Dictionary<Touch, GuiComponent>();
		private Dictionary<int, GuiComponent> downComponents = new Dictionary<int, GuiComponent>();

		private void Awake()
		{
			Input.multiTouchEnabled = true;
		}

		protected virtual void Update()
		{
			UpdateSelection();

			if(Application.isEditor) ProcessMouseInput();
			
			ProcessTouchInput();
		}

		/// <summary>
		/// The IsDown check makes PressDown fire once per hold. PressUp goes to the last component
		/// seen under the pointer, even if the button is released elsewhere.
		/// </summary>
		private void ProcessMouseInput()
		{
			// Try to invoke pressDown if the button has not been pressed
			if(Input.GetMouseButton(0) && clickedComponent != null && !clickedComponent.IsDown)
			{
				clickedComponent.PressDown();
			}
			
			// Try to invoke pressUp if the button has been pressed beforehand
			if(Input.GetMouseButtonUp(0) && prevClickedComponent != null)
			{
				prevClickedComponent.PressUp();
				clickedComponent = null;
				prevClickedComponent = null;
			}
			
			// Remember the last touched component for further click process if needed 
			if(clickedComponent != null)
			{
				// Only non-null hits are remembered, so dragging off onto empty space still
				// releases the pressed component.
				prevClickedComponent = clickedComponent;
			}
		}

		private void ProcessTouchInput()
		{
			foreach(KeyValuePair<Touch, GuiComponent> pair in touches)
			{
				Touch touch = pair.Key;
				GuiComponent guiComp = pair.Value;

				// A finger starts a press only in its Began phase, over a component, and only if
				// it is not already pressing one.
				if(touch.phase == TouchPhase.Began && guiComp != null && !downComponents.ContainsKey(touch.fingerId))
				{
					guiComp.PressDown();
					downComponents[touch.fingerId] = guiComp;
				}

				if(touch.phase == TouchPhase.Ended && downComponents.ContainsKey(touch.fingerId))
				{
					// The release uses the component stored at press time, not the one under the
					// finger now.
					downComponents[touch.fingerId].PressUp();
					downComponents.Remove(touch.fingerId);
				}
			}
		}

		private void UpdateSelection()
		{
			if(Application.isEditor && Input.GetMouseButton(0))
			{
				Ray ray = camera.ScreenPointToRay(Input.mousePosition);
				GuiComponent comp = GetComponentByRay(ray);

				clickedComponent = comp;
			}

			// Rebuilt every frame, so ProcessTouchInput only sees this frame's touches and phases.
			touches.Clear();
			if(Input.touchCount > 0)
			{
				for(int i = 0; i < Input.touchCount; i++)
				{
					Touch touch = Input.GetTouch(i);
					Ray ray = camera.ScreenPointToRay(touch.position);

					GuiComponent comp = GetComponentByRay(ray);
					touches[touch] = comp;
				}
			}
		}

		private GuiComponent GetComponentByRay(Ray ray)
		{
			// The hit is kept in rayCastHit for the gizmo. Null is returned both when nothing is
			// hit and when the hit object has no GuiComponent.
			if(Physics.Raycast(ray, out rayCastHit))
			{
				Transform t = rayCastHit.collider.transform;
				GuiComponent comp = t.GetComponent<GuiComponent>();
				
				return comp;
			}

			return null;
		}

		protected virtual void OnDrawGizmos()
		{
			// A zero point is the default RaycastHit, meaning nothing has been hit yet.
			if(rayCastHit.point == Vector3.zero)
			{
				return;
			}

			Gizmos.DrawLine(transform.position, rayCastHit.point);
		}
	}
}
