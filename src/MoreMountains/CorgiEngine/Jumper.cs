using UnityEngine;

// This class defines the behaviour of the Jumper gameobject, which propels the player upwards upon contact.
///Add this component to a gameobject with a trigger collider and it'll give any CorgiController that stays in its trigger a vertical boost.
namespace MoreMountains.CorgiEngine
{
	public class Jumper : MonoBehaviour
	{
		/// the jump height, in units
		public float JumpPlatformBoost=40f;

		/// <summary>
		/// When we stay on the jumper, we give the player a boost
		/// </summary>
		/// <param name="collider">Collider.</param>
		public virtual void OnTriggerStay2D(Collider2D collider)
		{
			CorgiController controller = collider.GetComponent<CorgiController>();
			if (controller==null)
			{
				return;
			}
			// Speed needed to reach JumpPlatformBoost height is sqrt(2·h·g). With 40 and gravity
			// -30 it is about 49. This is applied every step inside the trigger. Gravity must be
			// negative, or the result is NaN.
			controller.SetVerticalForce(Mathf.Sqrt( 2f * JumpPlatformBoost * -controller.Parameters.Gravity));
		}
	}
}
