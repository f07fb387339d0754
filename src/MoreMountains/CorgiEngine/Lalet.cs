using UnityEngine;

// This class defines the behaviour of the Lalet gameobject, which starts following the player on first contact and hurts it on later contacts.
///Add this class to any gameobject with a 2D trigger collider. The first time a character enters said collider, the Lalet wakes up; after that, it hurts the character on contact
namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Sleeps until the first Player contact, then follows and deals DamageToGive on every later
	/// contact. Both reset handlers put it back to sleep.
	/// </summary>
	public class Lalet : MonoBehaviour
	{

		protected Vector2 _lastPosition;
		protected Vector2 _velocity;
		private Vector3 firstPosition;
		private Vector3 localPosition;

		public CircleCollider2D circleCol;
		public AIFollower followScript;
		public CorgiController laletController;
		public int DamageToGive = 10;
		public bool takeDamage = true;

		/// <summary>
		/// Subscribes only to managers that exist when enabled. A manager created later is never
		/// hooked up.
		/// </summary>
		private void OnEnable()
		{
			if (StageEditorLevelManager.Instance != null)
			{
				StageEditorLevelManager.OnResetPosition += ResetPosStage;
			}

			if (LevelManager.Instance != null)
			{
				LevelManager.OnResetPosition += ResetPos;
			}
		}

		private void OnDisable()
		{
			if (StageEditorLevelManager.Instance != null)
			{
				StageEditorLevelManager.OnResetPosition -= ResetPosStage;
			}

			if (LevelManager.Instance != null)
			{
				LevelManager.OnResetPosition -= ResetPos;
			}
		}

		void ResetPosStage()
		{
			// localPosition is written last, so it decides the final placement if the parent has
			// moved since Start.
			transform.position = firstPosition;
			transform.localPosition = localPosition;
			takeDamage = true;
			circleCol.enabled = true;
			followScript.enabled = false;
			laletController.enabled = false;
			// Zero gravity keeps the sleeping Lalet where it is until it wakes.
			laletController.DefaultParameters.Gravity = 0f;
		}

		void ResetPos()
		{
			transform.position = firstPosition;
			transform.localPosition = localPosition;
			takeDamage = true;
			circleCol.enabled = true;
			followScript.enabled = false;
			laletController.enabled = false;
			laletController.DefaultParameters.Gravity = 0f;
		}

		void Start()
		{
			firstPosition = transform.position;
			localPosition = transform.localPosition;
		}
		/// <summary>
		/// On FixedUpdate, computes velocity
		/// </summary>
		public virtual void FixedUpdate()
		{
			if (!GameManager.Instance.Playing)
			{
				return;
			}
			// Skipped while not playing, so the first step after play resumes measures from a
			// stale _lastPosition.
			_velocity = (_lastPosition - (Vector2)transform.position) / Time.deltaTime;
			_lastPosition = transform.position;
		}

		/// <summary>
		/// When the player collides with us, we wake up on the first contact and hurt it on the next ones
		/// </summary>
		/// <param name="collider">Collider.</param>
		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
			if (collider.tag != "Player") { return;}

			// we get the colliding object's CharacterBehavior component
			CharacterBehavior objectHealth = collider.GetComponent<CharacterBehavior>();
			// if it exists...
			if (objectHealth == null) {return;}
			// The first contact only wakes it and never hurts. Damage starts on the next entry.
			if (takeDamage) {
				takeDamage = false;
				circleCol.enabled = false;
				followScript.enabled = true;
				laletController.enabled = true;
				laletController.DefaultParameters.Gravity = -100;
			} else {
				objectHealth.TakeDamage(DamageToGive, gameObject);
			}
		}
	}
}
