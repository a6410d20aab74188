using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// Manages the order of updates and dispatches calls to update handlers of all of objects
   /// hosting update-able components over the object hierarchy.
   /// </summary>
   public class UpdateManager
   {
      /// <summary>
      /// The object containing all other objects that should be updated as a result's of
      /// the manager's update method.
      /// </summary>
      GameObject m_RootObject;

      /// <summary>
      /// Creates a new instance of the update manager and also specifies the root object
      /// of the game object hierarchy that should be updated.
      /// </summary>
      /// <param name="rootObject">The root object of the hierarchy to update in this game.</param>
      public UpdateManager (GameObject rootObject)
      {
         // Components are found through the root's game locator, not by walking the hierarchy.
         m_RootObject = rootObject;
      }
      
      /// <summary>
      /// Update all update-able components, particle systems and sound banks in the game.
      /// </summary>
      /// <param name="gameTime">The standard game time parameter used in update methods.
      /// This structure contains elapsed game time data.</param>
      public void Update (GameTime gameTime)
      {
         // This gets the update-able components registered with the game's locator.
         List<FrameworkComponent> updateables = m_RootObject.Game.Locator.GetComponents (typeof (UpdateableComponent));
         
         // Iterate over all updateable components and call their update delegates
         for (int i = 0; i < updateables.Count; i++)
         {
            // Every entry must be an UpdateableComponent, or the cast throws.
            UpdateableComponent updatable = (UpdateableComponent) updateables[i];
            // A component with no delegate is skipped.
            if (updatable.OnUpdate != null)
               updatable.OnUpdate (gameTime);
         }

         // Update particle systems.
         List<FrameworkComponent> particleBanks = m_RootObject.Game.Locator.GetComponents(typeof(ParticleBankComponent));
         for (int i = 0; i < particleBanks.Count; i++)
         {
            // The cast with as gives null for other types, which then throws on the next line.
            ParticleBankComponent particleBank = particleBanks[i] as ParticleBankComponent;
            // Every particle system runs after all updateable components in the same frame.
            foreach (Particle3DSample.ParticleSystem system in particleBank.Systems.Values)
            {
               system.Update (gameTime);
            }
         }

         // Update sound banks
         List<FrameworkComponent> soundBank = m_RootObject.Game.Locator.GetComponents(typeof(SoundBankComponent));
         for (int i = 0; i < soundBank.Count; i++)
         {
            SoundBankComponent sound = soundBank[i] as SoundBankComponent;
            // Sound banks update last, after particles.
            sound.Update (gameTime);
         }
      }
   }
}
