/*
 * A GUI progress bar that stretches its sprite by scaling its transform. Width follows progress
 * times maxBarSize.x, and height follows maxBarSize.y, both relative to the sprite size captured
 * in Initialize. It runs in edit mode, and both the Progress setter and Refresh rescale
 * immediately.
 */
using UnityEngine;

namespace SpriteRunner.GUI.Components
{
    [RequireComponent( typeof(SpriteRenderer))]
    [ExecuteInEditMode]
    public class Bar : GuiComponent
    {
        private SpriteRenderer spriteRenderer;
        private Sprite sprite;
        private Vector3 originalSize;
        public Vector2 maxBarSize;
        [Range(0.0f, 1.0f)]
        public float progress = 1.0f;
        public float Progress
        {
            get { return progress; }
            set
            {
                // Writing the progress field directly, as the inspector does, does not rescale
                // until Refresh runs.
                progress = value;
                UpdateSize();
            }
        }

        protected override void Initialize()
        {
            this.spriteRenderer = GetComponent<SpriteRenderer>();
            this.sprite = spriteRenderer.sprite;
            this.originalSize = sprite.bounds.size;
        }

        [ContextMenu("Refresh")]
        public override void Refresh()
        {
            // base.Refresh runs the inherited layout, including GuiComponent's own UpdateSize,
            // which this class's UpdateSize hides rather than overrides. The bar scale is applied
            // after it.
            base.Refresh();
            UpdateSize();
        }


        public void UpdateSize()
        {
            Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);
            // Example: a sprite 2 wide with maxBarSize.x 10 and progress 0.5 gets x scale 2.5,
            // which is 5 local units.
            scale.x = progress * (maxBarSize.x / originalSize.x);
            scale.y = maxBarSize.y / originalSize.y;
            
            transform.localScale = scale;
        }
    } 
}
