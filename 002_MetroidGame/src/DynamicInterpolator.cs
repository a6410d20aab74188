/*
 * Eases the public Current value toward Target with SmoothStep, using a duration computed from the
 * distance to travel. Setting Target while idle starts a Moving leg. Setting it mid-leg enters
 * Interrupting, which first eases to an intermediate value without a jump and then starts a new
 * Moving leg toward the latest Target. Updates come from an UpdateableComponent registered in the
 * constructor.
 */
using System;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public class DynamicInterpolator : GameObject
    {
        private enum Mode
        {
            Idle, 
            Moving,
            Interrupting
        }

        private float m_Target = 0.0f;
        public float Current = 0.0f;
        private Mode m_Mode = Mode.Idle;

        /// <summary>
        /// Normalized progress through the current leg, from 0 to 1. Dividing elapsed dt by
        /// m_TransitionTime advances it.
        /// </summary>
        private float m_Position = 0.0f;
        private float m_StartValue = 0.0f;
        private float m_InterruptTarget = 0.0f;

        /// <summary>
        /// The total time, in seconds, that transitioning the current value
        /// to its target should take.
        /// </summary>
        float m_TransitionTime = 0.0f;

        public float Target
        {
            get
            {
                return m_Target;
            }
            set
            {
                if (value != m_Target)
                {
                    float oldTarget = m_Target;
                    m_Target = value;

                    if (m_Mode == Mode.Idle)
                    {
                        m_Mode = Mode.Moving;
                        m_StartValue = Current;
                        m_TransitionTime = GetTimeFromDistance(
                            Math.Abs(m_Target - m_StartValue));
                    }
                    else if (m_Mode == Mode.Moving)
                    {
                        // Past halfway, the leg simply finishes at the old target. Below halfway,
                        // progress is mirrored to 1 - p, and the start and end are shifted so the
                        // curve still passes through Current. For example, start 0, old target 10
                        // and p = 0.2 give Current 1.04. The new p is 0.8, the shift is 7.92, the
                        // start becomes -7.92 and the interrupt target becomes 2.08, so the value
                        // decelerates from 1.04 to 2.08 over the remaining fifth of the time.
                        if (m_Position >= 0.5f)
                        {
                            m_Mode = Mode.Interrupting;
                            m_InterruptTarget = oldTarget;
                        }
                        else
                        {
                            m_Mode = Mode.Interrupting;
                            float positionDelta = 1.0f - (2.0f * m_Position);
                            float currentDelta =
                                MathHelper.SmoothStep(m_StartValue, oldTarget, m_Position + positionDelta)
                                - MathHelper.SmoothStep(m_StartValue, oldTarget, m_Position);
                            m_Position += positionDelta;

                            m_InterruptTarget = oldTarget - currentDelta;

                            m_StartValue -= currentDelta;
                        }
                    }

                }
            }
        }



        public float ReferenceVelocity = 1.0f;
        public float ReferenceDistance = 1.0f;



        public DynamicInterpolator(GameObject parent)
            : base("DynamicInterpolator", parent)
        {
            AddComponent(new UpdateableComponent(OnUpdate));
            m_Mode = Mode.Idle;
        }



        private void OnUpdate(GameTime gameTime)
        {
            float dt = gameTime.Dt();

            if (m_Mode == Mode.Idle)
            {
                m_Position = 0.0f;
            }
            else if (m_Mode == Mode.Moving)
            {
                // Both leg types keep the transition time of the leg that was in progress.
                m_Position += dt / m_TransitionTime;

                if (m_Position >= 1.0f)
                {
                    m_Position = 0.0f;
                    m_Mode = Mode.Idle;
                    // Current snaps exactly to Target at the end, so SmoothStep rounding can't
                    // leave a residue.
                    Current = Target;
                }
                else
                {
                    Current = MathHelper.SmoothStep(m_StartValue, Target, m_Position);
                }
            }
            else if (m_Mode == Mode.Interrupting)
            {
                m_Position += dt / m_TransitionTime;

                if (m_Position >= 1.0f)
                {
                    m_Position = 0.0f;
                    m_Mode = Mode.Moving;
                    Current = m_InterruptTarget;
                    m_StartValue = Current;
                    // The follow-up leg starts from the interrupt point with a duration based on
                    // its own distance to Target. Target may have changed again during the
                    // interruption.
                    m_TransitionTime = GetTimeFromDistance(
                        Math.Abs(Current - Target));
                }
                else
                {
                    Current = MathHelper.SmoothStep(m_StartValue, m_InterruptTarget, m_Position);
                }
            }
        }

        /// <summary>
        /// Time is distance divided by ReferenceVelocity. Distances shorter than ReferenceDistance
        /// are stretched by up to 3x. For example, with both references at 1, distance 0.5 takes
        /// 0.5 × 2 = 1.0 s and 0.25 takes 0.625 s.
        /// </summary>
        private float GetTimeFromDistance(float distance)
        {
            float time = distance / ReferenceVelocity;
            if (distance < ReferenceDistance)
            {
                time *= 1.0f + (ReferenceDistance - distance) / ReferenceDistance * 2.0f;
            }
            return time;
        }
    }
}
