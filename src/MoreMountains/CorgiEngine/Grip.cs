using UnityEngine;

///Add this component to a gameobject with a collider and it'll be setting the character's Gripping state to true if applicable.
///You'll need to ensure your player character has a Grip ability on so that he wants to use them.
namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Gripping stays true from entry until exit. While it holds, the character is pinned to this
	/// object's position every physics step.
	/// </summary>
	public class Grip : MonoBehaviour
	{
		/// <summary>
		/// When we detect a collision we check if it's with the character. If it is, we signal that we can grip.
		/// </summary>
		/// <param name="collider">Collider.</param>
		protected virtual void OnTriggerEnter2D(Collider2D collider)
		{
			// Both CharacterBehavior and CorgiController are required here and in the other
			// callbacks; anything else is ignored.
			CharacterBehavior behavior = collider.GetComponent<CharacterBehavior>();
			if (behavior==null)
			{
				return;
			}
			CorgiController controller = collider.GetComponent<CorgiController>();
			if (controller==null)
			{
				return;
			}
			behavior.BehaviorState.Gripping=true;
		}
		protected virtual void OnTriggerStay2D(Collider2D collider)
		{
			CharacterBehavior behavior = collider.GetComponent<CharacterBehavior>();
			if (behavior==null)
			{
				return;
			}
			CorgiController controller = collider.GetComponent<CorgiController>();
			if (controller==null)
			{
				return;
			}
			if (behavior.BehaviorState.Gripping)
			{
				// Overwrites the whole position, so gripping overrides any movement until Gripping
				// is cleared.
				controller.transform.position = this.transform.position;
			}
		}
		/// <summary>
		/// When we detect a collision we check if it's with the character. If it is, we signal that we can't grip.
		/// </summary>
		/// <param name="collider">Collider.</param>
		protected virtual void OnTriggerExit2D(Collider2D collider)
		{
			CharacterBehavior behavior = collider.GetComponent<CharacterBehavior>();
			if (behavior==null)
			{
				return;
			}
			CorgiController controller = collider.GetComponent<CorgiController>();
			if (controller==null)
			{
				return;
			}
			behavior.BehaviorState.Gripping=false;
		}
	}
}
