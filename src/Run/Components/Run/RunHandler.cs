using System;
using System.Collections.Generic;
using Run.Components.Run.Player;
using Run.Components.Run.Stage;
using Run.Components.Run.Stage.Trap;
using UnityEngine;

namespace Run.Components.Run
{
    /// <summary>
    /// Holds the stage and the player of a run and tells when the player falls or touches a trap.
    /// </summary>
    public class RunHandler : MonoBehaviour
    {
        public enum EventTypes
        {
            Falled,
        }

        /// <summary>
        /// Raised once when the player drops below the stage's fall line.
        /// </summary>
        public event Action<EventTypes> OnEvent;

        /// <summary>
        /// Raised when an Enabled player touches a trap, once per trap until Ready.
        /// </summary>
        public event Action<TrapBase> OnTrapEvent;

        private readonly HashSet<TrapBase> touchedTraps = new HashSet<TrapBase>();

        private bool falled;

        public RunStage Stage { get; private set; }

        public RunPlayer Player { get; private set; }

        /// <summary>
        /// Replaces any stage and player with new ones from the prefabs.
        /// </summary>
        public void Initialize(RunStage stagePrefab, RunPlayer playerPrefab)
        {
            if (Stage != null)
            {
                Destroy(Stage.gameObject);
            }
            if (Player != null)
            {
                Destroy(Player.gameObject);
            }
            Stage = Instantiate(stagePrefab, transform, false);
            Player = Instantiate(playerPrefab, transform, false);
            Player.stage = Stage;
        }

        /// <summary>
        /// Puts the player back at the start, standing, still and Enabled.
        /// </summary>
        public void Ready()
        {
            touchedTraps.Clear();
            falled = false;
            Player.Ready(Stage.StartPosition);
        }

        private void Update()
        {
            if (Player == null || Stage == null)
            {
                return;
            }

            if (!falled && Player.transform.position.y < Stage.FallLineY)
            {
                falled = true;
                OnEvent?.Invoke(EventTypes.Falled);
            }

            foreach (var trap in Stage.Traps)
            {
                if (Player.Enabled && !touchedTraps.Contains(trap) && trap.Touches(Player.transform.position, Player.Size))
                {
                    touchedTraps.Add(trap);
                    OnTrapEvent?.Invoke(trap);
                }
            }
        }
    }
}
