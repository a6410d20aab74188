/*
 * Base menu whose items are the MenuItem children of ItemRoot, addressed by SelectedIndex in child
 * order. The constructor builds six InputRepeatHandlers whose actions change the selected item's
 * value or move the selection by one item or one row of RowSize; subclasses feed them input. Every
 * selection move calls UpdateItemSelectedStates so only the child at SelectedIndex has IsSelected,
 * and navigation also raises OnItemChanged. Enabled gates DoSelectedItemAction and is recomputed
 * from the items' transition state.
 */
using System;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class Menu : GameObject
    {
        /// <summary>
        /// Set by UpdateMenuEnabledState; DoSelectedItemAction does nothing while it is false.
        /// </summary>
        public bool Enabled;

        public GameObject ItemRoot;

        /// <summary>
        /// Items per row for row navigation; GridMenu also uses it as the column count for layout.
        /// </summary>
        public int RowSize = 5;

        public Action OnItemChanged;

        /// <summary>
        /// The action methods compare it with the child count before indexing.
        /// </summary>
        public int SelectedIndex;

        protected InputRepeatHandler m_IncrementRepeatHandler;

        protected InputRepeatHandler m_DecrementRepeatHandler;

        protected InputRepeatHandler m_NextItemRepeatHandler;

        protected InputRepeatHandler m_PreviousItemRepeatHandler;

        protected InputRepeatHandler m_NextRowRepeatHandler;

        protected InputRepeatHandler m_PreviousRowRepeatHandler;

        /// <summary>
        /// Setting writes one interval to both the increment and decrement handlers; reading
        /// returns the increment handler's value.
        /// </summary>
        public float IncrementRepeatInterval
        {
            get
            {
                return this.m_IncrementRepeatHandler.RepeatInterval;
            }
            set
            {
                this.m_IncrementRepeatHandler.RepeatInterval = value;
                this.m_DecrementRepeatHandler.RepeatInterval = value;
            }
        }

        public Menu(GameObject parent) : base("Menu", parent)
        {
            this.ItemRoot = new GameObject("ItemRoot", this);
            this.m_IncrementRepeatHandler = new InputRepeatHandler()
            {
                CommandAction = this.IncrementSelectedItem
            };
            this.m_DecrementRepeatHandler = new InputRepeatHandler()
            {
                CommandAction = this.DecrementSelectedItem
            };
            this.m_NextItemRepeatHandler = new InputRepeatHandler()
            {
                CommandAction = this.SelectNextItem
            };
            this.m_PreviousItemRepeatHandler = new InputRepeatHandler()
            {
                CommandAction = this.SelectPreviousItem
            };
            this.m_NextRowRepeatHandler = new InputRepeatHandler()
            {
                CommandAction = this.SelectNextRowItem
            };
            this.m_PreviousRowRepeatHandler = new InputRepeatHandler()
            {
                CommandAction = this.SelectPreviousRowItem
            };
        }

        /// <summary>
        /// Returns silently for a disabled menu, an index past the last item, or an item with no
        /// OnClick.
        /// </summary>
        public virtual void DoSelectedItemAction()
        {
            if (!this.Enabled)
            {
                return;
            }
            if (this.SelectedIndex >= this.ItemRoot.Children.Count)
            {
                return;
            }
            MenuItem item = this.ItemRoot.Children[this.SelectedIndex] as MenuItem;
            if (item.OnClick != null)
            {
                item.OnClick();
            }
        }

        public virtual void Hide()
        {
            for (int i = 0; i < this.ItemRoot.Children.Count; i++)
            {
                MenuItem menuItem = this.ItemRoot.Children[i] as MenuItem;
                menuItem.Hide();
            }
        }

        public virtual void Show()
        {
            for (int i = 0; i < this.ItemRoot.Children.Count; i++)
            {
                MenuItem menuItem = this.ItemRoot.Children[i] as MenuItem;
                menuItem.Show();
            }
        }

        public virtual void TransitionOff()
        {
            for (int i = 0; i < this.ItemRoot.Children.Count; i++)
            {
                MenuItem menuItem = this.ItemRoot.Children[i] as MenuItem;
                menuItem.TransitionOff();
            }
        }

        public virtual void TransitionOn()
        {
            for (int i = 0; i < this.ItemRoot.Children.Count; i++)
            {
                MenuItem menuItem = this.ItemRoot.Children[i] as MenuItem;
                menuItem.TransitionOn();
            }
        }

        /// <summary>
        /// With no children, the check 0 &gt; -1 returns before any item is touched.
        /// </summary>
        public virtual void IncrementSelectedItem()
        {
            if (this.SelectedIndex > this.ItemRoot.Children.Count - 1)
            {
                return;
            }
            MenuItem item = this.ItemRoot.Children[this.SelectedIndex] as MenuItem;
            item.Increment();
        }

        public virtual void DecrementSelectedItem()
        {
            if (this.SelectedIndex > this.ItemRoot.Children.Count - 1)
            {
                return;
            }
            MenuItem item = this.ItemRoot.Children[this.SelectedIndex] as MenuItem;
            item.Decrement();
        }

        /// <summary>
        /// Unlike the navigation methods, this does not raise OnItemChanged; with no children
        /// nothing changes.
        /// </summary>
        public virtual void SelectFirstItem()
        {
            if (this.ItemRoot.Children.Count < 1)
            {
                return;
            }
            this.SelectedIndex = 0;
            this.UpdateItemSelectedStates();
        }

        /// <summary>
        /// Stops at the last item without wrapping; OnItemChanged fires only when the index
        /// actually moves.
        /// </summary>
        public virtual void SelectNextItem()
        {
            int lastIndex = this.ItemRoot.Children.Count - 1;
            if (this.SelectedIndex + 1 <= lastIndex)
            {
                this.SelectedIndex++;
                this.UpdateItemSelectedStates();
                if (this.OnItemChanged != null)
                {
                    this.OnItemChanged();
                }
            }
        }

        public virtual void SelectPreviousItem()
        {
            if (this.SelectedIndex - 1 >= 0)
            {
                this.SelectedIndex--;
                this.UpdateItemSelectedStates();
                if (this.OnItemChanged != null)
                {
                    this.OnItemChanged();
                }
            }
        }

        /// <summary>
        /// Moves down only if the item directly below exists. With RowSize 5 and 12 items, index 6
        /// moves to 11, but index 8 stays because 13 is out of range.
        /// </summary>
        public virtual void SelectNextRowItem()
        {
            int currentIndex = this.SelectedIndex;
            int nextRowStartIndex = currentIndex + this.RowSize;
            
            if (nextRowStartIndex < this.ItemRoot.Children.Count)
            {
                this.SelectedIndex = nextRowStartIndex;
                this.UpdateItemSelectedStates();
                if (this.OnItemChanged != null)
                {
                    this.OnItemChanged();
                }
            }
        }

        /// <summary>
        /// Moves up one row unless the selection is in the first row: index 7 (row 1) goes to 2,
        /// and index 3 (row 0) stays.
        /// </summary>
        public virtual void SelectPreviousRowItem()
        {
            int currentIndex = this.SelectedIndex;
            int rowNumber = currentIndex / this.RowSize;
            if (rowNumber > 0)
            {
                this.SelectedIndex -= this.RowSize;
                this.UpdateItemSelectedStates();
                if (this.OnItemChanged != null)
                {
                    this.OnItemChanged();
                }
            }
        }

        /// <summary>
        /// Empty here; GridMenu overrides it to position the items.
        /// </summary>
        public virtual void UpdateLayout()
        {
        }

        public virtual void UpdateItemSelectedStates()
        {
            for (int i = 0; i < this.ItemRoot.Children.Count; i++)
            {
                MenuItem item = this.ItemRoot.Children[i] as MenuItem;
                item.IsSelected = i == this.SelectedIndex;
            }
        }

        /// <summary>
        /// An empty menu becomes enabled, while a single item not yet transitioned on disables the
        /// whole menu.
        /// </summary>
        public virtual void UpdateMenuEnabledState()
        {
            for (int i = 0; i < this.ItemRoot.Children.Count; i++)
            {
                MenuItem item = this.ItemRoot.Children[i] as MenuItem;
                if (!item.IsTransitionedOn())
                {
                    this.Enabled = false;
                    return;
                }
            }
            this.Enabled = true;
        }
    }

}
