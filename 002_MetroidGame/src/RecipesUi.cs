/*
 * Shows up to Recipe.MAX_RECIPES_PER_ITEM rows. Each row is an ItemSlotUi plus a name label,
 * grouped under a Wrapper whose renderable hides the whole row at once. SetFrom fills m_Recipes
 * from the chosen item. Refresh then rebuilds every row's icon, highlights, label and visibility
 * from m_Recipes, m_Selection and m_HasFocus, and every change of state ends in a Refresh. Input
 * only acts while IsVisible has switched the handler on and HasFocus is set. InfoPanel must be
 * assigned before focus is given, because it is used without a null check.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace MetroidGame
{
    /// <summary>
    /// The inventory tab's recipes panel: one row for each recipe that uses the item selected in
    /// the grid. With focus (Tab from the grid), up and down move the cursor, the info panel shows
    /// the highlighted recipe, and confirm cooks it when it is unlocked and its ingredients are
    /// held. A row's background is lit when the recipe can be cooked.
    /// </summary>
    public class RecipesUi : GameObject
    {
        /// <summary>
        /// Rows stack vertically one pixel further apart than the 64-pixel slot height, so the
        /// third row (index 2) starts 130 pixels below TopLeft.
        /// </summary>
        private const float ROW_SPACING = 65f;
        /// <summary>
        /// The label starts 8 pixels to the right of the 64-pixel slot and 22 pixels down from its
        /// top.
        /// </summary>
        private static readonly Vector2 NAME_OFFSET = new Vector2(72f, 22f);

        public InfoPanelUi InfoPanel;

        private RenderableComponent m_Renderable;
        private Text m_Title;
        /// <summary>
        /// The row arrays are filled once in the constructor and reused; Refresh only changes what
        /// each row shows.
        /// </summary>
        private Wrapper<RenderableComponent>[] m_RowGroups = new Wrapper<RenderableComponent>[Recipe.MAX_RECIPES_PER_ITEM];
        private ItemSlotUi[] m_Rows = new ItemSlotUi[Recipe.MAX_RECIPES_PER_ITEM];
        private Text[] m_RowNames = new Text[Recipe.MAX_RECIPES_PER_ITEM];
        /// <summary>
        /// The capacity is preset to the maximum, and the list is filled in place by
        /// Recipe.GetForItem.
        /// </summary>
        private List<Recipe> m_Recipes = new List<Recipe>(Recipe.MAX_RECIPES_PER_ITEM);
        private int m_Selection;

        private Vector2 m_TopLeft;
        public Vector2 TopLeft
        {
            get { return m_TopLeft; }
            set
            {
                m_TopLeft = value;
                // The title sits 34 pixels above the first row.
                m_Title.C.Position = value + new Vector2(0f, -34f);
                for (int i = 0; i < m_Rows.Length; i++)
                {
                    m_Rows[i].Position = value + new Vector2(0f, i * ROW_SPACING);
                    m_RowNames[i].C.Position = m_Rows[i].Position + NAME_OFFSET;
                }
            }
        }

        public bool IsVisible
        {
            get { return m_Renderable.Visible; }
            set
            {
                m_Renderable.Visible = value;
                // Hiding the panel also disables its input handler, so a hidden panel never reacts
                // to keys.
                Find<InputHandlerComponent>().IsActive = value;
            }
        }

        private bool m_HasFocus;
        public bool HasFocus
        {
            get { return m_HasFocus; }
            set
            {
                m_HasFocus = value;
                // Any change of focus resets the cursor to the first row, and only gaining focus
                // with at least one recipe pushes that recipe to the info panel.
                m_Selection = 0;
                if (m_HasFocus && HasRecipes())
                    InfoPanel.ShowRecipe(m_Recipes[m_Selection]);
                Refresh();
            }
        }

        public RecipesUi(GameObject parent)
            : base("RecipesUi", parent)
        {
            m_Renderable = new RenderableComponent();
            m_Renderable.Visible = false;
            Add(m_Renderable);

            m_Title = CreateText(this, "Recipes", 20f);
            // Each row shows only while a recipe fills it.
            for (int i = 0; i < m_Rows.Length; i++)
            {
                m_RowGroups[i] = new Wrapper<RenderableComponent>(this);
                m_Rows[i] = new ItemSlotUi(m_RowGroups[i]);
                // Each row takes one icon from ObjectPool and keeps it for good; Refresh changes
                // its content through SetFrom instead of replacing it.
                m_Rows[i].Icon = ObjectPool.Take<ItemIconUi>();
                m_RowNames[i] = CreateText(m_RowGroups[i], "", 16f);
            }

            Add(new InputHandlerComponent(HandleInput));
            // Input starts disabled, just as the renderable starts hidden; IsVisible turns both on
            // together.
            Find<InputHandlerComponent>().IsActive = false;
            // Starts with an empty list, so Refresh hides the title and every row.
            SetFrom(null);
        }

        /// <summary>
        /// Lists the recipes that use the item as an ingredient; a null item lists none.
        /// </summary>
        public void SetFrom(Item item)
        {
            m_Recipes.Clear();
            if (item != null)
                Recipe.GetForItem(item, ref m_Recipes);
            // The cursor goes back to the first row, since the old index may lie past the new
            // recipe count.
            m_Selection = 0;
            Refresh();
        }

        public bool HasRecipes()
        {
            return m_Recipes.Count > 0;
        }

        private Text CreateText(GameObject parent, string text, float size)
        {
            Text label = new Text(parent);
            label.C.Color = Color.White;
            label.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            label.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
            label.C.GroupId = 0;
            label.C.IsShadowed = true;
            label.C.Size = size;
            label.C.TextBuilder.Append(text);
            return label;
        }

        private void Refresh()
        {
            m_Title.C.Visible = HasRecipes();
            for (int i = 0; i < m_Rows.Length; i++)
            {
                bool isUsed = i < m_Recipes.Count;
                // Unused rows pass null to the icon, and their row group is hidden below anyway.
                m_Rows[i].Icon.SetFrom(isUsed ? m_Recipes[i].Result : null);
                // Only the cursor row gets a border, and only while the panel has focus.
                m_Rows[i].IsBorderSelected = isUsed && m_HasFocus && i == m_Selection;
                m_Rows[i].IsBackgroundSelected = isUsed && CanCook(m_Recipes[i]);
                m_RowGroups[i].C.Visible = isUsed;
                // Every label is emptied and rebuilt on each refresh, so unused rows are left
                // blank.
                m_RowNames[i].C.TextBuilder.Length = 0;
                if (isUsed)
                {
                    Item result = m_Recipes[i].Result;
                    // A result the player has not discovered is named "Unknown", even though its
                    // icon is still set from it.
                    m_RowNames[i].C.TextBuilder.Append(result.IsDiscovered ? result.ItemName : "Unknown");
                    if (m_Recipes[i].IsLocked)
                        m_RowNames[i].C.TextBuilder.Append(" (Locked)");
                    // Locked recipes get a " (Locked)" suffix and grey text; unlocked ones are
                    // white.
                    m_RowNames[i].C.Color = m_Recipes[i].IsLocked ? Color.Gray : Color.White;
                }
            }
        }

        private static bool CanCook(Recipe recipe)
        {
            return !recipe.IsLocked && recipe.IngredientsAvailable();
        }

        private void HandleInput(InputContext inputContext)
        {
            // The guard also protects the m_Recipes[m_Selection] reads below against an empty
            // list.
            if (!m_HasFocus || !HasRecipes())
                return;

            int startingSelection = m_Selection;
            // The cursor is clamped to 0 through Count - 1. With three recipes and the cursor on
            // index 2, Down does nothing; pressing Up and Down in the same frame cancels out.
            if (inputContext.IsSinglePress(Keys.Up) && m_Selection > 0)
                m_Selection--;
            if (inputContext.IsSinglePress(Keys.Down) && m_Selection < m_Recipes.Count - 1)
                m_Selection++;

            if (inputContext.IsSinglePress(Keys.Enter) ||
                inputContext.IsSinglePress(Keys.Space) ||
                inputContext.IsSinglePress(Buttons.A))
            {
                // Confirm acts on the cursor after this frame's movement.
                Recipe recipe = m_Recipes[m_Selection];
                if (CanCook(recipe))
                {
                    // Cooking changes the items held, so the inventory HUD is refreshed, the info
                    // panel is redrawn, and the final Refresh re-tests CanCook for every row
                    // background.
                    recipe.Cook();
                    SoundBank.Play("ItemDropGet");
                    this.GameState().InventoryHud.Refresh();
                    InfoPanel.ShowRecipe(recipe);
                }
                else
                {
                    SoundBank.Play("MenuDisabledTone");
                }
            }

            // The move sound and panel update happen only on a real change, so Up on the first row
            // stays silent.
            if (startingSelection != m_Selection)
            {
                SoundBank.Play("MenuMove");
                InfoPanel.ShowRecipe(m_Recipes[m_Selection]);
            }
            Refresh();
        }
    }
}
