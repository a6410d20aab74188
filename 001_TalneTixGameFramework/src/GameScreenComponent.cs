using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// <para>
    /// A <see cref="GameScreenComponent"/> is used as part of a screen
    /// (see <see cref="IGameScreen"/>) which can be dynamically pushed
    /// into and pulled from the screen stack (see <see cref="ScreenManager"/>).
    /// It has a certain appearance defined by the <see cref="Draw(GameScreenComponent, GameTime)"/>
    /// component function, and it will fade into and away from view when present or removed
    /// from the stack.
    /// </para>
    /// <para>
    /// Use a <see cref="GameScreenComponent"/> for elements which need to have
    /// a transition effect, as well as routing to appropriate conditions
    /// (see <see cref="IGameScreen"/>).
    /// </para>
    /// </summary>
    public class GameScreenComponent : FrameworkComponent
    {
        #region Properties

        /// <summary>
        /// <para>
        /// This is set by the <see cref="ScreenManager"/> and indicates
        /// whether this screen is above other screens in the manager's stack.
        /// </para>
        /// <para>To hide or show the screen, simply register yourself to the
        /// <see cref="IGameScreen"/>.</para>
        /// </summary>
        public bool IsOnTop;

        /// <summary>
        /// <para>
        /// Indicates whether the <see cref="ScreenManager"/> should keep
        /// this screen when it has finished transitioning off
        /// instead of deleting it.
        /// </para>
        /// </summary>
        public bool PreserveOnRemoval;

        /// <summary>
        /// <para>
        /// Indicates the current state of the screen within its own
        /// transition process. When this screen fades away, for example,
        /// <see cref="TransitionState"/> will be set to
        /// <see cref="ScreenTransitionState.TransitioningOff"/>.
        /// </para>
        /// <para>To hide or show the screen, simply register yourself to the
        /// <see cref="IGameScreen"/>.</para>
        /// </summary>
        public ScreenTransitionState TransitionState = ScreenTransitionState.TransitioningOn;

        /// <summary>
        /// <para>
        /// Gets or sets the transition position, which determines
        /// how far the screen has gone into or come out of the current transition process.
        /// If a transition is off, for example, and the time is half-way through the transition,
        /// <see cref="TransitionPosition"/> will be set to 0.5 by the <see cref="ScreenManager"/>.
        /// </para>
        /// </summary>
        public float TransitionPosition
        {
            // Plain read. Only the setter raises OnTransitionChanged.
            get { return m_TransitionPosition; }
            set
            {
                m_TransitionPosition = value;
                
                // The handler runs on every assignment, even one that repeats the current value.
                // Handlers must tolerate repeated calls with the same position.
                if (OnTransitionChanged != null)
                    OnTransitionChanged(value);
            }
        }
        /// <summary>
        /// Starts at 0, the same value the first transition begins from, so no handler call is
        /// needed to set it up.
        /// </summary>
        private float m_TransitionPosition = 0f;

        /// <summary>
        /// The length in seconds that the screen should take to
        /// transition onto the screen stack.
        /// </summary>
        public float TransitionOnTime = 0.75f;

        /// <summary>
        /// The length in seconds that the screen should take to
        /// transition off of the screen stack.
        /// </summary>
        public float TransitionOffTime = 0.75f;

        #endregion
        #region Events

        /// <summary>
        /// Triggered when the Transition Position property is set.
        /// </summary>
        public delegate void TransitionChangeHandler(float transitionPosition);

        /// <summary>
        /// This is a public delegate field, not an event. Assigning it with = replaces every
        /// earlier handler, so add handlers with +=. It is null until someone assigns it, which is
        /// why the setter checks for null first.
        /// </summary>
        public TransitionChangeHandler OnTransitionChanged;

        #endregion
        #region Constructors

        /// <summary>
        /// Just a default constructor.
        /// </summary>
        public GameScreenComponent()
        {
        }

        #endregion
    }
}
