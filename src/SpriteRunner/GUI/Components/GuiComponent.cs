/*
 * Base class for world-space GUI pieces, laid out in both edit and play mode. Refresh runs from
 * Awake, OnEnable and the context menu, and every Update while live refresh is on. It spaces
 * active children, measures a bounding box over itself and its active children, then moves to an
 * anchor inside that box or to a viewport point on the root camera. Press and click methods raise
 * delegates, and PressUp always ends in Click. UpdateComponent is the per-frame hook and runs only
 * while playing.
 */
using UnityEngine;

namespace SpriteRunner.GUI.Components
{
    [ExecuteInEditMode]
    public class GuiComponent : MonoBehaviour
    {
        public delegate void OnClickedHandler(GuiComponent sender);
        public delegate void OnDestroyHandler(GuiComponent sender);
        public delegate void OnPressedDownHandler(GuiComponent sender);
        public delegate void OnPressedUpHandler(GuiComponent sender);

        /// <summary>
        /// Set after Initialize so OnEnable does not repeat it after Awake.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Toggled from the context menu; when on, Update reruns layout every frame, including in
        /// edit mode.
        /// </summary>
        private bool liveRefreshEnabled = false;

        public bool useScreenPosition = false;
        /// <summary>
        /// Viewport x and y from 0 to 1, with z as the distance in front of the camera; used only
        /// when useScreenPosition is set.
        /// </summary>
        public Vector3 screenPosition = new Vector3(0.5f, 0.5f, 1.0f);
        public bool customAnchor = false;
        /// <summary>
        /// Fraction of the measured box, counted from its top-left, where the pivot is placed:
        /// (0,0) is top-left and (1,1) bottom-right.
        /// </summary>
        public Vector2 anchorPosition = Vector2.zero;
        /// <summary>
        /// When set, UpdateSizeCustom runs; it does nothing, so size and the corners keep their
        /// previous values.
        /// </summary>
        public bool customSize = false;
        public Vector2 size = Vector2.one;
        /// <summary>
        /// World-space corners of the last measured box; UpdateAnchor reads and shifts them.
        /// </summary>
        private Vector3 topLeft, topRight, bottomLeft, bottomRight;
        public bool alignChildren = false;
        public Vector3 childrenSpacing = new Vector3(2.0f, 0.0f, 0.0f);

        public OnClickedHandler onClicked;
        public OnPressedDownHandler onPressedDown;
        public OnPressedUpHandler onPressedUp;
        public OnDestroyHandler onDestroy;

        protected Camera GuiCamera
        {
            get
            {
                // This is the camera on the hierarchy's root; it is null when the root has none,
                // and UpdateScreenPosition then logs a warning.
                return transform.root.camera;
            }
        }

        public bool IsDown
        {
            get;
            private set;
        }

        public void Awake()
        {
            Initialize();
            initialized = true;
            Refresh();
        }

        protected virtual void Initialize()
        {

        }

        protected virtual void OnEnable()
        {
            if (!initialized)
            {
                Initialize();
                initialized = true;
            }

            Refresh();
        }

        protected virtual void OnDisable()
        {

        }

        private void OnDestroy()
        {
            if (onDestroy != null)
                onDestroy(this);
        }

        public virtual void Click()
        {
            if (onClicked != null)
                onClicked(this);
        }

        public virtual void PressDown()
        {
            IsDown = true;
            if (onPressedDown != null)
                onPressedDown(this);
        }

        /// <summary>
        /// A release always counts as a click, whatever happened since PressDown.
        /// </summary>
        public virtual void PressUp()
        {
            IsDown = false;
            if (onPressedUp != null)
                onPressedUp(this);

            Click();
        }

        /// <summary>
        /// ExecuteInEditMode lets this run outside play mode, but UpdateComponent is skipped there.
        /// </summary>
        public void Update()
        {
            if (liveRefreshEnabled)
            {
                Refresh();
            }

            if (Application.isPlaying)
            {
                UpdateComponent();
            }
        }

        protected virtual void UpdateComponent()
        {

        }

        [ContextMenu("Toggle live refresh")]
        protected void ToggleLiveUpdate()
        {
            liveRefreshEnabled = !liveRefreshEnabled;
            if (liveRefreshEnabled)
            {
                Debug.Log("Live refresh enabled.");
            }
            else
            {
                Debug.Log("Live refresh disabled.");
            }
        }

        [ContextMenu("Refresh")]
        public virtual void Refresh()
        {
            UpdateChildrenAligment();
            UpdateSize();
            UpdatePosition();
        }

        /// <summary>
        /// Size comes first from another object's GuiComponent with a non-zero size, scaled by that
        /// object's lossyScale. Otherwise it comes from a SpriteRenderer's bounds, then a TextMesh
        /// renderer's bounds, and is zero otherwise. This object's own GuiComponent is skipped, so
        /// it is measured by its renderer.
        /// </summary>
        public Vector2 CalculateSize(GameObject go)
        {
            Vector2 boundsSize = Vector2.zero;



            GuiComponent c = go.GetComponent<GuiComponent>();
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            TextMesh tm = go.GetComponent<TextMesh>();

            if (c && c != this && c.size != Vector2.zero)
            {
                boundsSize = Vector3.Scale(c.size, go.transform.lossyScale);
            }
            else if (sr)
            {
                boundsSize = sr.bounds.size;
            }
            else if (tm)
            {
                boundsSize = tm.renderer.bounds.size;
            }

            return boundsSize;
        }

