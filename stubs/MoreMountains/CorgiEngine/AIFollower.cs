// Stand-in for the platformer kit's AIFollower (MoreMountains.CorgiEngine): a component switched on and off by the Lalet.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class AIFollower : MonoBehaviour
    {
    }
}
