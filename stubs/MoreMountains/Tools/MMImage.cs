// Stand-in for the platformer kit's MMImage (MoreMountains.Tools): Flicker alternates a sprite's colour for a while, then leaves it on the colour given.
using System.Collections;
using UnityEngine;

namespace MoreMountains.Tools
{
    public static class MMImage
    {
        // Switches between flickerColor and initialColor every flickerSpeed seconds for flickerDuration, then
        // leaves the sprite on initialColor.
        public static IEnumerator Flicker(Renderer renderer, Color flickerColor, float flickerSpeed, float flickerDuration, Color initialColor)
        {
            SpriteRenderer sprite = renderer as SpriteRenderer;
            if (sprite == null) yield break;
            for (float t = 0f; t < flickerDuration; t += 2f * flickerSpeed)
            {
                sprite.color = flickerColor;
                yield return new WaitForSeconds(flickerSpeed);
                sprite.color = initialColor;
                yield return new WaitForSeconds(flickerSpeed);
            }
            sprite.color = initialColor;
        }
    }
}
