// Stand-in for the platformer kit's CorgiController (MoreMountains.CorgiEngine): the character's physics state (parameters, speed, collisions on/off); it does not move anything itself.
using System;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    [Serializable]
    public class CorgiControllerParameters
    {
        public float Gravity = -30f;
    }

    public class CorgiController : MonoBehaviour
    {
        public CorgiControllerParameters DefaultParameters = new CorgiControllerParameters();

        public CorgiControllerParameters Parameters { get { return DefaultParameters; } }

        public Vector2 Speed { get { return _speed; } }

        public bool CollisionsActive { get { return _collisionsActive; } }

        protected Vector2 _speed;
        protected bool _collisionsActive = true;

        // Bottom centre of the collider's bounds (the transform's position without a collider).
        public Vector2 BottomPosition
        {
            get
            {
                Collider2D box = GetComponent<Collider2D>();
                if (box == null) return transform.position;
                Bounds b = box.bounds;
                return new Vector2(b.center.x, b.min.y);
            }
        }

        public virtual void SetForce(Vector2 force) { _speed = force; }

        public virtual void SetVerticalForce(float y) { _speed.y = y; }

        public virtual void AddHorizontalForce(float x) { _speed.x += x; }

        public virtual void AddVerticalForce(float y) { _speed.y += y; }

        public virtual void CollisionsOn() { _collisionsActive = true; }

        public virtual void CollisionsOff() { _collisionsActive = false; }

        // Back to rest: no speed left from before.
        public virtual void ResetParameters() { _speed = Vector2.zero; }
    }
}
