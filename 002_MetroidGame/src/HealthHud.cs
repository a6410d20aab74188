/*
 * Builds an energy display from a label, dot text, numeric digits and a row of fifteen energy-cell
 * sprites. Each frame it refreshes them from the game state's health and maximum. Health is split
 * into hundreds, shown as full or empty cells, and a remainder shown as digits. Cells beyond the
 * count implied by HealthMax have their animation stopped.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame
{
    /// <summary>
    /// Multiple Text objects to display the health display digits.
    /// </summary>
    public class HealthHud : GameObject
    {
        Text m_EnergyLabel;
        Text m_EnergyDots;
        Text m_EnergyDigits;
        GameObject m_CellsBase;

        public HealthHud(GameObject parent)
            : base("HealthDisplay", parent)
        {
            m_EnergyLabel = new Text("EnLabel", this);
            m_EnergyLabel.C.Color = new Color(96, 166, 214);
            m_EnergyLabel.C.Alpha = 0.85f;
            m_EnergyLabel.C.Font = this.Content.Load<SpriteFont>("Content/Fonts/HudFont");
            m_EnergyLabel.C.HorizontalAlignment = TextHorizontalAlignment.Left;
            m_EnergyLabel.C.IsShadowed = true;
            m_EnergyLabel.C.GroupId = 0;
            m_EnergyLabel.C.Position = new Vector2(0.03578399f, 0.08f);
            m_EnergyLabel.C.Size = 0.041222222f;
            m_EnergyLabel.C.TextBuilder.Append("EN");

            m_EnergyDots = new Text("EnDots", this);
            m_EnergyDots.C.Color = new Color(195, 130, 53);
            m_EnergyDots.C.Alpha = m_EnergyLabel.C.Alpha;
            m_EnergyDots.C.Font = m_EnergyLabel.C.Font;
            m_EnergyDots.C.HorizontalAlignment = TextHorizontalAlignment.Left;
            m_EnergyDots.C.IsShadowed = true;
            m_EnergyDots.C.GroupId = 0;
            m_EnergyDots.C.Position = new Vector2(0.072f, 0.068f);
            m_EnergyDots.C.Size = m_EnergyLabel.C.Size;
            m_EnergyDots.C.TextBuilder.Append("..");

            m_EnergyDigits = new Text("EnDigits", this);
            m_EnergyDigits.C.Color = Color.White;
            m_EnergyDigits.C.Alpha = m_EnergyLabel.C.Alpha;
            m_EnergyDigits.C.Font = m_EnergyLabel.C.Font;
            m_EnergyDigits.C.HorizontalAlignment = TextHorizontalAlignment.Left;
            m_EnergyDigits.C.IsShadowed = true;
            m_EnergyDigits.C.GroupId = 0;
            m_EnergyDigits.C.Position = new Vector2(0.089f, 0.08f);
            m_EnergyDigits.C.Size = m_EnergyLabel.C.Size;

            m_CellsBase = new GameObject(this);
            Vector2 cellPosition = new Vector2(0.0458f, 0.0624f);
            // Lays out fifteen cells left to right at a fixed 0.02668 step, all starting on Empty;
            // cells after index 5 also have their animation stopped.
            for (int j = 0; j < 15; j++)
            {
                var cell = this.SpriteBank.Take("HudEnergyCell");
                cell.CoordinateSystem = CoordinateSystem2d.Homogenous;
                cell.Position = cellPosition + new Vector2(0.02668f * j, 0f);
                cell.Size = new Vector2(0.0175f, 0.0301f);
                cell.Play("Empty");
                cell.UseCameraPositioning = false;

                m_CellsBase.Add(cell);

                if (j > 5)
                    cell.CurrentAnimation.Stop();
            }

            this.Add(new UpdateableComponent(OnUpdate));
        }

        private void OnUpdate(GameTime gameTime)
        {
            int health = this.GameState().Health;
            int healthMax = this.GameState().HealthMax;
            int ones = health % 100;
            // Example: HealthMax 399 gives cells (399-100)/100 = 2. Health 250 gives images
            // (249)/100 = 2 full cells and ones 50.
            int cells = (healthMax - 100) / 100;
            int images = (health - 1) / 100;

            // Update images.

            for (int j = 0; j < m_CellsBase.Components.Count; j++)
            {
                // The cast relies on each component on m_CellsBase being one of the sprites added
                // in the constructor.
                var cell = m_CellsBase.Components[j] as SpriteComponent;

                if (j < images)
                    cell.Play("Full");
                else
                    cell.Play("Empty");

                // Cells at or past the capacity index have their animation stopped right after
                // Play is called on them.
                if (j >= cells)
                    cell.CurrentAnimation.Stop();
            }

            // Update digits.

            if (ones == 0 && health > 0)
                ones = 100;

            // Clears the builder in place before the number is written.
            m_EnergyDigits.C.TextBuilder.Length = 0;
            m_EnergyDigits.C.TextBuilder.Concat(ones);
        }
    }
}
