/*
 * Base for collectable pickups: a static, gravity-free lit sprite with an overlap entity that,
 * when the player touches it, runs a timed pickup sequence and then removes itself. Subclasses
 * call InitializeSpriteAndEntity with a sprite-sheet frame name from their constructor; until then
 * Sprite and Entity are null. The constructor and the last pickup step keep the parent Room's
 * HasItems flag in line with whether any ItemPickup children remain. Blink and PickupSequence are
 * step functions returning a Command for each step number.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public abstract class ItemPickup : GameObject, I2dPositionable, ITilesetPreparable
    {
        public LitSpriteComponent Sprite;
        public Entity2dComponent Entity;
        protected Coroutine c_Blink;
        protected Coroutine c_PickupSequence;
        public string ItemName = "";
        public bool PlayFancyMusic = true;

        /// <summary>
        /// Takes a pooled item of type T and wraps it in the generic ItemPickup&lt;T&gt;.
        /// </summary>
        public static ItemPickup<T> Create<T>(GameObject parent) where T : Item, new()
        {
            T item = ObjectPool.Take<T>();
            return new ItemPickup<T>(parent, item);
        }

        /// <summary>
        /// A Room parent is flagged as holding items as soon as a pickup is created under it.
        /// </summary>
        public ItemPickup(GameObject parent) : base(null, parent)
        {
            Room room = parent as Room;
            if (room != null)
                room.HasItems = true;
        }

        protected void InitializeSpriteAndEntity(string spriteName)
        {
            var colorSheet         = Content.Load<SpriteSheet>("Content/SpriteSheets/ItemPickups");
            var normalSheet        = Content.Load<SpriteSheet>("Content/SpriteSheets/ItemPickups_NRM");
            var specularSheet      = Content.Load<SpriteSheet>("Content/SpriteSheets/ItemPickups_SPEC"); 

            //initialize sprite component
            Sprite = SpriteBank.TakeLit("ItemPickup");
            Sprite.Visible               = true;
            Sprite.GroupId               = 3;
            Sprite.ColorTexture          = colorSheet.Texture;
            Sprite.NormalTexture         = normalSheet.Texture;
            Sprite.SpecularTexture       = specularSheet.Texture;
            Sprite.SourceRectangle       = colorSheet.SourceRectangle(spriteName);
            Sprite.UseCameraPositioning  = true;
            Add(Sprite);

            //initialize entity component
            Entity           = new Entity2dComponent();
            Entity.IsStatic  = true;
            // The shape uses the sprite's rectangle at this moment; SetWorldRectangle later
            // rebuilds it from the new position.
            Entity.Shape     = new BoxShape2d(Sprite.TopLeft, Sprite.Size);
            Entity.UseGravity = false;
            Entity.OnOverlapBegin = Entity_OverlapBegin;
            Add(Entity);

            // Blinking starts on the next frame rather than during construction.
            c_Blink.StartOnNextFrame();
        }

        // I2dPositionable ////////////////////////////////////////////////////////////////////////////////////////////////
        public void GetWorldRectangle(out Vector2 topLeft, out Vector2 size)
        {
            Sprite.GetWorldRectangle(out topLeft, out size);
        }
        public void SetWorldRectangle(Vector2? topLeft = null, Vector2? size = null)
        {
            Sprite.SetWorldRectangle(topLeft, size);

            // Only a new top-left moves the collision box; e.g. topLeft (32,64) with no size gives
            // a Tile.SIZE box at (32,64).
            if (topLeft == null)
                return;

            if (size == null)
                size = Tile.SIZE;

            Entity.Box.SetShapeFromPixelRectangle(topLeft.Value, size.Value);
        }
        public bool UseCameraPositioning
        {
            get { return true; }
        }


        // ITilesetPreparable ////////////////////////////////////////////////////////////////////////////////////////////////
        public void DoTilesetPreparation()
        {
            // Moves the sprite to the tileset-generation group in screen space, turns off
            // collision and stops blinking.
            Sprite.GroupId = (int)DrawGroup.TilesetGeneration;
            Sprite.UseCameraPositioning = false;
            Entity.IsEnabled            = false;
            c_Blink.Stop();
        }

        // COMMANDS /////////////////////////////////////////////////////////////////////////////////////////////////////////
        private void Entity_OverlapBegin(Entity2dComponent self, Entity2dComponent other)
        {
            // Overlaps are ignored while out of the scene, and only the player's entity triggers
            // the pickup.
            if (!IsInScene())
                return;

            Player player = this.GameState().Player;
            if (other == player.Entity)
            {
                // The subclass hook runs before the sequence starts.
                OnPickup();
                c_PickupSequence.Start();
            }
        }

        protected virtual void OnPickup() {}

        protected Command Blink(int step)
        {
        	// Step 0 shows the full sprite for 0.7 s, step 1 only the silhouette for 0.05 s, and
        	// any later step returns Command.Loop.
        	switch (step)
        	{
                case 0:
                    Sprite.DrawSillhouetteOnly = false;
                    return Command.WaitSeconds(0.7f);

                case 1:
                    Sprite.DrawSillhouetteOnly = true;
                    return Command.WaitSeconds(0.05f);

                default:
                    return Command.Loop();
            }
        }

        protected Command PickupSequence(int step)
        {
            switch (step)
            {
                case 0:
                    // Step 0 starts the screen flash and shows ItemName; fancy pickups play
                    // Powerup, pause the music and request a 0.5 s pause, others only play
                    // ItemDropGet.
                    NearestObject<GameplayScreen>().c_DoItemPickupFlash.Start();
                    this.GameState().LowMessageDisplay.DisplayMessage(ItemName);

                    if (PlayFancyMusic)
                    {
                        SoundBank.Play("Powerup");
                        MediaPlayer.Pause();
                        NearestObject<GameplayScreen>().DoShortPause(0.5f);
                    }
                    else
                    {
                        SoundBank.Play("ItemDropGet");
                    }

                    return Command.WaitFrames(2);

                case 1:
                    // Collision is turned off and the sprite hidden so further overlaps cannot
                    // retrigger the pickup; fancy pickups then wait 2 seconds, others 2 frames.
                    Entity.IsEnabled = false;
                    Sprite.Visible = false;
                    if (PlayFancyMusic)
                        return Command.WaitSeconds(2f);
                    else
                        return Command.WaitFrames(2);

                default:
                    Room room = Parent as Room;
                    // The pooled sprite is returned before the object is removed.
                    SpriteBank.GiveBack(Sprite);
                    Remove();
                    if (room != null)
                    {
                        // HasItems is cleared, then set again if any child of the room is still an
                        // ItemPickup.
                        room.HasItems = false;
                        for (int i = 0; i < room.Children.Count; i++)
                        {
                            if (room.Children[i] is ItemPickup)
                            {
                                room.HasItems = true;
                                break;
                            }
                        }
                    }
                    // Resumes the music paused in step 0.
                    if (PlayFancyMusic)
                        MediaPlayer.Resume();
                    return Command.Stop();
            }
        }
    }
}
