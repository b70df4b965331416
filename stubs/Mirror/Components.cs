// Stand-in for Mirror's NetworkTransform, NetworkTransformChild, NetworkAnimator and NetworkRigidbody: own code,
// written from the game's calls; in one world there is nothing to send, so they keep their settings.
using UnityEngine;

namespace Mirror
{
    public class NetworkTransform : NetworkBehaviour
    {
        public bool clientAuthority;
        public bool syncPosition = true;
        public bool syncRotation = true;
    }

    public class NetworkTransformChild : NetworkBehaviour
    {
        public bool clientAuthority;
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator;
        public void SetTrigger(string triggerName) { if (animator != null) animator.SetTrigger(triggerName); }
    }
}

namespace Mirror.Experimental
{
    public class NetworkRigidbody : NetworkBehaviour
    {
        public bool clientAuthority;
    }
}
