/*
 * A pooled pickup lying in the world that wraps an item of type T. Initialize readies it for each
 * use but builds its sprite and collision entity only once. After Initialize, a 0.4 s delay blocks
 * pickup while a blink coroutine flickers the sprite to a silhouette. When the player's entity
 * overlaps an available drop, the pickup sequence plays a sound, shows the item name and flashes
 * the background. It then gives the item to the inventory unless it is instant, and finally
 * removes the drop and returns it to the pool.
 */
namespace MetroidGame
{
    using System;
    using Microsoft.Xna.Framework;

    using TalneTix.GameFramework;

    public class ItemDrop<T> : GameObject, IPooledObject, IItemDrop where T : Item
    {
        protected Coroutine c_AvailabilityDelay;
        protected Coroutine c_Blink;
        protected Coroutine c_PickupSequence;

        public Entity2dComponent Entity { get; set; }

        public LitSpriteComponent Sprite;

        /// <summary>
        /// Kept across pool cycles unless pickup handed it to the inventory and set it to null. A
        /// null Item is refilled from the pool on the next Initialize.
        /// </summary>
        public T Item;

        private bool m_IsAvailable;

        public virtual void Initialize(GameObject temporaryParent)
        {
            // A missing sprite marks the drop's first use, which decides the one-time scaling
            // further down.
            bool isFirstUse = Sprite == null;
            if (Item == null)
            {
                Item = (T)ObjectPool.Take(typeof(T));
            }

            if (Sprite == null)
            {
                var spriteSheet = temporaryParent.Content.Load<SpriteSheet>(
                    @"Content/SpriteSheets/ItemPickups");
                var spriteSheetNrm = temporaryParent.Content.Load<SpriteSheet>(
                    @"Content/SpriteSheets/ItemPickups_NRM");
                var spriteSheetSpec = temporaryParent.Content.Load<SpriteSheet>(
                    @"Content/SpriteSheets/ItemPickups_SPEC");
                Sprite = new LitSpriteComponent();
                Sprite.GroupId = 3;
                Sprite.ColorTexture = spriteSheet.Texture;
                Sprite.NormalTexture = spriteSheetNrm.Texture;
                Sprite.SpecularTexture = spriteSheetSpec.Texture;
                Sprite.SourceRectangle = spriteSheet.SourceRectangle(Item.SheetTextureName);
                Sprite.UseCameraPositioning = true;
                Add(Sprite);

                // Adjust to tightly fit the source rectangle.
                var sourceRect = (Rectangle)Sprite.SourceRectangle;
                var inset = Item.ItemDropInset;
                // Crops the sheet frame to the item's inset and shifts the top-left by the same
                // inset, so the visible pixels stay where they sat in the full frame. Example:
                // inset (4,6,24,20) on a frame at (64,0) gives source (68,6) with size 24x20, and
                // the top-left moves by (4,6).
                Sprite.SourceRectangle = new Rectangle(
                    sourceRect.X + inset.X,
                    sourceRect.Y + inset.Y,
                    inset.Width,
                    inset.Height);
                Sprite.Size = new Vector2(inset.Width, inset.Height);
                Sprite.TopLeft += new Vector2(inset.X, inset.Y);
            }
            Sprite.Visible = true;
            if (Entity == null)
            {
                Entity = new Entity2dComponent()
                {
                    IsStatic = false,
                    Shape = new BoxShape2d(Sprite.TopLeft, Sprite.Size),
                    UseGravity = false,
                    OnOverlapping = Entity_Overlapping,
                };
                // The sprite follows the entity through this subscription, the only one this class
                // adds, which is why index 0 is adjusted below.
                Entity.PositionSubscribers.Add(new PositionSubscription(Sprite));
                Add(Entity);
            }
            Entity.IsEnabled = true;

            // Scales about the center: shifting by half the size difference keeps the sprite, and
            // its offset from the entity, centered. Only the first use scales; a reused drop
            // keeps the size it has.
            var oldSize = Sprite.Size;
            // Example: a 24x20 sprite at scale 1.5 becomes 36x30, and both the sprite and its
            // entity offset shift by (-6,-5).
            var newSize = oldSize * (isFirstUse ? Item.ItemDropScale : 1f);
            Sprite.Size = newSize;
            Sprite.TopLeft += (oldSize - newSize) / 2;
            Entity.PositionSubscribers[0].OffsetFromEntityCenter += (oldSize - newSize) / 2;

            // Make entity size equal to spirte size.
            Entity.Box.Size = newSize;

            // Pickup stays blocked until the availability coroutine's second step, and both
            // coroutines start on the next frame.
            m_IsAvailable = false;
            c_AvailabilityDelay.StartOnNextFrame();
            c_Blink.StartOnNextFrame();
        }

