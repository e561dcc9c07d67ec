namespace Wellano
{
    /// <summary>
    /// コルーチンの状態
    /// </summary>
    public enum CoroutineState
    {
        None,
        Running,
        Pause,
        End,
    }

    /// <summary>
    /// コルーチンの種類
    /// </summary>
    public enum CoroutineType
    {
        None,
    }
}
