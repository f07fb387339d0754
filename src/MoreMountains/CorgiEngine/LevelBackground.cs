using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace MoreMountains.CorgiEngine
{
    /// <summary>
    /// Add this class to a level background to be able to force it to follow the camera in edit mode
    /// </summary>
    [ExecuteInEditMode]
    public class LevelBackground : MonoBehaviour
    {
        public bool FollowCamera=true;
        public bool FollowCameraEditMode=true;

        protected CameraController _cameraController;

        protected virtual void OnEnable()
        {
            // Looked up only on enable. Without a camera controller the background stays put until
            // the component is re-enabled.
            _cameraController = GameObject.FindObjectOfType<CameraController>();
        }

        /// <summary>
        /// On Update we move our background to the camera's position
        /// </summary>
        protected virtual void Update()
        {
            if (_cameraController==null)
            {
                return;
            }
            if (FollowCamera)
            {
                // In edit mode, following happens only when FollowCameraEditMode is set.
                if ( (!FollowCameraEditMode) && (!Application.isPlaying) )
                {
                    return;
                }
                // Keeps its own z so the background's depth doesn't change.
                transform.position=new Vector3(_cameraController.transform.position.x,_cameraController.transform.position.y,transform.position.z);
            }
        }
    }
}
