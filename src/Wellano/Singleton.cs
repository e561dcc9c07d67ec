using UnityEngine;

namespace Wellano
{
    /// <summary>
    /// リソースの読み込み状態
    /// </summary>
    public enum ResourceLoadState
    {
        /// <summary> 待ち状態 </summary>
        Wait,
        /// <summary> 読み込み中 </summary>
        Loading,
        /// <summary> 読み込み完了 </summary>
        Ready,
        /// <summary> 未読み込み </summary>
        Unloaded,
    }

    /// <summary>
    /// 準シングルトンのモード
    /// </summary>
    public enum SemiSingletonMode
    {
        /// <summary> 破棄して再生成 </summary>
        DestroyWithBehaviour,
        /// <summary> ゴーストを残して再生成 </summary>
        GhostAndRecreate,
        /// <summary> ゴーストを残して再利用 </summary>
        GhostAndReuse,
    }
}
