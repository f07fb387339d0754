using UnityEngine;
using MoreMountains.Tools;

// This component is for you to controle a surface (like a platform, or a floor).
// Like friction, for example, or make the surface act like a treadmill or a trampoline.
namespace MoreMountains.CorgiEngine
{
	public class SurfaceModifier : MonoBehaviour
	{
		[HeaderAttribute("Friction")]
		[Information("Set a friction between 0.01 and 0.99 to get a slippery surface (close to 0 is very slippery, close to 1 is less slippery).\nOr set it above 1 to get a sticky surface. The higher the value, the stickier the surface.",InformationAttribute.InformationType.Info,false)]
		/// Sets a friction, the lower, the slipperier the surface.
		public float Friction;

		[HeaderAttribute("Force")]
		[Information("Use these to add X or Y (or both) forces to any CorgiController that gets grounded on this surface. Adding a X force will create a treadmill (negative value > treadmill to the left, positive value > treadmill to the right). A positive y value will create a trampoline, a bouncy surface, or a jumper for example.",InformationAttribute.InformationType.Info,false)]
		// you can set an optionnal speed and force here, which will be added to the colliding CorgiControllers
		/// a force to add to the colliding corgi controller
		public Vector2 AddedForce=Vector2.zero;

		// When a controller stays on the surface, we add our forces to it
		public virtual void OnTriggerStay2D(Collider2D collider)
		{			
			// Runs every physics step while the controller is inside, so both forces are added
			// again each step.
			CorgiController controller = collider.GetComponent<CorgiController>(); 

			if (controller == null)
			{
				return;
			}
			controller.AddHorizontalForce(AddedForce.x);
			// Y is treated as a height: force is sqrt(2·y·g). A y of 4 with gravity -30 gives
			// about 15.5. A y of 0 adds nothing, while a negative y or positive gravity gives NaN.
			controller.AddVerticalForce(Mathf.Sqrt( 2f * AddedForce.y * -controller.Parameters.Gravity));
		}
	}
}
