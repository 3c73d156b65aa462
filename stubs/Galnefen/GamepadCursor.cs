// Stand-in for the studio's shared library: GamepadCursor, the pad-driven world cursor kept within extents.
using System;
using UnityEngine;

namespace GalnefenInputUtility
{
    public class GamepadCursor : MonoBehaviour
    {
        public event Action onPushLeftExtent;
        public event Action onPushRightExtent;

        private bool hasExtents;
        private float maxUp, minUp, maxRight, minRight;

        /// <summary>Driving the cursor: enabled, active and not in mouse mode.</summary>
        public bool isEnabled => enabled && gameObject.activeInHierarchy && !PlatformState.isUsingMouse;

        /// <summary>Keeps the cursor within x in [minRight, maxRight] and y in [minUp, maxUp].</summary>
        public void EnableExtents(float maxUp, float minUp, float maxRight, float minRight)
        {
            this.maxUp = maxUp;
            this.minUp = minUp;
            this.maxRight = maxRight;
            this.minRight = minRight;
            hasExtents = true;
        }

        /// <summary>
        /// Host/test hook for stick movement: moves by delta, clamped to the extents; pushing past the left or
        /// right extent raises onPushLeftExtent / onPushRightExtent. Ignored while not isEnabled.
        /// </summary>
        public void Move(Vector2 delta)
        {
            if (!isEnabled) return;

            var position = transform.position;
            var x = position.x + delta.x;
            var y = position.y + delta.y;
            var pushedLeft = false;
            var pushedRight = false;

            if (hasExtents)
            {
                if (x < minRight)
                {
                    x = minRight;
                    pushedLeft = delta.x < 0;
                }
                else if (x > maxRight)
                {
                    x = maxRight;
                    pushedRight = delta.x > 0;
                }
                y = Mathf.Clamp(y, minUp, maxUp);
            }

            transform.position = new Vector3(x, y, position.z);
            if (pushedLeft) onPushLeftExtent?.Invoke();
            if (pushedRight) onPushRightExtent?.Invoke();
        }
    }
}
