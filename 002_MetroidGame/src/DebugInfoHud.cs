/*
 * Builds a one-line debug readout that shows the corridor type, room name and 1-based object layer
 * of the room under the player, followed by the frame rate. The constructor sets up a Text child,
 * registers OnUpdate to run every update, and caches the game state that OnUpdate reads from.
 */
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MetroidGame
{
    public class DebugInfoHud : GameObject
    {
        public DebugInfoHud(GameObject parent) : base("DebugInfoHud", parent)
        {
            m_Text = new Text(this);
            m_Text.C.Alpha = 0.8f;
            m_Text.C.Color = Color.White;
            m_Text.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            m_Text.C.Font = Content.Load<SpriteFont>("Content/Fonts/SmallFont");
            m_Text.C.GroupId = 0;
            m_Text.C.HorizontalAlignment = TextHorizontalAlignment.Left;
            m_Text.C.IsShadowed = true;
            // Fixed screen position near the bottom-left; CoordinateSystem2d.ScreenAlignedWorldPixel keeps it from
            // scrolling with the camera.
            m_Text.C.Position = new Vector2(24f, 864f);
            m_Text.C.Size = 14f;
            Add(new UpdateableComponent(OnUpdate));
            // Cached once here, so every OnUpdate call reads the world and player through this
            // same component.
            m_GameState = this.GameState();
        }

        private void OnUpdate(GameTime gameTime)
        {
            // Resetting the length clears last frame's text while reusing the same builder.
            m_Text.C.TextBuilder.Length = 0;
            m_Text.C.TextBuilder.Append("DEBUG INFO:  Corr: ");
            var room = m_GameState.World.GetRoomFromPixel(m_GameState.Player.Position);
            // When the player's pixel position falls outside every room, the line reads "Corr: NA"
            // and then goes straight to the FPS field.
            if (room != null) {
                m_Text.C.TextBuilder.Append(room.Definition.CorridorType.Name);
                m_Text.C.TextBuilder.Append("  Rm: ");
                m_Text.C.TextBuilder.Append(room.Definition.Name);
                m_Text.C.TextBuilder.Append("  Lyr: ");
                // The +1 shows the layer as 1-based, so an ObjectLayerIndex of 0 is shown as "Lyr:
                // 1".
                m_Text.C.TextBuilder.Concat(room.ObjectLayerIndex + 1);
            } else {
                m_Text.C.TextBuilder.Append("NA");
            }
            m_Text.C.TextBuilder.Append("  FPS: ");
            m_Text.C.TextBuilder.Concat(Game.FrameRate);
        }

        private Text m_Text;
        private GameStateComponent m_GameState;
    }
}
