using UnityEngine;

namespace Run.Components.Run.Stage.Effect
{
    /// <summary>
    /// A visual effect driven by its owner through play, stop, speed and disposal.
    /// </summary>
    public interface IEffect
    {
        /// <summary>
        /// Execute callback when Effect discarded.
        /// </summary>
        System.Action<IEffect> OnDisposeCallback { get; set; }

        void InitializeEffect();

        /// <summary>
        /// Effectを開始する
        /// </summary>
        void Play();

        /// <summary>
        /// Effectを止める
        /// </summary>
        void Stop();

        bool IsPlaying();

        void Dispose();


        /// <summary>
        /// Takes a rate, so a value like 2 means double speed rather than an absolute speed.
        /// </summary>
        void AcceptAnimationSpeed(float speedRate);


    }
}
