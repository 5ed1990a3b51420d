/*
 * Maps a non-negative integer to its digit sprites in reading order by indexing numberSprites with
 * each decimal digit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpriteRunner.GUI.Font
{
    public class NumberFont : MonoBehaviour 
    {
        public List<Sprite> numberSprites;

        public List<Sprite> GetSprites(int number)
        {
            // Negative input logs an error and returns null rather than an empty list.
            if(number < 0)
            {
                Debug.LogError("Negative numbers not supported.");
                return null;
            }
            
            string numberStr = number.ToString();
            List<Sprite> sprites = new List<Sprite>();

            foreach (var digit in numberStr)
            {
                // numberSprites must be ordered by digit value. For example, 305 picks the entries
                // at indices 3, 0 and 5.
                int i = int.Parse(digit.ToString());                
                sprites.Add(numberSprites[i]);
            }

            return sprites;
        }
    }
}
