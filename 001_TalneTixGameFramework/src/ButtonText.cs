/*
 * Lays out one line of text in which placeholders such as {A} are drawn as single glyphs from
 * ButtonFont and everything else is drawn in TextFont. SetText splits the string into alternating
 * TextComponent runs on a child GameObject, measures each run in viewport-relative units, then
 * shifts the whole line to match HorizontalAlignment. Position, TextSize, ButtonFontRelativeSize,
 * the fonts and IsShadowed are read only inside SetText, so changing them shows nothing until
 * SetText or SetNaturalSize runs again. Alpha and Visible take effect at once.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
namespace TalneTix.GameFramework
{
    public class ButtonText : GameObject
    {
        /// <summary>
        /// Both fonts are assigned in the constructor but can be replaced by callers; the existing
        /// runs keep their old font until SetText rebuilds them.
        /// </summary>
        public SpriteFont ButtonFont;
        public SpriteFont TextFont;

        private float m_Alpha = 1f;

        /// <summary>
        /// Holds only the runs generated by SetText, which empties its components first so runs
        /// never pile up across calls.
        /// </summary>
        private GameObject m_TextLayer;
        private RenderableComponent m_TopLevelRenderable;

        /// <summary>
        /// Keys include the braces because AddButtonText looks up the whole regex match; each value
        /// is the character ButtonFont draws for that placeholder.
        /// </summary>
        private Dictionary<string, string> m_GlyphMappings = new Dictionary<string, string>()
        {
        	{ "{LeftStick}", " " }, 
        	{ "{DPad}", "!" }, 
        	{ "{RightStick}", "\"" }, 
        	{ "{Back}", "#" }, 
        	{ "{Guide}", "$" }, 
        	{ "{Start}", "%" }, 
        	{ "{X}", "&" }, 
        	{ "{A}", "'" }, 
        	{ "{Y}", "(" }, 
        	{ "{B}", ")" }, 
        	{ "{RS}", "*" }, 
        	{ "{RT}", "+" }, 
        	{ "{LT}", "," }, 
        	{ "{LS}", "-" }
        };

        /// <summary>
        /// Lets Clone and SetNaturalSize rebuild the layout from the same string.
        /// </summary>
        private string m_LastSetText = "";

        public float Alpha
        {
            get
            {
                return this.m_Alpha;
            }
            // Pushes the value into every existing run; runs created later copy m_Alpha in
            // AddNormalText and AddButtonText.
            set
            {
                this.m_Alpha = value;
                for (int i = 0; i < this.m_TextLayer.Components.Count; i++)
                {
                    TextComponent component = this.m_TextLayer.Components[i] as TextComponent;
                    component.Alpha = value;
                }
            }
        }

        public bool IsShadowed = true;

        public float ButtonFontRelativeSize = 2f;

        public TextHorizontalAlignment HorizontalAlignment = TextHorizontalAlignment.Center;

        public Vector2 Position = new Vector2(0.5f, 0.5f);

        public float TextSize = 0.1f;
        
        public bool Visible
        {
        	get 
        	{
        		return m_TopLevelRenderable.Visible;
        	}
        	// Sets the flag on the RenderableComponent created in the constructor; the runs' own
        	// components are not touched.
        	set
        	{
        		m_TopLevelRenderable.Visible = value;
        	}
        }

        /// <summary>
        /// Both fonts are loaded through the owning object's content manager, and the text layer is
        /// made a child of this object.
        /// </summary>
        public ButtonText(GameObject parent) : base("ButtonText", parent)
        {
            this.ButtonFont = this.GetContentManager().Load<SpriteFont>("GameFrameworkContent/Fonts/ControllerButtonFont");
            this.TextFont = this.GetContentManager().Load<SpriteFont>("GameFrameworkContent/Fonts/DebugFont");
            this.m_TextLayer = new GameObject("TextLayer", this);
            this.m_TopLevelRenderable = new RenderableComponent();
            AddComponent(m_TopLevelRenderable);
        }

        /// <summary>
        /// The copy is created under the same parent. SetText is called last, so the copy's layout
        /// uses all of the copied settings.
        /// </summary>
        public ButtonText Clone()
        {
            ButtonText buttonText = new ButtonText(Parent);
            buttonText.Alpha = Alpha;
            buttonText.ButtonFont = ButtonFont;
            buttonText.ButtonFontRelativeSize = ButtonFontRelativeSize;
            buttonText.HorizontalAlignment = HorizontalAlignment;
            buttonText.IsShadowed = IsShadowed;
            buttonText.Position = Position;
            buttonText.TextFont = TextFont;
            buttonText.TextSize = TextSize;
            buttonText.Visible = Visible;
            buttonText.SetText(this.m_LastSetText);
            return buttonText;
        }

        /// <summary>
        /// Replaces TextSize with TextComponent.GetNaturalSize for TextFont on the current device,
        /// then re-lays out the last text at that size.
        /// </summary>
        public void SetNaturalSize()
        {
            this.TextSize = TextComponent.GetNaturalSize(TextFont, Game.GraphicsDevice);
            this.SetText(this.m_LastSetText);
        }

        /// <summary>
        /// Splits on the pattern \{\w+\}: "Press {A} to jump" yields the runs "Press ", the glyph
        /// for {A} and " to jump". An unknown placeholder such as {Foo} stays as literal text in
        /// TextFont.
        /// </summary>
        public void SetText(string text)
        {
            this.m_TextLayer.EmptyComponents();
            this.m_LastSetText = text;
            MatchCollection matchCollection = Regex.Matches(text, "\\{\\w+\\}");
            int lastAddedCharIndex = 0;
            foreach (Match match in matchCollection)
            {
                string normalText = text.Substring(lastAddedCharIndex, match.Index - lastAddedCharIndex);
                this.AddNormalText(normalText);
                this.AddButtonText(match.Value);
                lastAddedCharIndex = match.Index + match.Length;
            }
            string lastNormalText = text.Substring(lastAddedCharIndex);
            this.AddNormalText(lastNormalText);
            // Runs are first placed from x = 0; textRunningStartX sums their widths as fractions
            // of the viewport width and ends as the total line width.
            float textRunningStartX = 0f;
            Vector2 screenSize = new Vector2(this.Game.GraphicsDevice.Viewport.Width, this.Game.GraphicsDevice.Viewport.Height);
            float normalTextOffsetY = 0f;
            float buttonTextOffsetY = 0f;
            // The shorter run type gets a Y offset of half the height difference. With TextSize
            // 0.1 and ButtonFontRelativeSize 2, glyphs are 0.2 tall and normal runs are offset by
            // 0.05.
            float buttonTextSize = this.TextSize * this.ButtonFontRelativeSize;
            if (buttonTextSize > this.TextSize)
            {
                normalTextOffsetY = (buttonTextSize - this.TextSize) / 2f;
            }
            else
            {
                buttonTextOffsetY = (this.TextSize - buttonTextSize) / 2f;
            }
            foreach (FrameworkComponent frameworkComponent in this.m_TextLayer.Components)
            {
                TextComponent textComponent = frameworkComponent as TextComponent;
                if (textComponent != null)
                {
                    // MeasureString gives pixels at the font's native size. Dividing by the
                    // viewport size and scaling by (Size × viewport height) / LineSpacing turns
                    // that into the relative size of a run drawn Size tall.
                    Vector2 localSize = textComponent.Font.MeasureString(textComponent.TextBuilder);
                    float cachedScreenFontHeight = textComponent.Size * screenSize.Y;
                    float scaleFactor = cachedScreenFontHeight / textComponent.Font.LineSpacing;
                    Vector2 scaledLocalSize = localSize / screenSize;
                    scaledLocalSize *= scaleFactor;
                    textComponent.Position.X = textRunningStartX;
                    textComponent.Position.Y = this.Position.Y;
                    textRunningStartX += scaledLocalSize.X;
                    // Glyph runs are recognised only by their font. If ButtonFont and TextFont
                    // were the same object, every run would get buttonTextOffsetY.
                    if (textComponent.Font == this.ButtonFont)
                    {
                        textComponent.Position.Y += buttonTextOffsetY;
                    }
                    else
                    {
                        textComponent.Position.Y += normalTextOffsetY;
                    }
                }
            }
            // Center example: a total width of 0.4 at Position.X 0.5 gives offsetX 0.3, so the
            // line spans 0.3 to 0.7. Right makes the line end at Position.X, and Left makes it
            // start there.
            float offsetX = 0f;
            switch (this.HorizontalAlignment)
            {
                case TextHorizontalAlignment.Left:
                    {
                        offsetX = this.Position.X;
                        break;
                    }
                case TextHorizontalAlignment.Center:
                    {
                        offsetX = this.Position.X - textRunningStartX / 2f;
                        break;
                    }
                case TextHorizontalAlignment.Right:
                    {
                        offsetX = this.Position.X - textRunningStartX;
                        break;
                    }
            }
            foreach (FrameworkComponent frameworkComponent in this.m_TextLayer.Components)
            {
                TextComponent textComponent = frameworkComponent as TextComponent;
                if (textComponent != null)
                {
                    textComponent.Position.X += offsetX;
                }
            }
        }

        /// <summary>
        /// Null or empty pieces add no run; they occur when the text starts or ends with a
        /// placeholder or when two placeholders touch.
        /// </summary>
        private void AddNormalText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            TextComponent normalText = new TextComponent();
            normalText.Font = this.TextFont;
            normalText.Size = this.TextSize;
            normalText.TextBuilder.Append(text);
            normalText.IsShadowed = this.IsShadowed;
            normalText.HorizontalAlignment = TextHorizontalAlignment.Left;
            normalText.Alpha = this.m_Alpha;
            this.m_TextLayer.AddComponent(normalText);
        }

        /// <summary>
        /// Glyph runs are never shadowed and are sized TextSize × ButtonFontRelativeSize.
        /// Placeholders not in the table fall back to normal text with their braces kept.
        /// </summary>
        private void AddButtonText(string placeholder)
        {
            if (string.IsNullOrEmpty(placeholder))
            {
                return;
            }
            if (!this.m_GlyphMappings.ContainsKey(placeholder))
            {
                this.AddNormalText(placeholder);
                return;
            }
            TextComponent buttonText = new TextComponent();
            buttonText.Font = this.ButtonFont;
            buttonText.TextBuilder.Append(this.m_GlyphMappings[placeholder]);
            buttonText.IsShadowed = false;
            buttonText.Size = this.TextSize * this.ButtonFontRelativeSize;
            buttonText.HorizontalAlignment = TextHorizontalAlignment.Left;
            buttonText.Alpha = this.m_Alpha;
            this.m_TextLayer.AddComponent(buttonText);
        }
    }
}
