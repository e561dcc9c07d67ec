/*
 * Wraps a coroutine factory so one run can be paused, resumed, stopped and restarted on an owner
 * MonoBehaviour. Start builds a wrapper enumerator and hands it to the owner. The wrapper creates
 * the inner enumerator and steps it only while the state is Running. Otherwise it yields a
 * WaitUntil that resumes once Unpause sets Running again.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Wellano
{
    /// <summary>
    /// コルーチンの状態管理用
    /// </summary>
    public class CoroutineEx
    {
        private readonly MonoBehaviour owner;

        private readonly Func<IEnumerator> creator;

        private readonly CoroutineType type;

        private CoroutineState state;

        private IEnumerator coroutineWrapper;

        private CustomYieldInstruction yieldInstructionPause;

        public CoroutineEx(Func<IEnumerator> creator, MonoBehaviour owner)
        {
            this.creator = creator;
            this.owner = owner;
            this.state = CoroutineState.None;

            // Built once and reused on every paused frame.
            this.yieldInstructionPause = new WaitUntil(() => this.state == CoroutineState.Running);
        }

        public void Start()
        {
            // Start is allowed again once Stop, or a natural finish, has cleared the wrapper.
            if (this.coroutineWrapper != null)
            {
                throw new InvalidOperationException("既にコルーチンはスタートしています.");
            }

            this.state = CoroutineState.Running;
            // Each Start calls the factory anew, so Restart runs the work from its beginning
            // rather than resuming it.
            this.coroutineWrapper = this.CoroutineWrapper();
            this.owner.StartCoroutine(this.coroutineWrapper);
        }

        public void Stop()
        {
            this.owner.StopCoroutine(this.coroutineWrapper);
            // Stop leaves the state unchanged, so stopping a paused run keeps GetState at Pause
            // until the next Start.
            this.coroutineWrapper = null;
        }

        /// <summary>
        /// Pause takes effect only after the value yielded by the current step completes, because
        /// the wrapper checks the state between steps.
        /// </summary>
        public void Pause()
        {
            this.state = CoroutineState.Pause;
        }

        public void Unpause()
        {
            this.state = CoroutineState.Running;
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        public CoroutineState GetState()
        {
            return this.state;
        }

        /// <summary>
        /// コルーチンの実行をラップする
        /// </summary>
        private IEnumerator CoroutineWrapper()
        {
            // A null enumerator from the factory ends the run at once with state End.
            var coroutine = this.creator();
            while (this.state != CoroutineState.End)
            {
                if (this.state == CoroutineState.Running)
                {
                    if (coroutine != null && coroutine.MoveNext())
                    {
                        // Forwarding Current lets Unity honour the inner coroutine's own yield
                        // instructions, including nested enumerators.
                        yield return coroutine.Current;
                    }
                    else
                    {
                        this.state = CoroutineState.End;
                    }
                }
                else
                {
                    yield return this.yieldInstructionPause;
                }
            }
            
            // ここに到達したということはStop系以外で終了したということなので、owner側でコルーチンを終了しても何もしない
            this.coroutineWrapper = null;
        }
    }
}
