/*
 * Keeps the timing state shared by property animations; Reset marks one stopped with a negative
 * time and Start runs it from zero.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class PropertyAnimation : GameObject
    {
        public float Duration = 0;

        protected float m_AccumulatedTime;

        public PropertyAnimation(string name, GameObject parent) : base(name, parent)
        {
        }

        public void Reset()
        {
            // Any negative time makes the generic subclass's update return early.
            m_AccumulatedTime = -1;
        }

        public void Start()
        {
            m_AccumulatedTime = 0;
        }
    }
}
