namespace Wellano
{
    /// <summary>
    /// Behaviour のライフサイクル上の状態
    /// </summary>
    public enum BehaviourState
    {
        None,
        Awake,
        WarmUp,
        Start,
        Ready,
    }
}
