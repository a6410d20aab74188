/*
 * Abstract base for Menu entries: each is a GameObject placed under the menu's ItemRoot that keeps
 * its menu and leaves layout, showing, hiding and transitions to subclasses.
 */
using System;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public abstract class MenuItem : GameObject
    {
        public bool IsSelected;
        public Action OnClick;

        protected Menu m_Menu;

        public abstract Vector2 Position { get; set; }

        public abstract Vector2 Size { get; }

        public MenuItem(Menu menu)
            : base("MenuItem", menu.ItemRoot)
        {
            m_Menu = menu;
        }

        /// <summary>
        /// Empty by default, so only subclasses with an adjustable value need to override this and
        /// Decrement.
        /// </summary>
        public virtual void Increment()
        {
        }

        public virtual void Decrement()
        {
        }

        public abstract void Hide();

        public abstract bool IsTransitionedOn();

        public abstract void Show();

        public abstract void TransitionOn();

        public abstract void TransitionOff();
    }
}
