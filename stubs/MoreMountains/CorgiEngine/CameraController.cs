// Stand-in for the platformer kit's CameraController (MoreMountains.CorgiEngine): a marker component the level background follows.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class CameraController : MonoBehaviour
    {
    }
}
