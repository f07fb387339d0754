// Stand-in for the platformer kit's GUIManager (MoreMountains.CorgiEngine): the level's points label and pause screen.
using UnityEngine;
using UnityEngine.UI;

namespace MoreMountains.CorgiEngine
{
    public class GUIManager : MonoBehaviour
    {
        public static GUIManager Instance { get; private set; }

        public Text PointsText;
        public GameObject PauseScreen;

        protected virtual void Awake()
        {
            Instance = this;
        }

        public virtual void RefreshPoints()
        {
            if (PointsText != null) PointsText.text = GameManager.Instance.Points.ToString();
        }

        public virtual void SetPause(bool state)
        {
            if (PauseScreen != null) PauseScreen.SetActive(state);
        }
    }
}
