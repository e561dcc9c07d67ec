/*
 * Moves the runner on its own in Update. Each frame gravity lowers the vertical velocity, the
 * horizontal direction plus AdditionalMovingDirectionX is scaled by speed, and the player is
 * snapped onto the top of any ground it falls through. The public input methods only set the
 * direction or the vertical velocity. Dead freezes Update until Ready resets position, velocity
 * and flags for a new attempt. Nothing moves until RunHandler.Initialize assigns stage.
 */
using System;
using System.Collections;
using Run.Components.Run.Stage;
using UnityEngine;

namespace Run.Components.Run.Player
{
    /// <summary>
    /// The runner. Its position is the middle of its feet; it moves itself each frame in scaled
    /// time, falls and lands on the stage's grounds.
    /// </summary>
    public class RunPlayer : MonoBehaviour
    {
        public enum AnimationStates
        {
            Idle,
            Run,
            Dead,
            Appearance,
            DisAppearance,
        }

        [SerializeField]
        private float speed = 6f;

        [SerializeField]
        private float jumpSpeed = 12f;

        [SerializeField]
        private float gravity = 30f;

        [SerializeField]
        private Vector2 size = new Vector2(0.8f, 1.6f);

        [SerializeField]
        private float effectSeconds = 0.3f;

        [SerializeField]
        private AudioSource audioSource;

        /// <summary>
        /// While this is null, Update returns at once, so the player neither moves nor falls.
        /// </summary>
        internal RunStage stage;

        /// <summary>
        /// The move methods set -1, 0 or 1, but AcceptMovingDirectionX takes any value; the sum
        /// with AdditionalMovingDirectionX is multiplied by speed.
        /// </summary>
        private float movingDirectionX;

        /// <summary>
        /// Units per second, positive upward; gravity lowers it each frame and a landing sets it
        /// back to zero.
        /// </summary>
        private float velocityY;

        private bool dead;

        public AudioClip JumpAudioClip { get; set; }

        /// <summary>
        /// Added to the move direction, as the gyro steers in the air.
        /// </summary>
        public float AdditionalMovingDirectionX { get; set; }

        public bool IsOnAir { get; private set; }

        /// <summary>
        /// Touches traps only while true.
        /// </summary>
        public bool Enabled { get; set; }

        public AnimationStates AnimationState { get; private set; }

        public Vector2 Size => size;

        public void BeginMoveLeft()
        {
            movingDirectionX = -1f;
        }

        public void BeginMoveRight()
        {
            movingDirectionX = 1f;
        }

        public void StopMove()
        {
            movingDirectionX = 0f;
            AdditionalMovingDirectionX = 0f;
        }

        public void AcceptMovingDirectionX(float directionX)
        {
            movingDirectionX = directionX;
        }

        /// <summary>
        /// Jumps from the ground.
        /// </summary>
        public void Jump()
        {
            // IsOnAir is recomputed in every Update, so after a landing frame clears it a new jump
            // is accepted.
            if (IsOnAir || dead)
            {
                return;
            }
            velocityY = jumpSpeed;
            IsOnAir = true;
            if (JumpAudioClip != null)
            {
                audioSource.PlayOneShot(JumpAudioClip);
            }
        }

        /// <summary>
        /// Cuts a rising jump short.
        /// </summary>
        public void StopJump()
        {
            if (velocityY > 0f)
            {
                // Halving shortens the rise: with jumpSpeed 12 and gravity 30 it reaches zero
                // after 0.2 seconds instead of 0.4.
                velocityY *= 0.5f;
            }
        }

        public void Dead()
        {
            // With dead set, Update returns early and the player stays where it died until Ready
            // clears it.
            dead = true;
            movingDirectionX = 0f;
            velocityY = 0f;
            AnimationState = AnimationStates.Dead;
        }

        public void RunAnimation()
        {
            AnimationState = AnimationStates.Run;
        }

        public void Idle()
        {
            AnimationState = AnimationStates.Idle;
        }

        public void Appearance(Action onComplete)
        {
            StartCoroutine(PlayEffect(AnimationStates.Appearance, AnimationStates.Idle, onComplete));
        }

        public void DisAppear(Action onComplete)
        {
            // Unlike Appearance, which ends in Idle, the DisAppearance state remains after the
            // effect finishes.
            StartCoroutine(PlayEffect(AnimationStates.DisAppearance, AnimationStates.DisAppearance, onComplete));
        }

        internal void Ready(Vector3 startPosition)
        {
            transform.position = startPosition;
            movingDirectionX = 0f;
            AdditionalMovingDirectionX = 0f;
            velocityY = 0f;
            IsOnAir = false;
            dead = false;
            Enabled = true;
            Idle();
        }

        private IEnumerator PlayEffect(AnimationStates during, AnimationStates after, Action onComplete)
        {
            AnimationState = during;
            // This uses scaled time, so a time scale of zero holds the effect and delays
            // onComplete.
            yield return new WaitForSeconds(effectSeconds);
            AnimationState = after;
            onComplete?.Invoke();
        }

        private void Update()
        {
            if (dead || stage == null)
            {
                return;
            }

            var from = transform.position;
            // At 60 frames per second, a gravity of 30 takes 0.5 off the velocity each frame.
            velocityY -= gravity * Time.deltaTime;
            var to = from + new Vector3((movingDirectionX + AdditionalMovingDirectionX) * speed * Time.deltaTime, velocityY * Time.deltaTime, 0f);

            // The player counts as airborne unless a ground catches it below during this frame.
            IsOnAir = true;
            foreach (var ground in stage.Grounds)
            {
                var top = ground.y + ground.height;
                // The strict comparisons mean a feet box whose edge only touches a ground's side
                // edge does not stand on it.
                var above = to.x + size.x / 2 > ground.x && to.x - size.x / 2 < ground.x + ground.width;
                // The player lands only while falling and crossing the top between from and to. A
                // rise through a ground passes through it. Example: from.y 2.1, to.y 1.9 and top 2
                // put the feet at 2.
                if (above && velocityY <= 0f && from.y >= top && to.y <= top)
                {
                    to.y = top;
                    velocityY = 0f;
                    IsOnAir = false;
                }
            }
            transform.position = to;
        }
    }
}
