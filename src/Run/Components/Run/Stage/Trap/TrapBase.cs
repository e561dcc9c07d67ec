using UnityEngine;

namespace Run.Components.Run.Stage.Trap
{
    /// <summary>
    /// A touch area centred on the trap.
    /// </summary>
    public class TrapBase : MonoBehaviour
    {
        [SerializeField]
        private Vector2 size = Vector2.one;

        public Vector2 Size => size;

        /// <summary>
        /// Whether a box of that size standing on the position overlaps or touches the area, as a runner
        /// standing on top of the goal does.
        /// </summary>
        public bool Touches(Vector3 footPosition, Vector2 boxSize)
        {
            var center = transform.position;
            return Mathf.Abs(footPosition.x - center.x) <= (size.x + boxSize.x) / 2
                && Mathf.Abs(footPosition.y + boxSize.y / 2 - center.y) <= (size.y + boxSize.y) / 2;
        }
    }
}