        protected void UpdateSize()
        {

            if (customSize)
            {
                UpdateSizeCustom();
            }
            else
            {
                UpdateSizeAutomatic();
            }
        }

        protected void UpdateSizeCustom()
        {

        }

        protected void UpdateSizeAutomatic()
        {
            // The box starts as a point at the pivot, so the pivot always lies inside it. Size
            // stays zero if nothing is measurable.
            size = new Vector2();

            topLeft = transform.position;
            bottomRight = transform.position;


            ExpandBounds(gameObject);

            // Only direct, active children are measured; nested GuiComponents contribute their
            // stored size, not their own children.
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeInHierarchy)
                {
                    continue;
                }

                ExpandBounds(child.gameObject);
            }
        }

        public void ExpandBounds(GameObject go)
        {
            Vector2 boundsSize = CalculateSize(go.gameObject);

            // Objects with nothing to measure leave the box untouched.
            if (boundsSize == Vector2.zero)
            {
                return;
            }

            // Example: with the pivot at (0,0), a child at (3,1) sized 2 by 4 gives topLeft (0,3),
            // bottomRight (4,-1) and size (4,4).
            topLeft.x = Mathf.Min(topLeft.x, go.transform.position.x - boundsSize.x / 2);
            topLeft.y = Mathf.Max(topLeft.y, go.transform.position.y + boundsSize.y / 2);
            bottomRight.x = Mathf.Max(bottomRight.x, go.transform.position.x + boundsSize.x / 2);
            bottomRight.y = Mathf.Min(bottomRight.y, go.transform.position.y - boundsSize.y / 2);

            topRight = new Vector3(bottomRight.x, topLeft.y, transform.position.z);
            bottomLeft = new Vector3(topLeft.x, bottomRight.y, transform.position.z);


            size = new Vector2(topRight.x - topLeft.x, Mathf.Abs(bottomLeft.y - topLeft.y));
        }

        /// <summary>
        /// The anchor is applied before the screen position. With both set, the screen position
        /// decides where the pivot ends up, and the children move with it.
        /// </summary>
        protected void UpdatePosition()
        {
            if (customAnchor)
            {
                UpdateAnchor();
            }
            if (useScreenPosition)
            {
                UpdateScreenPosition();
            }
        }

        protected void UpdateAnchor()
        {
            // With nothing measured there is no box to anchor against.
            if (size == Vector2.zero)
            {
                return;
            }

            // Example: topLeft (0,3), size (4,4) and anchor (0.5,0.5) put the pivot at (2,1), the
            // box centre.
            Vector3 newPosition = topLeft + new Vector3((size.x) * anchorPosition.x, -(size.y) * anchorPosition.y, 0.0f);
            Vector3 change = newPosition - transform.position;


            transform.position = newPosition;
            topLeft -= change;
            topRight -= change;
            bottomLeft -= change;
            bottomRight -= change;

            // Moving the parent carried the children along, so each is shifted back and keeps its
            // world position.
            foreach (Transform t in transform)
            {
                Vector3 p = t.transform.position - change;
                t.transform.position = p;
            }
        }

        protected void UpdateScreenPosition()
        {
            if (GuiCamera != null)
            {
                // Example: the default (0.5,0.5,1) maps to the centre of the view, one unit in
                // front of the camera.
                transform.position = GuiCamera.ViewportToWorldPoint(screenPosition);
            }
            else
            {
                Debug.LogWarning("Hud component camera not set for \"" + gameObject.name + "\".");
            }
        }

        protected void UpdateChildrenAligment()
        {
            // Fewer than two children leave nothing to align.
            if (!alignChildren || transform.childCount < 2)
            {
                return;
            }

            Transform previousChild = null;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);

                if (!child.gameObject.activeInHierarchy)
                {
                    continue;
                }



                // The first active child stays put and starts the chain. Each later active child
                // goes to the previous active one plus childrenSpacing. Example: first at (1,0,0)
                // with the default spacing puts the next two at (3,0,0) and (5,0,0).
                if (previousChild)
                {
                    Vector3 newPosition = previousChild.transform.position + childrenSpacing;
                    child.transform.position = newPosition;
                }
                previousChild = child;
            }
        }

        /// <summary>
        /// Walks from the last index down because unparenting a child removes it and shifts later
        /// indices. Edit mode uses DestroyImmediate because Destroy is not allowed outside play
        /// mode.
        /// </summary>
        protected void DestroyChildren()
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Transform child = transform.GetChild(i);
                child.transform.parent = null;
                if (Application.isPlaying)
                {
                    Destroy(child.gameObject);
                }
                else
                {
                    DestroyImmediate(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Refreshes direct children only; Refresh in this class does not call it.
        /// </summary>
        protected void RefreshChildren()
        {
            foreach (Transform child in transform)
            {
                GuiComponent c = child.GetComponent<GuiComponent>();
                if (c)
                {
                    c.Refresh();
                }
            }
        }

        public virtual void OnDrawGizmos()
        {

        }
    } 
}
