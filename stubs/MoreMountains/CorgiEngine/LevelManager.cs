// Stand-in for the platformer kit's LevelManager (MoreMountains.CorgiEngine): the level's player, its deaths and respawns, and resuming play.
using System;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class LevelManager : MonoBehaviour
    {
        public static LevelManager Instance { get; private set; }

        public static event Action OnResetPosition;

        protected CharacterBehavior _player;
        protected Vector3 _startPosition;

        protected virtual void Awake()
        {
            Instance = this;
            OnResetPosition = null;
        }

        protected virtual void Start()
        {
            _player = FindObjectOfType<CharacterBehavior>();
            GameManager.Instance.Player = _player;
            if (_player != null) _startPosition = _player.transform.position;
        }

        // The character dies (health and stars bookkept by the game), a popup shows where it fell,
        // and it comes back alive at its start point.
        public virtual void KillPlayer()
        {
            if (_player == null || _player.cantTakeDamage || _player.BehaviorState.IsDead) return;
            Vector3 fell = _player.transform.position;
            _player.Kill();
            GameManager.Instance.ReduceHealth();
            if (GameManagerUI.instance != null) GameManagerUI.instance.SpawnHealthDecrease(fell);
            _player.Revive(_startPosition);
            if (OnResetPosition != null) OnResetPosition();
        }

        // Resumes the level once the key pin is solved.
        public virtual void Play()
        {
            GameManager.Instance.KeyPinBreaked();
            GameManager.Instance.Play();
            GameManager.Instance.CanMove = true;
        }
    }
}
