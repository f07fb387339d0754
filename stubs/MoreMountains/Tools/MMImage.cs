// Stand-in for the platformer kit's MMImage (MoreMountains.Tools): Flicker alternates a sprite's colour for a while, then restores it.
using System.Collections;
using UnityEngine;

namespace MoreMountains.Tools
{
    public static class MMImage
    {
        // Switches between flickerColor and the sprite's own colour every flickerSpeed seconds for flickerDuration,
        // then puts the sprite's own colour back. (initialColor is not used: callers may pass an unset colour.)
        public static IEnumerator Flicker(Renderer renderer, Color flickerColor, float flickerSpeed, float flickerDuration, Color initialColor)
        {
            SpriteRenderer sprite = renderer as SpriteRenderer;
            if (sprite == null) yield break;
            Color own = sprite.color;
            for (float t = 0f; t < flickerDuration; t += 2f * flickerSpeed)
            {
                sprite.color = flickerColor;
                yield return new WaitForSeconds(flickerSpeed);
                sprite.color = own;
                yield return new WaitForSeconds(flickerSpeed);
            }
            sprite.color = own;
        }
    }
}
