using UnityEngine;

// This class defines the behaviour of the LadderTop gameobject, which marks the top of a ladder.
///Add this class to any gameobject with a 2D trigger collider.
///When colliding with a valid CorgiController, this object will signal the character it is at the top of a ladder.
namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Flags LadderTopColliding only while a character with both CharacterBehavior and
	/// CorgiController is inside.
	/// </summary>
	public class LadderTop : MonoBehaviour
	{
		/// <summary>
		/// When we detect a collision we check if it's with the character. If it is, we signal the ladder top is colliding.
		/// </summary>
		/// <param name="collider">Collider.</param>
		protected virtual void OnTriggerStay2D(Collider2D collider)
		{
			// Set in stay rather than enter, so the flag is restored every physics step while
			// inside.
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
			behavior.BehaviorState.LadderTopColliding=true;
		}
		
		/// <summary>
		/// When we detect a collision we check if it's with the character. If it is, we signal the ladder top is not colliding anymore.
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
			// Cleared on exit even if the character is still inside another ladder top's trigger.
			behavior.BehaviorState.LadderTopColliding=false;
		}
	}
}
