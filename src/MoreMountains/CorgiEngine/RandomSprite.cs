using UnityEngine;

///Add this component on a gameobject with a SpriteRenderer (make sure it's on top of that list) and it'll randomly choose a sprite among the list you specify (you can have duplicates in there to increase the odds of a specific sprite being picked).
namespace MoreMountains.CorgiEngine
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class RandomSprite : MonoBehaviour
	{
		/// the list of sprites to randomly pick from
		public Sprite[] SpriteCollection;

		/// <summary>
		/// Picks a new sprite
		/// </summary>
		protected virtual void Start()
		{
			// The integer Range excludes its max, so each entry is equally likely. An empty array
			// throws IndexOutOfRangeException.
			GetComponent<SpriteRenderer>().sprite = SpriteCollection[Random.Range(0, SpriteCollection.Length)];
		}
	}
}
