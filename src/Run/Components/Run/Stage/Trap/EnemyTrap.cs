using UnityEngine;

namespace Run.Components.Run.Stage.Trap
{
    /// <summary>
    /// An enemy or a fire: touching it fails the stage.
    /// </summary>
    public class EnemyTrap : TrapBase
    {
        public enum EnemyTypes
        {
            Fire,
            Enemy,
        }

        [SerializeField]
        private EnemyTypes enemyType;

        public EnemyTypes EnemyType => enemyType;
    }
}
