using UnityEngine;

// This class defines the behaviour of the Ladder gameobject, which a playable character can climb.
///Add this class to any gameobject with a 2D trigger collider.
///When colliding with a valid CorgiController, this object will let the character climb it.
namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// When ladderPlatform is set, it marks the ladder top. Otherwise the top of this object's
	/// SpriteRenderer bounds does, so one of the two must exist.
	/// </summary>
	public class Ladder : MonoBehaviour
	{
		public GameObject ladderPlatform;
		/// <summary>
		/// When we detect a collision we check if it's with the character. If it is, we signal the ladder is colliding.
		/// </summary>
		/// <param name="collider">Collider.</param>
		protected virtual void OnTriggerEnter2D(Collider2D collider)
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
			behavior.BehaviorState.LadderColliding=true;

		}

		/// <summary>
		/// On stay, we move the player with the ladder and stop if it's above us. We also reactive the player's collisions (deactivated while climbing a ladder)
		/// </summary>
		/// <param name="collider">Collider.</param>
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
			
			// Set again every step so the flag holds while inside, even after an overlapping
			// ladder's exit cleared it.
			behavior.BehaviorState.LadderColliding=true;

			if (behavior.BehaviorState.LadderClimbing)
			{
				// Centers the climber horizontally on the ladder and keeps its height.
				controller.transform.position = new Vector2(transform.position.x, controller.transform.position.y);    
			}

			if (ladderPlatform != null)
			{
				// Once the character's bottom is above the top, climbing ends and collisions are
				// turned back on.
				if (ladderPlatform.transform.position.y<controller.BottomPosition.y)
				{
					behavior.BehaviorState.LadderClimbing=false;
					behavior.BehaviorState.CanMoveFreely=true;
					behavior.BehaviorState.LadderClimbingSpeed=0f;
					controller.CollisionsOn();
				}
			}
			else
			{
				if (this.GetComponent<SpriteRenderer>().bounds.max.y < controller.BottomPosition.y)
				{
					behavior.BehaviorState.LadderClimbing=false;
					behavior.BehaviorState.CanMoveFreely=true;
					behavior.BehaviorState.LadderClimbingSpeed=0f;
					controller.CollisionsOn();
				}
			}
		}
		
		/// <summary>
		/// When we detect a collision we check if it's with the character. If it is, we signal the ladder is not colliding anymore.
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
			// Leaving also clears climbing, so a character stepping off the side never stays in
			// the climbing state.
			behavior.BehaviorState.LadderColliding=false;
			behavior.BehaviorState.LadderClimbing=false;
			behavior.BehaviorState.CanMoveFreely=true;
		}
	}
}
