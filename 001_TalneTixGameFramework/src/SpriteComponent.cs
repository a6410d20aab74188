using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// A component for rendering a sprite.
   /// </summary>
   public class SpriteComponent : Renderable2dComponent, ISprite, I2dPositionable
   {
      /// <summary>
      /// The coordinate system in which the position and size of the sprite are given.
      /// </summary>
      public CoordinateSystem2d CoordinateSystem;

      /// <summary>
      /// The group id of the sprite.
      /// </summary>
      public int GroupId;

      /// <summary>
      /// The texture to use for the sprite.
      /// </summary>
      public Texture2D Texture;

      /// <summary>
      /// The position on the screen to display the sprite. This vector defines the top-left corner
      /// of the sprite.
      /// </summary>
      public Vector2 Position = new Vector2 (.5f, .5f);

      /// <summary>
      /// Determines the position based on the CenterPosition.
      /// </summary>
      public Vector2 CenterPosition
      {
         // CenterPosition is derived from Position and Size each time; only Position is stored.
         get
         {
            // Outside of the pixel coordinate space the position is used as it is.
            if (CoordinateSystem != CoordinateSystem2d.WorldPixel)
            {
               // Outside pixel space, the center and the top-left are the same point.
               return (Position);
            }
            else
            {
               // In the pixel coordinate space, add half of the size to the top left
               // position. The subtraction accounts for the size of the center pixel.
               return Position + (Size - new Vector2 (1.0f, 1.0f)) / 2;
            }
            
         }
         // The setter mirrors the getter, so setting then reading gives back the same value.
         set
         {
            if (CoordinateSystem != CoordinateSystem2d.WorldPixel)
            {
               Position = value;
               return;
            }
            // A 32x32 sprite centered at (100,100) gets Position (84.5,84.5).
            Position = value - (Size - new Vector2 (1.0f, 1.0f)) / 2;
         }

      }

      /// <summary>
      /// Determines the size of the sprite. The team assumes that in the pixel coordinate space that
      /// this represents the number of texels in the texture to draw. In the aspect-ratio coordinate
      /// space this defines how many units of aspect ratio are used to draw the sprite, ranging from
      /// zero for zero portion of the window to one for the full window.
      /// </summary>
      public Vector2 Size = new Vector2 (1, 1);

      /// <summary>
      /// Direction of the sprite to be flipped.  Note, this does not change
      /// the members like Position, instead just the verts of the rendering.
      /// </summary>
      public bool FlipHorizontally { get; set; }

      /// <summary>
      /// Direction of the sprite to be flipped.
      /// </summary>
      public bool FlipVertically { get; set; }

      /// <summary>
      /// If true, this will draw the sprite rotated 90 degrees clockwise.
      /// </summary>
      public bool Rotate90Clockwise { get; set; }

      /// <summary>
      /// The nullable rectangle containing the source rectangle for the sprite. A null value
      /// indicates that the entire texture should be drawn.
      /// </summary>
      public Rectangle? SourceRectangle = null;

      /// <summary>
      /// The tint to use for the sprite.
      /// </summary>
      public Vector4 Tint = Color.White.ToVector4();

      /// <summary>
      /// The opacity of the sprite.
      /// </summary>
      public float Alpha = 1;

      /// <summary>
      /// A list of animations - initialized empty by default.
      /// </summary>
      public Dictionary <string, SpriteAnimation> Animations = new Dictionary <string, SpriteAnimation>();

      /// <summary>
      /// The current animation may be null until Play or RewindAndPlay is called.
      /// </summary>
      private SpriteAnimation m_CurrentAnimation;
      public SpriteAnimation CurrentAnimation
      {
         get
         {
            return m_CurrentAnimation;
         }
         set
         {
            // Assigning does not start playback; Play does that.
            m_CurrentAnimation = value;
         }
      }

      /// <summary>
      /// Initialize an empty instance of the sprite component.
      /// </summary>
      public SpriteComponent ()
      {
         // Empty method
      }

      /// <summary>
      /// Creates a clone of the sprite component and also creates clones of all of the sprite
      /// animation objects.
      /// </summary>
      /// <returns>The new clone.</returns>
      public SpriteComponent Clone ()
      {
         // MemberwiseClone copies references, so the Texture is shared with the original; the
         // CurrentAnimation reference is pointed at the clone's own copy below.
         SpriteComponent newClone = (SpriteComponent) MemberwiseClone();
         
         // Remove the reference to the animations list that is a result of the MemberWiseClone()
         // operation and then create a new list and clone all of the objects onto it.
         newClone.Animations = new Dictionary<string,SpriteAnimation>();
         // Each cloned animation is owned by the clone and keyed by its own Name, so two
         // animations with the same Name throw here.
         foreach (SpriteAnimation oldAnimation in Animations.Values)
         {
            SpriteAnimation newAnimation = oldAnimation.Clone ();
            // Setting the owner makes the cloned animation drive the clone and not the original
            // sprite.
            newAnimation.Owner = newClone;
            if (oldAnimation == m_CurrentAnimation)
               newClone.m_CurrentAnimation = newAnimation;
            newClone.Animations.Add (newAnimation.Name, newAnimation);
         }

         // Intentionally not cloning the owner object itself, but removing the clone from the
         // owner referenced through the memberwise clone.
         if (newClone.Owner != null)
            newClone.Owner.Remove (newClone);

         // Return the new clone
         return newClone;
      }

      /// <summary>
      /// Sets the width and height of the sprite to match the width and height of the
      /// texture. It configures the sizes differently based on the coordinate system
      /// used by the sprite component. This method will have no effect if the
      /// texture is not assigned.
      /// </summary>
      public void SetNaturalSize ()
      {
         // Without a texture the size stays unchanged.
         if (Texture == null)
            return;
         
         // Pixel space uses texel counts, e.g. a 64x32 texture gives size (64,32).
         if (CoordinateSystem == CoordinateSystem2d.WorldPixel)
         {
            // We will just take the texel dimension of the texture, to define the size.
            // We simply record the texture dimensions in texels
            Size = new Vector2 (Texture.Width, Texture.Height);
         }
         else
         {
            // First, we need to get the graphics device texture's size,
            // Then we divide the textures size by the gpu's resolution
            Size = new Vector2 (Texture.Width / (float)Texture.GraphicsDevice.Viewport.Width,
               Texture.Height / (float)Texture.GraphicsDevice.Viewport.Height);
         }
      }

      /// <summary>
      /// Get the world rectangle - only available in the pixel-based coordinate system but still
      /// useful potentially at the moment.
      /// </summary>
      /// <param name="topLeft">Receives the top left of the sprite</param>
      /// <param name="size">Receives the size of the sprite</param>
      public void GetWorldRectangle (out Vector2 topLeft, out Vector2 size)
      {
         // Position is the top-left, so this returns the stored values directly with no
         // conversion.
         topLeft = Position;
         size = Size;
      }

      /// <summary>
      /// Allows setting of the top-left corner, the size or both.
      /// </summary>
      /// <param name="topLeft">The value for the top left of the sprite</param>
      /// <param name="size">The value for the size of the sprite</param>
      public void SetWorldRectangle (Vector2? topLeft = null, Vector2? size = null)
      {
         // Each null argument leaves its value unchanged.
         if (topLeft != null)
            Position = (Vector2) topLeft;
         if (size != null)
            Size = (Vector2) size;
      }

      /// <summary>
      /// Only stored here; the flag takes effect in code that reads it.
      /// </summary>
      private bool m_UseCameraPositioning;

      public bool UseCameraPositioning
      {
         get
         {
            return m_UseCameraPositioning;
         }
         set
         {
            m_UseCameraPositioning = value;
         }
      }

      /// <summary>
      /// Plays a sprite animation, overwriting the current animation if there is one.
      /// </summary>
      /// <param name="name">The name assigned to the sprite animation in the dictionary.</param>
      public void Play (string name)
      {
         // An unknown name throws KeyNotFoundException before the current animation is replaced.
         CurrentAnimation = Animations[name];
         CurrentAnimation.Play();
      }

      /// <summary>
      /// Plays a sprite animation overwriting the current animation. This play method also resets
      /// the animation so that it always begins at the first frame.
      /// </summary>
      /// <param name="animationName">The animation to play.</param>
      public void RewindAndPlay (string animationName)
      {
         // Unlike Play, this always restarts from the first frame.
         CurrentAnimation = Animations[animationName];
         CurrentAnimation.RewindAndPlay ();
      }

      /// <summary>
      /// Plays a sprite animation from its first frame, overwriting the current animation, if any,
      /// and queues another animation to follow it.
      /// </summary>
      /// <param name="animationName">Name of the sprite animation in the animation dictionary.</param>
      /// <param name="queuedAnimationName">Name of the queued sprite animation.</param>
      public void RewindAndPlay (string animationName, string queuedAnimationName)
      {
         // If the queued name is missing, the first animation has already been switched and
         // restarted before the lookup throws.
         CurrentAnimation = Animations[animationName];
         CurrentAnimation.RewindAndPlay ();
         CurrentAnimation.QueuedAnimation = Animations[queuedAnimationName];
      }

   }
}
