namespace Run.Components.Run.Stage.Trap
{
    /// <summary>
    /// The goal: touching it clears the stage.
    /// </summary>
    public class GoalTrap : TrapBase
    {
    }
}