        // Returns the topLeft of the bounding box.
        public void GetWorldRectangle(
            out Vector2 topLeft,
            out Vector2 size)
        {
            Sprite.GetWorldRectangle(out topLeft, out size);
        }

        // Sets the position of the top-left corner of the bounding box.
        // If topLeft is null, nothing changes.
        // If size is null, then it is not changed. 
        public void SetWorldRectangle
        (
            Vector2? topLeft = null,
            Vector2? size = null
        )
        {
            Sprite.SetWorldRectangle(topLeft, size);
            if (topLeft == null)
            {
                return;
            }
            // When only topLeft is given, the entity box takes the sprite's current size.
            if (size == null)
            {
                size = Sprite.Size;
            }
            // Update entity to reflect changes to the Sprite properties.
            Entity.Box.SetShapeFromPixelRectangle(
                (Vector2)topLeft,
                (Vector2)size);
        }

        // Sprite is being used to calculate position for the world region.
        public bool UseCameraPositioning { get { return true; } }

        protected void Entity_Overlapping(
            Entity2dComponent self,
            Entity2dComponent other)
        {
            // Overlaps are ignored while the drop is out of the scene, during the delay, or once
            // pickup is running, so a continuous touch starts the sequence once.
            if (!this.IsInScene() || !m_IsAvailable || c_PickupSequence.IsRunning())
            {
                return;
            }
            var player = this.GameState().Player;
            if (other == player.Entity)
            {
                c_PickupSequence.Start();
            }
        }

        protected Command AvailabilityDelay(int step)
        {
            switch (step)
            {
                // Step 0 waits 0.4 s; the default branch then runs on the next step and enables
                // pickup.
                case 0:
                    m_IsAvailable = false;
                    return Command.WaitSeconds(0.4f);

                default:
                    m_IsAvailable = true;
                    return Command.Stop();
            }
        }

        protected Command Blink(int step)
        {
            switch (step)
            {
                // Each cycle draws the sprite normally for 0.7 s, then as a silhouette for 0.05 s,
                // and Loop repeats it.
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
                    // Make noise and remove sprite and entity.
                    SoundBank.Play("ItemDropGet");
                    this.GameState().LowMessageDisplay.DisplayMessage(Item.ItemName);
                    RenderTargets.BackgroundColor = Color.Gray;
                    Entity.IsEnabled = false;
                    Sprite.Visible = false;

                    // OnPickup runs for every item. A non-instant item goes to the inventory and
                    // Item is cleared, so this pooled drop will not reuse an item the inventory
                    // now holds.
                    Item.OnPickup();
                    if (Item.Type != ItemType.Instant)
                    {
                        Inventory.Add(Item);
                        Item = null;
                    }
                    // Steps 0–3 switch the background gray, black, gray, black, 4 frames apart,
                    // giving a short flash.
                    return Command.WaitFrames(4);

                case 1:
                    RenderTargets.BackgroundColor = Color.Black;
                    return Command.WaitFrames(4);

                case 2:
                    RenderTargets.BackgroundColor = Color.Gray;
                    return Command.WaitFrames(4);

                default:
                    RenderTargets.BackgroundColor = Color.Black;
                    // The drop leaves the scene and returns to the pool only after the flash, once
                    // the sprite and entity are already disabled.
                    Remove();
                    ObjectPool.GiveBack(this);
                    return Command.Stop();
            }
        }
    }
}
