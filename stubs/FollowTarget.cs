// Stub of Unity's Standard Assets FollowTarget camera script, which no registry serves: it holds
// the target only, the member GameManager.SwapPlayers uses; it does not move the camera.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class FollowTarget : MonoBehaviour
    {
        public Transform target;
    }
}
