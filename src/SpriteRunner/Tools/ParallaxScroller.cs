/*
 * Scrolls background sprites sideways by setting a Rigidbody's x velocity every frame, and wraps
 * them back to the right once they have left the main camera's view on the left. In the default
 * mode the whole object moves as one piece, sized by the world bounds of its first child sprite.
 * With alignChildren set, each child sprite moves by its own Rigidbody. When a child goes
 * off-screen it is placed just after the sprite most recently moved to the end, forming an endless
 * strip.
 */
using UnityEngine;
namespace SpriteRunner.Tools
{
    [RequireComponent(typeof(Rigidbody))]
    public class ParallaxScroller : MonoBehaviour
    {
        private Camera mainCamera;
        public float speed = 8f;
        private Vector2 size;
        public bool randomSpeedOffset;
        public bool alignChildren;
        private SpriteRenderer spriteRenderer;
        private SpriteRenderer[] spriteRenderers;
        private SpriteRenderer lastChild;
        private void Awake()
        {
            this.mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            if (this.randomSpeedOffset)
            {
                // Random.Range with int arguments excludes the upper bound, so this adds either -1
                // or 0, never +1.
                this.speed += Random.Range(-1, 1);
            }
            this.spriteRenderers = this.GetComponentsInChildren<SpriteRenderer>();
            if (this.spriteRenderers.Length > 0)
            {
                this.spriteRenderer = this.spriteRenderers[0];
                // The renderer's bounds are in world space, so they already hold the scale.
                Vector3 size = this.spriteRenderer.bounds.size;
                this.size = new Vector2(size.x, size.y);
                // The last child in hierarchy order is the tile that the first wrapped sprite will
                // be placed after.
                this.lastChild = this.spriteRenderers[this.spriteRenderers.Length - 1];
            }
        }
        private void Update()
        {
            if (this.alignChildren)
            {
                this.UpdateAlignChildren();
            }
            else
            {
                this.UpdateParallax();
            }
        }
        private void UpdateParallax()
        {
            Vector3 velocity = this.rigidbody.velocity;
            velocity.x = this.speed;
            this.rigidbody.velocity = velocity;
            Vector3 boundRight = this.transform.position + new Vector3(this.size.x / 2f, 0f, 0f);
            Vector3 viewportPoint = this.mainCamera.WorldToViewportPoint(boundRight);
            // Viewport x 0 is the camera's left edge, so this fires once the object's right edge
            // has moved past it.
            if (viewportPoint.x <= 0f)
            {
                // The object is moved to the right viewport edge at the same viewport height and
                // depth. It is then shifted half its width, so its left edge starts exactly at
                // that edge.
                Vector3 position = this.mainCamera.ViewportToWorldPoint(new Vector3(1f, viewportPoint.y, viewportPoint.z));
                position.x += 0.5f * this.size.x;
                this.transform.position = position;
            }
        }
        private void UpdateAlignChildren()
        {
            foreach (SpriteRenderer spriteRenderer in this.spriteRenderers)
            {
                // Each child sprite is moved by the Rigidbody on its own GameObject.
                Vector3 velocity = spriteRenderer.rigidbody.velocity;
                velocity.x = this.speed;
                spriteRenderer.rigidbody.velocity = velocity;
                Vector3 size = spriteRenderer.bounds.size;
                Vector3 boundRight = this.GetBoundRight(spriteRenderer);
                Vector3 viewportPoint = this.mainCamera.WorldToViewportPoint(boundRight);
                if (viewportPoint.x <= 0f)
                {
                    Vector3 lastBoundRight = this.GetBoundRight(this.lastChild);
                    // The sprite's center is placed half its width past the last tile's right
                    // edge, minus 0.01, so neighbouring tiles overlap slightly. For example, a
                    // last right edge at x 10 and a width of 4 put the center at 11.99.
                    lastBoundRight.x += size.x / 2f - 0.01f;
                    spriteRenderer.transform.position = lastBoundRight;
                    // This sprite becomes the tail that the next wrapped sprite is placed after.
                    this.lastChild = spriteRenderer;
                }
            }
        }
        private Vector3 GetBoundRight(SpriteRenderer sr)
        {
            Vector3 size = sr.bounds.size;
            return sr.transform.position + new Vector3(size.x / 2f, 0f, 0f);
        }
    }
}
