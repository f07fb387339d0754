using UnityEngine;
using MoreMountains.Tools;

// This class defines the behaviour of the Character, host of the CharacterBehavior (in charge of actions) and the CorgiController (in charge of physics behavior)
namespace MoreMountains.CorgiEngine
{	
	/// <summary>
	/// An override for the CharacterBehavior class
	/// </summary>
	public class SuperHipsterBrosCharacter : CharacterBehavior
	{
		private Color initialColor;

		protected override void Start()
		{
			base.Start();
			// The hurt flicker in TakeDamage ends on this colour.
			if (GetComponent<SpriteRenderer>() != null) initialColor = GetComponent<SpriteRenderer>().color;
		}

		public virtual void Grow(float growthFactor)
		{
			this.transform.localScale *= growthFactor;
		}

		public virtual void Shrink(float shrinkFactor)
		{
			this.transform.localScale = this.transform.localScale / shrinkFactor;
		}

		public virtual void ResetScale(float growthFactor)
		{			
			this.transform.localScale = _initialScale;
		}
		
		/// <summary>
		/// Makes the character take the specified amount of damage.
		/// </summary>
		/// <param name="damage">The amount of damage to take</param>
		/// <param name="instigator">Instigator.</param>
		public override void TakeDamage(int damage, GameObject instigator)
		{
			if (HurtEffect != null)
			{
				Instantiate (HurtEffect,transform.position,transform.rotation);
			}
			// if the character has already reduced its size, we kill it
			if(this.transform.localScale.y == _initialScale.y)
			{
				LevelManager.Instance.KillPlayer ();

			}
			else
			{
				// Stops collisions between layer 9 and layers 12 and 13. ResetLayerCollision is
				// started with a 0.5 second delay.
				Physics2D.IgnoreLayerCollision(9, 12, true);
				Physics2D.IgnoreLayerCollision(9, 13, true);
				StartCoroutine (ResetLayerCollision(0.5f));
				Shrink(2);
				
				if (GetComponent<Renderer>() != null)
				{
					Color flashColor = new Color32(255,20,20,255);
					// Flickers red for 0.5 seconds, switching every 0.05 seconds.
					StartCoroutine(MMImage.Flicker(GetComponent<Renderer>(),flashColor,0.05f,0.5f,initialColor));
				}
			}
			
		}
		
		///<summary>
		/// Called when the main character gets killed.
		/// </summary>
		public override void Kill()
		{
			// we prevent the character from moving, changing its parameters and colliding with stuff
			_controller.SetForce(new Vector2(0,0));
			_controller.CollisionsOff();
			GetComponent<Collider2D>().enabled = false;
			BehaviorState.IsDead=true;
			Health = 0;

			// we reset our parameters
			_controller.ResetParameters();
			ResetParameters();

			// we make the character jump up
			_controller.SetForce(new Vector2(0f,20f));
		}
	}
}
