/*
 * Draws the automap render target inside a grey border on the UI stage and places a blinking
 * marker at the camera's position on it. The constructor builds all three sprites hidden, and
 * IsVisible shows or hides them together. The per-frame update moves and blinks the marker whether
 * or not the sprites are shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame
{
    // Automap tab of the pause menu: shows the automap and where the player is.
    public class MapTabUi : GameObject
    {
        public bool IsVisible
        {
            // Reads only the map sprite, which the setter keeps in step with the other two.
            get { return MapSprite.C.Visible; }
            set
            {
                MapSprite.C.Visible = value;
                BorderSprite.C.Visible = value;
                HereSprite.C.Visible = value;
            }
        }

        private Sprite BorderSprite;
        private Sprite MapSprite;
        private Sprite HereSprite;

        private GameStateComponent m_GameState;

        private PausePopup PausePopup;

        public MapTabUi(GameObject parent)
            : base("MapTabUi", parent)
        {
            PausePopup = NearestObject<PausePopup>();

            BorderSprite = new Sprite(this);
            BorderSprite.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            BorderSprite.C.GroupId = 0; // UI Stage
            BorderSprite.C.Texture = Content.Load<Texture2D>("GameFrameworkContent/Textures/1PixelWhite");
            BorderSprite.C.Tint = new Vector4(0.2f, 0.2f, 0.2f, 1);
            BorderSprite.C.Size = new Vector2(446, 446);
            BorderSprite.C.Position = new Vector2(499, 267);
            BorderSprite.C.Visible = false;

            MapSprite = new Sprite(this);
            MapSprite.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            MapSprite.C.GroupId = 0; // UI Stage
            MapSprite.C.Texture = RenderTargets.Automap;
            // The map is inset 2 px on each side, so inside the 446 px border it is 442 px square
            // at (501, 269).
            MapSprite.C.Size = BorderSprite.C.Size - new Vector2(4, 4);
            MapSprite.C.Position = BorderSprite.C.Position + new Vector2(2, 2);
            MapSprite.C.Visible = false;

            SpriteSheet uiElementsSheet = Content.Load<SpriteSheet>("Content/SpriteSheets/UiElements");
            HereSprite = new Sprite(this);
            HereSprite.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            HereSprite.C.GroupId = 0; // UI Stage
            HereSprite.C.Size = new Vector2(6, 6);
            HereSprite.C.Texture = uiElementsSheet.Texture;
            HereSprite.C.SourceRectangle = uiElementsSheet.SourceRectangle("MapCurrentPositionMarker");
            HereSprite.C.Visible = false;

            m_GameState = this.GameState();

            Add(new UpdateableComponent(OnUpdate));
            Add(new InputHandlerComponent(HandleInput));
        }

        private void HandleInput(InputContext inputContext)
        {
        }

        private void OnUpdate(GameTime gameTime)
        {
            Vector2 playerPosition = m_GameState.Camera.CameraComponent.Center;

            // correct the playerPosition to get the tile
            Vector2 tile = (playerPosition - World.TOP_LEFT + Room.PIXEL_SIZE) / Room.PIXEL_SIZE;

            float totalSize = World.SIZE.X + 2;
            float scaleFactor = MapSprite.C.Size.X / totalSize;

            Vector2 offset = tile * scaleFactor;

            HereSprite.C.CenterPosition = MapSprite.C.Position + offset;

            // The marker blinks with a 0.35 s period and is shown in the second half of each
            // cycle. At T = 1.0, 1.0 mod 0.35 is 0.3, which is above 0.175, so the marker shows.
            if (gameTime.T() % 0.35f > 0.175f)
            {
                HereSprite.C.Alpha = 1;
            }
            else
            {
                HereSprite.C.Alpha = 0;
            }
        }
    }
}
