using System.Collections.Generic;
using System.Linq;
using Run.Components.Run.Stage.Trap;
using UnityEngine;

namespace Run.Components.Run.Stage
{
    /// <summary>
    /// A course: where the player starts, the grounds it runs on, the line below which it has
    /// fallen, and the traps, the goal among them.
    /// </summary>
    public class RunStage : MonoBehaviour
    {
        [SerializeField]
        private Transform startPoint;

        /// <summary>
        /// In the stage's own coordinates, x and y being the lower left corner.
        /// </summary>
        [SerializeField]
        private Rect[] grounds;

        [SerializeField]
        private float fallLineY;

        [SerializeField]
        private GoalTrap goal;

        public float TimeLimitSeconds { get; set; }

        public Vector3 StartPosition => startPoint.position;

        public float FallLineY => transform.position.y + fallLineY;

        public IEnumerable<Rect> Grounds => grounds.Select(ground => new Rect(ground.x + transform.position.x, ground.y + transform.position.y, ground.width, ground.height));

        public TrapBase[] Traps { get; private set; }

        private void Awake()
        {
            Traps = GetComponentsInChildren<TrapBase>();
        }

        /// <summary>
        /// The middle of the goal's top.
        /// </summary>
        public Vector3 FindGoalPosition()
        {
            return goal.transform.position + new Vector3(0f, goal.Size.y / 2);
        }
    }
}
