/*
 * Builds and drives a fixed-layout panel that shows either one item's details or one crafting
 * recipe of up to three ingredients and a result. The constructor creates every sprite, text and
 * pooled icon once, all hidden, and parents them to one of two wrapper groups so each group can be
 * shown or hidden as a unit. TopLeft moves the whole layout by adding fixed pixel offsets to one
 * corner, and IsVisible toggles the background frame. ShowItem and ShowRecipe each hide the other
 * group before filling their own, so through them at most one group is visible at a time.
 */
using System;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MetroidGame
{
  /// <summary>
  /// Extends GameObject so its children are created under it; elements are created only in the
  /// constructor, and later calls change only their text, colors, source rectangles and visibility.
  /// </summary>
  public class InfoPanelUi : GameObject
  {
    Vector2 m_TopLeft;
    /// <summary>
    /// Setting this repositions every element from the one corner. Until it is first set, elements
    /// keep whatever position they were created with. Getting returns the last value set.
    /// </summary>
    public Vector2 TopLeft
    {
      get { return m_TopLeft; }
      set
      {
        m_TopLeft = value;
        m_Background.C.Position = value;

        m_ItemIcon.Position = value + new Vector2(16, 16);
        m_ItemTitle.C.Position = value + new Vector2(75, 27);
        m_ItemDescription.C.Position = value + new Vector2(141, 167);
        m_ItemTypeText.C.Position = value + new Vector2(141, 273);
        m_QuantityText.C.Position = value + new Vector2(265, 273);
        m_BottomIcon.C.Position = value + new Vector2(244, 278);

        // Ingredient rows are stacked 65 pixels apart. With TopLeft at (0,0) the icons land at
        // (15,17), (15,82) and (15,147) and their names at (76,34), (76,99) and (76,164), while
        // the result row sits lower at fixed offsets.
        var rowOffset = new Vector2(0, 65);
        var ingredientIconOffset = new Vector2(15, 17);
        var ingredientTextOffset = new Vector2(76, 34);

        m_IngredientIcon1.Position = value + ingredientIconOffset;
        m_IngredientIcon2.Position = value + ingredientIconOffset + (1 * rowOffset);
        m_IngredientIcon3.Position = value + ingredientIconOffset + (2 * rowOffset);
        m_ResultIcon.Position = value + new Vector2(15, 245);

        m_IngredientText1.C.Position = value + ingredientTextOffset;
        m_IngredientText2.C.Position = value + ingredientTextOffset + (1 * rowOffset);
        m_IngredientText3.C.Position = value + ingredientTextOffset + (2 * rowOffset);
        m_ResultText.C.Position = value + new Vector2(76, 257);

        
        m_IngredientText1.C.TextBuilder.Append("Crawler Shell");
        m_IngredientText2.C.TextBuilder.Append("Crawler Shell");
        m_IngredientText3.C.TextBuilder.Append("Crawler Shell");
        m_ResultText.C.TextBuilder.Append("Crawler Shell");


        // The two plus signs fall between rows, at y 65 and 133, and the equals line at y 230
        // separates the last ingredient row from the result row at y 245.
        m_Plus1.C.Position = value + new Vector2(138, 65);
        m_Plus2.C.Position = value + new Vector2(138, 133);
        m_EqualsLine.C.Position = value + new Vector2(21, 230);

        // The X overlays copy the icons' positions rather than using their own offsets, so these
        // lines must stay after the icon assignments above; placed earlier they would take the
        // icons' previous positions.
        m_Ingredient1X.C.Position = m_IngredientIcon1.Position; 
        m_Ingredient2X.C.Position = m_IngredientIcon2.Position; 
        m_Ingredient3X.C.Position = m_IngredientIcon3.Position; 
        m_ResultX.C.Position = m_ResultIcon.Position; 
      }
    }

    bool m_IsVisible;
    /// <summary>
    /// Showing turns on only the background; the item and recipe groups stay hidden until ShowItem
    /// or ShowRecipe is called. Hiding also hides both groups, so after showing the panel again one
    /// of those calls is needed to bring content back.
    /// </summary>
    public bool IsVisible
    {
      get
      {
        return m_IsVisible;
      }
      set
      {
        m_IsVisible = value;
        m_Background.C.Visible = value;
        if (!value)
        {
          m_ItemInfoGroup.C.Visible = false;
          m_RecipeInfoGroup.C.Visible = false;
        }
      }
    }

    public InfoPanelUi(GameObject parent)
      : base("InfoPanelUi", parent)
    {
      m_PausePopup = NearestObject<PausePopup>();
      m_GameState = this.GameState();

      // The background is a child of the panel itself, not of either group, so only IsVisible
      // governs it.
      m_Background = new Sprite(this);
      m_Background.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_Background.C.GroupId = 0;
      m_Background.C.Size = new Vector2(276, 311);
      m_Background.C.Texture = Content.Load<Texture2D>("Content/Textures/ItemInfoPanel");
      m_Background.C.Visible = false;

      // Each wrapper acts as a parent whose Visible flag covers every element created in or added
      // to it; both start hidden.
      m_ItemInfoGroup = new Wrapper<RenderableComponent>(this);
      m_RecipeInfoGroup = new Wrapper<RenderableComponent>(this);
      m_ItemInfoGroup.C.Visible = false;
      m_RecipeInfoGroup.C.Visible = false;

      // Pooled icons are taken from ObjectPool rather than constructed and are attached with Add.
      // IsEquipped and Quantity are cleared to null here, and ShowItem clears them again after
      // SetFrom, because the panel shows equipped state and quantity in its own texts instead.
      m_ItemIcon = ObjectPool.Take<ItemIconUi>();
      m_ItemInfoGroup.Add(m_ItemIcon);
      m_ItemIcon.IsEquipped = null;
      m_ItemIcon.Quantity = null;

      m_ItemTitle = new Text(m_ItemInfoGroup);
      m_ItemTitle.C.Color = Color.White;
      m_ItemTitle.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_ItemTitle.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
      m_ItemTitle.C.GroupId = 0;
      m_ItemTitle.C.HorizontalAlignment = TextHorizontalAlignment.Left;
      m_ItemTitle.C.IsShadowed = true;
      m_ItemTitle.C.Size = 20;

      m_ItemDescription = new Text(m_ItemInfoGroup);
      m_ItemDescription.C.Color = Color.White;
      m_ItemDescription.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_ItemDescription.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
      m_ItemDescription.C.GroupId = 0;
      m_ItemDescription.C.HorizontalAlignment = TextHorizontalAlignment.Center;
      m_ItemDescription.C.IsShadowed = true;
      m_ItemDescription.C.Size = 16;

      m_ItemTypeText = new Text(m_ItemInfoGroup);
      m_ItemTypeText.C.Color = Color.White;
      m_ItemTypeText.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_ItemTypeText.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
      m_ItemTypeText.C.GroupId = 0;
      m_ItemTypeText.C.HorizontalAlignment = TextHorizontalAlignment.Center;
      m_ItemTypeText.C.IsShadowed = true;
      m_ItemTypeText.C.Size = 20;

      m_QuantityText = new Text(m_ItemInfoGroup);
      m_QuantityText.C.Color = Color.White;
      m_QuantityText.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_QuantityText.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
      m_QuantityText.C.GroupId = 0;
      m_QuantityText.C.HorizontalAlignment = TextHorizontalAlignment.Right;
      m_QuantityText.C.IsShadowed = true;
      m_QuantityText.C.Size = 20;

      // One sprite sheet supplies the bottom icon, the equals line and the X overlays, each cut
      // out by a named source rectangle.
      m_UiSheet = Content.Load<SpriteSheet>("Content/SpriteSheets/UiElements");
      // The bottom icon is shared: ShowItem swaps its source rectangle between the equipped box,
      // the not-equipped box and the infinity sign. It starts with the infinity cut and hidden.
      m_BottomIcon = new Sprite(m_ItemInfoGroup);
      m_BottomIcon.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_BottomIcon.C.GroupId = 0;
      m_BottomIcon.C.Size = new Vector2(21, 21);
      m_BottomIcon.C.Texture = m_UiSheet.Texture;
      m_BottomIcon.C.SourceRectangle = m_UiSheet.SourceRectangle("InfoPanelInfinity");
      m_BottomIcon.C.Visible = false;

      // Unlike the item icon, these icons have only IsEquipped cleared; their Quantity is left to
      // whatever SetFrom gives them.
      m_IngredientIcon1 = ObjectPool.Take<ItemIconUi>();
      m_IngredientIcon1.IsEquipped = null;
      m_RecipeInfoGroup.Add(m_IngredientIcon1);
      m_IngredientIcon2 = ObjectPool.Take<ItemIconUi>();
      m_IngredientIcon2.IsEquipped = null;
      m_RecipeInfoGroup.Add(m_IngredientIcon2);
      m_IngredientIcon3 = ObjectPool.Take<ItemIconUi>();
      m_IngredientIcon3.IsEquipped = null;
      m_RecipeInfoGroup.Add(m_IngredientIcon3);
      m_ResultIcon = ObjectPool.Take<ItemIconUi>();
      m_ResultIcon.IsEquipped = null;
      m_RecipeInfoGroup.Add(m_ResultIcon);

      m_IngredientText1 = new Text(m_RecipeInfoGroup);
      m_IngredientText1.C.Color = Color.White;
      m_IngredientText1.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_IngredientText1.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
      m_IngredientText1.C.GroupId = 0;
      m_IngredientText1.C.HorizontalAlignment = TextHorizontalAlignment.Left;
      m_IngredientText1.C.IsShadowed = true;
      m_IngredientText1.C.Size = 19;
      m_IngredientText2 = new Text(m_RecipeInfoGroup);
      m_IngredientText2.C.Color = Color.White;
      m_IngredientText2.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_IngredientText2.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
      m_IngredientText2.C.GroupId = 0;
      m_IngredientText2.C.HorizontalAlignment = TextHorizontalAlignment.Left;
      m_IngredientText2.C.IsShadowed = true;
      m_IngredientText2.C.Size = 19;
      m_IngredientText3 = new Text(m_RecipeInfoGroup);
      m_IngredientText3.C.Color = Color.White;
      m_IngredientText3.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_IngredientText3.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
      m_IngredientText3.C.GroupId = 0;
      m_IngredientText3.C.HorizontalAlignment = TextHorizontalAlignment.Left;
      m_IngredientText3.C.IsShadowed = true;
      m_IngredientText3.C.Size = 19;
      m_ResultText = new Text(m_RecipeInfoGroup);
      m_ResultText.C.Color = Color.White;
      m_ResultText.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_ResultText.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
      m_ResultText.C.GroupId = 0;
      m_ResultText.C.HorizontalAlignment = TextHorizontalAlignment.Left;
      m_ResultText.C.IsShadowed = true;
      m_ResultText.C.Size = 19;

      // The plus signs get their text once here and are only shown or hidden afterwards.
      m_Plus1 = new Text(m_RecipeInfoGroup);
      m_Plus1.C.Color = Color.White;
      m_Plus1.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_Plus1.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
      m_Plus1.C.GroupId = 0;
      m_Plus1.C.HorizontalAlignment = TextHorizontalAlignment.Center;
      m_Plus1.C.IsShadowed = true;
      m_Plus1.C.Size = 20;
      m_Plus1.C.TextBuilder.Append("+");
      m_Plus2 = new Text(m_RecipeInfoGroup);
      m_Plus2.C.Color = Color.White;
      m_Plus2.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_Plus2.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
      m_Plus2.C.GroupId = 0;
      m_Plus2.C.HorizontalAlignment = TextHorizontalAlignment.Center;
      m_Plus2.C.IsShadowed = true;
      m_Plus2.C.Size = 20;
      m_Plus2.C.TextBuilder.Append("+");

      m_EqualsLine = new Sprite(m_RecipeInfoGroup);
      m_EqualsLine.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_EqualsLine.C.GroupId = 0;
      m_EqualsLine.C.Size = new Vector2(233, 6);
      m_EqualsLine.C.Texture = m_UiSheet.Texture;
      m_EqualsLine.C.SourceRectangle = m_UiSheet.SourceRectangle("InfoPanelEqualsLine");

      // The X overlays are drawn at quarter opacity over an icon and start hidden; ShowRecipe
      // decides for each recipe which of them are shown.
      m_Ingredient1X = new Sprite(m_RecipeInfoGroup);
      m_Ingredient1X.C.Alpha = 0.25f;
      m_Ingredient1X.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_Ingredient1X.C.GroupId = 0;
      m_Ingredient1X.C.Size = new Vector2(48, 48);
      m_Ingredient1X.C.Texture = m_UiSheet.Texture;
      m_Ingredient1X.C.SourceRectangle = m_UiSheet.SourceRectangle("DisabledIngredientX");
      m_Ingredient1X.C.Visible = false;
      m_Ingredient2X = new Sprite(m_RecipeInfoGroup);
      m_Ingredient2X.C.Alpha = 0.25f;
      m_Ingredient2X.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_Ingredient2X.C.GroupId = 0;
      m_Ingredient2X.C.Size = new Vector2(48, 48);
      m_Ingredient2X.C.Texture = m_UiSheet.Texture;
      m_Ingredient2X.C.SourceRectangle = m_UiSheet.SourceRectangle("DisabledIngredientX");
      m_Ingredient2X.C.Visible = false;
      m_Ingredient3X = new Sprite(m_RecipeInfoGroup);
      m_Ingredient3X.C.Alpha = 0.25f;
      m_Ingredient3X.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_Ingredient3X.C.GroupId = 0;
      m_Ingredient3X.C.Size = new Vector2(48, 48);
      m_Ingredient3X.C.Texture = m_UiSheet.Texture;
      m_Ingredient3X.C.SourceRectangle = m_UiSheet.SourceRectangle("DisabledIngredientX");
      m_Ingredient3X.C.Visible = false;
      m_ResultX = new Sprite(m_RecipeInfoGroup);
      m_ResultX.C.Alpha = 0.25f;
      m_ResultX.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
      m_ResultX.C.GroupId = 0;
      m_ResultX.C.Size = new Vector2(48, 48);
      m_ResultX.C.Texture = m_UiSheet.Texture;
      m_ResultX.C.SourceRectangle = m_UiSheet.SourceRectangle("DisabledIngredientX");
      m_ResultX.C.Visible = false;
    }


    /// <summary>
    /// Hides the recipe group first in every case. A null item also hides the item group, leaving
    /// only the background if IsVisible is set. Each text is cleared by setting its builder length
    /// to zero before appending, so repeated calls replace the text rather than grow it.
    /// </summary>
    public void ShowItem(Item item)
    {
      m_RecipeInfoGroup.C.Visible = false;
      if (item != null)
      {
        m_ItemInfoGroup.C.Visible = true;
        m_ItemIcon.SetFrom(item);
        m_ItemIcon.Quantity = null;
        m_ItemIcon.IsEquipped = null;
        m_ItemTitle.C.TextBuilder.Length = 0;
        m_ItemTitle.C.TextBuilder.Append(item.ItemName);
        m_ItemDescription.C.TextBuilder.Length = 0;
        m_ItemDescription.C.TextBuilder.Append(item.Description);
        m_ItemTypeText.C.TextBuilder.Length = 0;
        // The bottom icon is hidden by default and is turned back on only by an equippable item or
        // an infinite quantity below.
        m_BottomIcon.C.Visible = false;

        // Types not listed here leave the type text empty and keep the color it had before.
        switch (item.Type)
        {
          case ItemType.Equippable:
            m_ItemTypeText.C.Color = Color.White;
            m_BottomIcon.C.Visible = true;
            // IsEquipped is a nullable flag; when it is null neither branch runs, so the type text
            // stays empty while the box is shown with the source rectangle it last had.
            if (item.IsEquipped == true)
            {
              m_ItemTypeText.C.TextBuilder.Append("Equipped");
              m_BottomIcon.C.SourceRectangle = m_UiSheet.SourceRectangle("InfoPanelEquippedBox");
            }
            else if (item.IsEquipped == false)
            {
              m_ItemTypeText.C.TextBuilder.Append("Not Equipped");
              m_BottomIcon.C.SourceRectangle = m_UiSheet.SourceRectangle("InfoPanelNotEquippedBox");
            }

            break;
          case ItemType.IngredientOnly:
            m_ItemTypeText.C.Color = new Color(85, 132, 79);
            m_ItemTypeText.C.TextBuilder.Append("Ingredient");
            break;
          case ItemType.Usable:
            m_ItemTypeText.C.Color = Color.White;
            m_ItemTypeText.C.TextBuilder.Append("Usable");
            break;
          case ItemType.Wieldable:
            m_ItemTypeText.C.Color = Color.Khaki;
            m_ItemTypeText.C.TextBuilder.Append("Weapon");
            break;
        }

        m_QuantityText.C.TextBuilder.Length = 0;
        // A null quantity shows no count. A value of -1 shows the infinity sign instead of a
        // number, replacing any equipped box chosen above because this runs later. Any other
        // value, for example 3, becomes "x3".
        if (item.Quantity.HasValue)
        {
          if (item.Quantity != -1)
          {
            m_QuantityText.C.TextBuilder.Append("x");
            m_QuantityText.C.TextBuilder.Concat(item.Quantity.Value);
          }
          else
          {
            m_BottomIcon.C.Visible = true;
            m_BottomIcon.C.SourceRectangle = m_UiSheet.SourceRectangle("InfoPanelInfinity");
          }
        }
      }
      else
      {
        m_ItemInfoGroup.C.Visible = false;
      }
    }


    /// <summary>
    /// A null recipe hides the recipe group. Otherwise every optional element is hidden first so
    /// leftovers from a longer previous recipe do not show, and then one row is filled for each
    /// ingredient. Only the first three ingredients are shown; any further entries are ignored.
    /// Example: with two ingredients, rows one and two and the first plus sign appear, while the
    /// second plus sign and the third row stay hidden.
    /// </summary>
    public void ShowRecipe(Recipe recipe)
    {
      m_ItemInfoGroup.C.Visible = false;
      if (recipe != null)
      {
        m_RecipeInfoGroup.C.Visible = true;
        m_IngredientIcon1.Visible = false;
        m_IngredientIcon2.Visible = false;
        m_IngredientIcon3.Visible = false;
        m_IngredientText1.C.Visible = false;
        m_IngredientText2.C.Visible = false;
        m_IngredientText3.C.Visible = false;
        m_Plus1.C.Visible = false;
        m_Plus2.C.Visible = false;
        m_Ingredient1X.C.Visible = false;
        m_Ingredient2X.C.Visible = false;
        m_Ingredient3X.C.Visible = false;
        m_ResultX.C.Visible = false;
        if (recipe.Ingredients.Count > 0)
        {
          m_IngredientIcon1.Visible = true;
          m_IngredientIcon1.SetFrom(recipe.Ingredients[0]);
          m_IngredientText1.C.Visible = true;
          UpdateName(m_IngredientText1.C, recipe.Ingredients[0]);
          // The X overlay marks an ingredient the inventory cannot supply in the required
          // quantity. Quantity.Value throws InvalidOperationException when the ingredient's
          // quantity is null, so every ingredient shown here must carry a quantity.
          m_Ingredient1X.C.Visible = !Inventory.Contains(recipe.Ingredients[0].GetType(), recipe.Ingredients[0].Quantity.Value);
        }
        if (recipe.Ingredients.Count > 1)
        {
          m_Plus1.C.Visible = true;
          m_IngredientIcon2.Visible = true;
          m_IngredientIcon2.SetFrom(recipe.Ingredients[1]);
          m_IngredientText2.C.Visible = true;
          UpdateName(m_IngredientText2.C, recipe.Ingredients[1]);
          m_Ingredient2X.C.Visible = !Inventory.Contains(recipe.Ingredients[1].GetType(), recipe.Ingredients[1].Quantity.Value);
        }
        if (recipe.Ingredients.Count > 2)
        {
          m_Plus2.C.Visible = true;
          m_IngredientIcon3.Visible = true;
          m_IngredientIcon3.SetFrom(recipe.Ingredients[2]);
          m_IngredientText3.C.Visible = true;
          UpdateName(m_IngredientText3.C, recipe.Ingredients[2]);
          m_Ingredient3X.C.Visible = !Inventory.Contains(recipe.Ingredients[2].GetType(), recipe.Ingredients[2].Quantity.Value);
        }

        // The result row is always filled, and its text is never hidden here, so it shows whenever
        // the group does. Its X overlay follows the recipe's own IngredientsAvailable check rather
        // than the per-ingredient inventory checks above.
        m_ResultIcon.Visible = true;
        m_ResultIcon.SetFrom(recipe.Result);
        UpdateName(m_ResultText.C, recipe.Result);
        if (!recipe.IngredientsAvailable())
        {
          m_ResultX.C.Visible = true;
        }
      }
      else
      {
        m_RecipeInfoGroup.C.Visible = false;
      }
    }

    /// <summary>
    /// Clears the given text, then writes the item's name in white if it is discovered, or
    /// "Unknown" in orange-red if not. The color is set on every call because the same text
    /// components are reused from one recipe to the next.
    /// </summary>
    void UpdateName(TextComponent displayText, Item item)
    {
      displayText.TextBuilder.Length = 0;
      if (item.IsDiscovered)
      {
        displayText.TextBuilder.Append(item.ItemName);
        displayText.Color = Color.White;
      }
      else
      {
        displayText.TextBuilder.Append("Unknown");
        displayText.Color = Color.OrangeRed;
      }
    }


    /// <summary>
    /// All fields start null and are assigned in the constructor, so the properties and Show
    /// methods work only on a constructed panel.
    /// </summary>
    Sprite m_Background = null;
    GameStateComponent m_GameState = null;
    PausePopup m_PausePopup = null;
    /// <summary>
    /// The two content groups; ShowItem and ShowRecipe each show one of them and hide the other.
    /// </summary>
    Wrapper<RenderableComponent> m_ItemInfoGroup = null;
    Wrapper<RenderableComponent> m_RecipeInfoGroup = null;

    SpriteSheet m_UiSheet = null;
    ItemIconUi m_ItemIcon = null;
    Text m_ItemTitle = null;
    Text m_ItemDescription = null;
    Text m_ItemTypeText = null;
    Text m_QuantityText = null;
    Sprite m_BottomIcon = null;

    ItemIconUi m_IngredientIcon1 = null;
    ItemIconUi m_IngredientIcon2 = null;
    ItemIconUi m_IngredientIcon3 = null;
    ItemIconUi m_ResultIcon = null;
    Text m_IngredientText1 = null;
    Text m_IngredientText2 = null;
    Text m_IngredientText3 = null;
    Text m_ResultText = null;
    Text m_Plus1 = null;
    Text m_Plus2 = null;
    Sprite m_EqualsLine = null;

    /// <summary>
    /// Quarter-opacity X overlays, one for each ingredient row and one for the result, each placed
    /// at its icon's position by TopLeft.
    /// </summary>
    Sprite m_Ingredient1X = null;
    Sprite m_Ingredient2X = null;
    Sprite m_Ingredient3X = null;
    Sprite m_ResultX = null;
  }
}
