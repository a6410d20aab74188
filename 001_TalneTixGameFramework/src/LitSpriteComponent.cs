/*
 * Holds a 2D sprite drawn with color, normal and specular textures. It carries tint, alpha, a
 * world rectangle given by top-left and size, flip and rotation flags, and a set of named
 * animations. Play and RewindAndPlay look an animation up by name, make it current and start it,
 * and one overload also queues a follow-up animation. Clone produces a copy with its own animation
 * objects.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class LitSpriteComponent: RenderableComponent, ISprite, I2dPositionable
    {
        #region Fields

        public float Alpha = 1f;
        public string Name = "";
        public Texture2D ColorTexture;
        public Texture2D NormalTexture;
        public Texture2D SpecularTexture;
        public bool DrawSillhouetteOnly;
        public int GroupId;
        public Dictionary<string, SpriteAnimation> Animations = new Dictionary<string, SpriteAnimation>();
        public Rectangle? SourceRectangle = null;
        public Vector4 Tint = Color.White.ToVector4();
        public Vector2 TopLeft = new Vector2(0.0f, 0.0f);
        public Vector2 Size = new Vector2(64, 64);
        private SpriteAnimation m_CurrentAnimation;
        private bool m_UseCameraPositioning;
        #endregion
        
        #region Properties

        public SpriteAnimation CurrentAnimation
        {
            get
            {
                return m_CurrentAnimation;
            }
            set
            {
                m_CurrentAnimation = value;
            }
        }
        public bool FlipHorizontally { get; set; }
        public bool FlipVertically { get; set; }
        public bool Rotate90Clockwise { get; set; }

        #endregion

        #region Public Methods

        public LitSpriteComponent()
        {
            
        }

        public LitSpriteComponent Clone()
        {
            // MemberwiseClone would share the animation dictionary, so it is replaced. Each
            // animation is cloned and pointed at the clone, and the current one is remapped; a
            // current animation not found in Animations stays shared with the original.
            LitSpriteComponent clone = (LitSpriteComponent) this.MemberwiseClone();
            clone.Animations = new Dictionary<string,SpriteAnimation>();
            foreach (SpriteAnimation anim in this.Animations.Values)
            {
                SpriteAnimation animClone = anim.Clone();
                animClone.Owner = clone;
                if (anim == this.CurrentAnimation)
                    clone.CurrentAnimation = animClone;
                // Animations are keyed by their Name, so two with the same name make Add throw.
                clone.Animations.Add(animClone.Name, animClone);                
            }
            // Owner is copied by MemberwiseClone, so the clone is passed to that owner's Remove
            // before being returned.
            if (clone.Owner != null)
            {
                clone.Owner.Remove(clone);
            }
            return clone;
        }
        public void Play(string name)
        {
            // An unknown name throws KeyNotFoundException from the dictionary indexer, leaving the
            // current animation unchanged.
            this.CurrentAnimation = this.Animations[name];
            this.CurrentAnimation.Play();
        }
        public void RewindAndPlay(string animationName)
        {
            this.CurrentAnimation = Animations[animationName];
            this.CurrentAnimation.RewindAndPlay();
        }
        public void RewindAndPlay(string animationName, string queuedAnimationName)
        {
            this.CurrentAnimation = Animations[animationName];
            this.CurrentAnimation.RewindAndPlay();
            // The queued name is looked up only after the first animation is switched and rewound,
            // so an unknown queued name throws with that switch already done.
            this.CurrentAnimation.QueuedAnimation = Animations[queuedAnimationName];
        }
        public void GetWorldRectangle(out Vector2 topLeft, out Vector2 size)
        {
            topLeft = this.TopLeft;
            size = this.Size;
        }
        /// <summary>
        /// A null argument leaves that part unchanged, e.g. SetWorldRectangle(size: new Vector2(32,
        /// 32)) keeps TopLeft.
        /// </summary>
        public void SetWorldRectangle(Vector2? topLeft = null, Vector2? size = null)
        {
            if (topLeft != null)
            {
                this.TopLeft = (Vector2)topLeft;
            }
            if (size != null)
            {
                this.Size = (Vector2)size;
            }
        }
        #endregion

        public bool UseCameraPositioning
        {
            get
            {
                return m_UseCameraPositioning;
            }
            set
            {
                m_UseCameraPositioning= value;
            }
        }
    }
}
