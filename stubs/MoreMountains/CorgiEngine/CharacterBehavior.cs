// Stand-in for the platformer kit's CharacterBehavior (MoreMountains.CorgiEngine): the character's state, health, damage and death.
using System.Collections;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class CharacterBehaviorState
    {
        public bool Gripping;
        public bool LadderColliding;
        public bool LadderClimbing;
        public bool LadderTopColliding;
        public bool CanMoveFreely = true;
        public float LadderClimbingSpeed;
        public bool IsDead;
    }

    public class CharacterBehavior : MonoBehaviour
    {
        public int Health = 100;
        public GameObject HurtEffect;
        public bool cantTakeDamage;

        public CharacterBehaviorState BehaviorState { get { return _state; } }
        public float HorizontalMove { get { return _horizontalMove; } }
        public float VerticalMove { get { return _verticalMove; } }

        protected CorgiController _controller;
        protected Vector3 _initialScale;
        protected int _initialHealth;
        protected float _horizontalMove;
        protected float _verticalMove;
        CharacterBehaviorState _state = new CharacterBehaviorState();

        protected virtual void Awake()
        {
            _controller = GetComponent<CorgiController>();
        }

        protected virtual void Start()
        {
            _initialScale = transform.localScale;
            _initialHealth = Health;
        }

        // The kit's climb start: the up key at a ladder starts climbing, collisions off (the Ladder script ends it).
        protected virtual void Update()
        {
            if (_state.LadderColliding && !_state.LadderClimbing && Input.GetKeyDown(KeyCode.UpArrow))
            {
                _state.LadderClimbing = true;
                _state.CanMoveFreely = false;
                if (_controller != null) _controller.CollisionsOff();
            }
        }

        public virtual void TakeDamage(int damage, GameObject instigator)
        {
            if (cantTakeDamage || _state.IsDead) return;
            Health -= damage;
            if (Health <= 0)
                LevelManager.Instance.KillPlayer();
        }

        public virtual void Kill()
        {
            _state.IsDead = true;
            Health = 0;
        }

        // Drops the movement input and ladder/grip state (not IsDead).
        public virtual void ResetParameters()
        {
            _horizontalMove = 0f;
            _verticalMove = 0f;
            _state.Gripping = false;
            _state.LadderClimbing = false;
            _state.LadderClimbingSpeed = 0f;
            _state.CanMoveFreely = true;
        }

        public virtual void SetHorizontalMove(float value) { _horizontalMove = value; }

        public virtual void SetVerticalMove(float value) { _verticalMove = value; }

        // After delay, layer 9 collides again with layers 12 and 13 (ignored while the character is hurt).
        protected virtual IEnumerator ResetLayerCollision(float delay)
        {
            yield return new WaitForSeconds(delay);
            Physics2D.IgnoreLayerCollision(9, 12, false);
            Physics2D.IgnoreLayerCollision(9, 13, false);
        }

        // Alive again at position: health, scale and collider as at start, collisions on, at rest.
        internal void Revive(Vector3 position)
        {
            transform.position = position;
            transform.localScale = _initialScale;
            Collider2D box = GetComponent<Collider2D>();
            if (box != null) box.enabled = true;
            _state.IsDead = false;
            Health = _initialHealth;
            if (_controller != null)
            {
                _controller.SetForce(Vector2.zero);
                _controller.CollisionsOn();
            }
        }
    }
}
