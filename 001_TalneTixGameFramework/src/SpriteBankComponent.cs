/*
 * Loads sprite definitions from an XML file into a name-keyed dictionary of prototype sprite or
 * lit sprite components, each with its size, tint, textures and animations parsed. Callers work
 * with copies: Take clones a plain sprite, while TakeLit reuses a lit sprite from a per-name stack
 * filled by GiveBack, or clones the prototype when that stack is empty. The constructor captures
 * default textures from a temporary LitSprite, and every load resets the prototypes' textures to
 * these before reading the file. Reload applies the same file again to the existing prototypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Globalization;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Static container for sprite definitions, on initialize, it parses the xml, meaning future access is fast.
    /// </summary>
    public class SpriteBankComponent : FrameworkComponent
    {
        /// <summary>
        /// Path to xml file where definitions are stored.
        /// </summary>
        private string m_DefinitionsPath;
        /// <summary>
        /// Default texture for color
        /// </summary>
        private Texture2D m_DefaultColorTexture;
        /// <summary>
        /// Default texture for normal mapping
        /// </summary>
        private Texture2D m_DefaultNormalTexture;
        /// <summary>
        /// Default texture for specular mapping
        /// </summary>
        private Texture2D m_DefaultSpecularTexture;

        /// <summary>
        /// Container for all sprite components loaded
        /// </summary>
        public Dictionary<string, FrameworkComponent> Sprites = new Dictionary<string,FrameworkComponent>();        /// <summary>
        /// Recycled lit sprites
        /// </summary>
        private Dictionary<string, Stack<LitSpriteComponent>> m_LitPools = new Dictionary<string, Stack<LitSpriteComponent>>();
        /// <summary>
        /// Recycled non-lit sprites
        /// </summary>
        private Dictionary<string, Stack<SpriteComponent>> m_NonLitPools = new Dictionary<string, Stack<SpriteComponent>>();

        /// <summary>
        /// Constructor without path needed, use LoadSpriteConfiguration
        /// </summary>
        /// <param name="owner">Owning game object</param>
        public SpriteBankComponent(GameObject owner)
        {
            owner.AddComponent(this);
            // A LitSprite is built only to read its default color, normal and specular textures,
            // and is removed right after.
            LitSprite placeholder = new LitSprite(owner);
            m_DefaultColorTexture = placeholder.C.ColorTexture;
            m_DefaultNormalTexture = placeholder.C.NormalTexture;
            m_DefaultSpecularTexture = placeholder.C.SpecularTexture;
            placeholder.Remove();

        }

        public SpriteBankComponent(GameObject owner, string path)
            : this(owner)
        {
            LoadSpriteConfiguration(path);
        }

        /// <summary>
        /// Loads sprites based upon xml definitions
        /// </summary>
        /// <param name="path">File location with definitions</param>
        public void LoadSpriteConfiguration(string path)
        {
            // The path is kept so Reload can read the same file again.
            m_DefinitionsPath = path;
            using (StreamReader sr = File.OpenText(path))
            {
                XDocument document = XDocument.Load(sr);
                // Only direct Sprite children of the root are read. Each needs a Name element, and
                // a Type element when the name is new; without them, reading Value on the null
                // element throws.
                var spriteNodes = (document.Root.Elements("Sprite"));
                foreach (var spriteNode in spriteNodes)
                {
                    //Check to see if the sprite exists in our sprite list
                    string spriteName = string.Intern(spriteNode.Element("Name").Value);
                    // Existing entries are updated in place, so a reload changes the same
                    // prototype objects. Type is read only for new names, so changing it in the
                    // file does not change the class of an entry already loaded.
                    if (!Sprites.ContainsKey(spriteName))
                    {
                        string sType = spriteNode.Element("Type").Value;
                        // Any Type other than exactly "LitSpriteComponent" produces a plain
                        // SpriteComponent.
                        if (sType == "LitSpriteComponent")
                            Sprites[spriteName] = new LitSpriteComponent();
                        else
                            Sprites[spriteName] = new SpriteComponent();
                    }
                    //Update any details
                    ContentManager cm = Owner.GetContentManager();
                    // Each load first resets the textures to the captured defaults. It then passes
                    // them by ref to the parsing helpers, which may replace them from the node.
                    FrameworkComponent s = Sprites[spriteName];
                    // The lit case is tested first, so the else branch runs only for components
                    // that are not lit sprites.
                    if (s is LitSpriteComponent)
                    {
                        LitSpriteComponent lsc = s as LitSpriteComponent;
                        lsc.UseCameraPositioning = true;
                        lsc.ColorTexture = m_DefaultColorTexture;
                        lsc.NormalTexture = m_DefaultNormalTexture;
                        lsc.SpecularTexture = m_DefaultSpecularTexture;
                        // GiveBack finds a sprite's pool by its Name, so it is set to the same key
                        // the dictionary uses.
                        lsc.Name = spriteName; 
                        ParsingUtilities.GetXmlAssetPathAndLoadAsset(spriteNode, "ColorTexture", cm, ref lsc.ColorTexture);
                        ParsingUtilities.GetXmlAssetPathAndLoadAsset(spriteNode, "NormalTexture", cm, ref lsc.NormalTexture);
                        ParsingUtilities.GetXmlAssetPathAndLoadAsset(spriteNode, "SpecularTexture", cm, ref lsc.SpecularTexture);
                        //Parse the rest of the node


                        ParsingUtilities.GetXmlVector2Value(spriteNode, "Size", ref lsc.Size);
                        ParsingUtilities.GetXmlVector4Value(spriteNode, "Tint", ref lsc.Tint);
                        
                        string baseFrameName = null;
                        ParsingUtilities.GetXmlStringValue(spriteNode, "AnimationBaseFrameName", ref baseFrameName);
                        // Animations are cleared and rebuilt on every load, and CurrentAnimation
                        // is reset with them.
                        lsc.CurrentAnimation = null;
                        lsc.Animations.Clear();
                        if (spriteNode.Element("Animations") != null)
                        {
                            var animationNodes = spriteNode.Element("Animations").Elements("Animation");
                            foreach (var node in animationNodes)
                            {
                                // Every animation in a sprite needs a distinct Name, since
                                // Dictionary.Add throws on a duplicate key.
                                var animation = ParseAnimation(node, baseFrameName);
                                animation.Owner = lsc;
                                lsc.Animations.Add(animation.Name, animation);
                            }
                        }
                    }
                    else if (s is SpriteComponent)
                    {
                        SpriteComponent sc = s as SpriteComponent;
                        // Plain sprites are set to world pixel coordinates; the lit branch does
                        // not set a coordinate system.
                        sc.CoordinateSystem = CoordinateSystem2d.WorldPixel;
                        sc.UseCameraPositioning = true;
                        // Plain sprites get only the default color texture, as no normal or
                        // specular map is read for them.
                        sc.Texture = m_DefaultColorTexture;
                        ParsingUtilities.GetXmlVector2Value(spriteNode, "Size", ref sc.Size);
                        ParsingUtilities.GetXmlVector4Value(spriteNode, "Tint", ref sc.Tint);
                        ParsingUtilities.GetXmlAssetPathAndLoadAsset(spriteNode, "ColorTexture", cm, ref sc.Texture);
                        string baseFrameName = null;
                        ParsingUtilities.GetXmlStringValue(spriteNode, "AnimationBaseFrameName", ref baseFrameName);
                        sc.CurrentAnimation = null;
                        sc.Animations.Clear();
                        if (spriteNode.Element("Animations") != null)
                        {
                            var animationNodes = spriteNode.Element("Animations").Elements("Animation");
                            foreach (var node in animationNodes)
                            {
                                // Parsing is the same as in the lit branch, with the plain sprite
                                // as the owner.
                                var animation = ParseAnimation(node, baseFrameName);
                                animation.Owner = sc;
                                sc.Animations.Add(animation.Name, animation);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads sprite definitions, resetting to what is written in the file
        /// </summary>
        public void Reload()
        {
            // The path comes from an earlier LoadSpriteConfiguration, so one must have been called
            // first.
            LoadSpriteConfiguration(m_DefinitionsPath);
        }

        /// <summary>
        /// Takes a copy of a particular sprite
        /// </summary>
        /// <param name="name">The name of the sprite from the definition</param>
        /// <returns>A sprite component</returns>
        public SpriteComponent Take(string name)
        {
            // An unknown name throws KeyNotFoundException, and an entry that is not a
            // SpriteComponent fails the cast. The caller gets a clone rather than the dictionary
            // entry.
            return ((SpriteComponent)Sprites[name]).Clone();
        }

        /// <summary>
        /// Takes a lit sprite
        /// </summary>
        /// <param name="name">The name of the sprite from the definition</param>
        /// <returns>A lit sprite component</returns>
        public LitSpriteComponent TakeLit(string name)
        {
            // The prototype supplies the values copied onto a recycled sprite.
            var sprite = (LitSpriteComponent)Sprites[name];
            var queue = GetLitPool(name);
            // Recycled sprites are popped last in, first out. Only the properties listed below are
            // reset from the prototype, so anything else changed while the sprite was in use, such
            // as CurrentAnimation, carries over.
            if (queue.Count > 0)
            {
                var recycled = queue.Pop();
                recycled.Alpha = sprite.Alpha;
                recycled.DrawSillhouetteOnly = sprite.DrawSillhouetteOnly;
                recycled.FlipHorizontally = sprite.FlipHorizontally;
                recycled.FlipVertically = sprite.FlipVertically;
                recycled.GroupId = sprite.GroupId;
                recycled.Size = sprite.Size;
                recycled.SourceRectangle = sprite.SourceRectangle;
                recycled.Tint = sprite.Tint;
                recycled.Visible = sprite.Visible;
                //Everything else stays the same
                return recycled;
            }
            else
                return sprite.Clone();
        }

        /// <summary>
        /// Gives a lit sprite back to the sprite reserve
        /// </summary>
        /// <typeparam name="T">Sprite Component</typeparam>
        /// <param name="spriteComponent">LitSprite or Sprite</param>
        public void GiveBack<T>(T spriteComponent) where T : FrameworkComponent
        {
            // Only lit sprites are pooled; any other component passed in is ignored and stays as
            // it is.
            if (spriteComponent is LitSpriteComponent)
            {
                var lsc = spriteComponent as LitSpriteComponent;
                var queue = GetLitPool(lsc.Name);
                // The sprite is removed before it is pushed, so one taken again comes from the
                // pool already removed.
                lsc.Remove();
                queue.Push(lsc);
                return;
            }
        }

        public Stack<LitSpriteComponent> GetLitPool(string spriteName)
        {
            // The pool is created on first request, so TakeLit and GiveBack can both use any name.
            if (m_LitPools.ContainsKey(spriteName))
                return m_LitPools[spriteName];
            Stack<LitSpriteComponent> newStack = new Stack<LitSpriteComponent>();
            m_LitPools.Add(spriteName, newStack);
            return newStack;
        }

        /// <summary>
        /// Parses the sprite animations from xml node
        /// </summary>
        /// <param name="animationNode">xml node</param>
        /// <param name="baseFrameName">Starting index of the sprite sheet</param>
        /// <returns>The animation</returns>
        private SpriteAnimation ParseAnimation(XElement animationNode, string baseFrameName)
        {
            // A null node gives a null animation.
            if (animationNode == null)
                return null;
            SpriteAnimation sAnimation = new SpriteAnimation();
            ContentManager cm = Owner.GetContentManager();
            ParsingUtilities.GetXmlStringValue(animationNode, "Name", ref sAnimation.Name);
            ParsingUtilities.GetXmlAssetPathAndLoadAsset(animationNode, "ColorSheet", cm, ref sAnimation.ColorSheet);
            ParsingUtilities.GetXmlAssetPathAndLoadAsset(animationNode, "NormalSheet", cm, ref sAnimation.NormalSheet);
            ParsingUtilities.GetXmlAssetPathAndLoadAsset(animationNode, "SpecularSheet", cm, ref sAnimation.SpecularSheet);
            ParsingUtilities.GetXmlBoolValue(animationNode, "IsLooped", ref sAnimation.IsLooped);
            int baseSpriteSheetFrameIndex;
            try
            {
                // The base frame name is looked up in the color sheet. If the lookup throws for
                // any reason, such as a missing color sheet, the offset is 0.
                baseSpriteSheetFrameIndex = sAnimation.ColorSheet.GetIndex(baseFrameName);
            }
            catch
            {
                baseSpriteSheetFrameIndex = 0;
            }
            // Frames holds comma-separated pairs of sheet index and duration in seconds. With
            // "0,0.1,1,0.2" and a base index of 4, the frames are 4 at 0 s and 5 at 0.1 s, and
            // Duration is 0.3.
            string frames = animationNode.Element("Frames").Value;
            string[] itemStrings = frames.Split(',');
            //The length should be in pairs, check and truncate it if not
            int length = itemStrings.Length - (itemStrings.Length % 2);

            float currentTime = 0;
            for (int i = 0; i < length; i+=2)
            {
                SpriteAnimationFrame newFrame = new SpriteAnimationFrame();
                // The index is parsed with the current culture, while the duration is parsed with
                // the invariant culture.
                newFrame.SheetFrameIndex = int.Parse(itemStrings[i]) + baseSpriteSheetFrameIndex;
                float seconds = float.Parse(itemStrings[i + 1], CultureInfo.InvariantCulture.NumberFormat);
                // Each frame starts at the sum of the durations of the frames before it.
                newFrame.TimeOffset = currentTime;
                currentTime += seconds;
                sAnimation.Frames.Add(newFrame);
            }
            // Duration is the sum of all frame durations, and is 0 when there are no frames.
            sAnimation.Duration = currentTime;
            return sAnimation;
        }
    }
}
