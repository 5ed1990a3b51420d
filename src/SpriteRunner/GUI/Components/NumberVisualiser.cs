/*
 * Draws an integer as a row of digit sprites, creating one child GameObject with a SpriteRenderer
 * per digit under this transform. The sprites come from NumberFont.GetSprites. Setting Number,
 * calling Refresh or using the context menu destroys the previous children and rebuilds them.
 * ExecuteInEditMode lets the layout be rebuilt while editing.
 */
using UnityEngine;
using System.Collections.Generic;
using SpriteRunner.GUI.Font;

namespace SpriteRunner.GUI.Components
{
    [ExecuteInEditMode]
    public class NumberVisualiser : GuiComponent 
    {
        public int number;
        public NumberFont numberFont;
        public float spacing = 0.05f;

        public FontAlign fontAlign = FontAlign.Right;

        public int Number
        {
            get
            {
                return number;
            }
            set
            {
                number = value;
                UpdateText();
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            UpdateText();
        }

        [ContextMenu("Update text")]
        public void UpdateText()
        {
            ClearText();

            List<Sprite> sprites = numberFont.GetSprites(number);
           
            float offset = 0;
            // The enum's integer value is used as a direction. The code treats -1 as leftward from
            // the anchor, 0 as centred and 1 as rightward.
            int align = (int)fontAlign;

            // Centred digits are laid out rightward from half the number's width left of the
            // anchor.
            if (align == 0)
            {
                align = 1;
                // Worked example: two digits 0.4 wide with spacing 0.05 give offset 0.025 - 2 ×
                // 0.225 = -0.425. The digit centres land at -0.225 and 0.225, symmetric about the
                // anchor.
                offset = spacing / 2;
                foreach (Sprite s in sprites)
                    offset -= (s.bounds.size.x + spacing) / 2;
            }

            for (int j = 0; j < sprites.Count; j++)
            {
                // Leftward layout places digits from last to first, so the last digit sits at the
                // anchor and the number still reads left to right.
                int i = (align == -1) ? sprites.Count - 1 - j : j;
                
                Sprite sprite = sprites[i];
                Vector3 spriteSize = sprite.bounds.size;

                // Moves from the current edge to the digit's centre, half its width further along
                // the layout direction.
                float spriteOffset = align * (spriteSize.x / 2);
                Vector3 pos = new Vector3(offset + spriteOffset, 0, 0);

                GameObject go = new GameObject();
                go.transform.parent = transform;
                // The offset is added along world x, not along the transform's rotated axis.
                go.transform.position = transform.position + pos;
                go.transform.rotation = transform.rotation;
                go.transform.localScale = Vector3.one;
                
                SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
                sr.sprite = sprite;

                offset += align * spriteSize.x;
                offset += align * spacing;
            }
        }

        public void ClearText()
        {
            DestroyChildren();
        }
    }
}
