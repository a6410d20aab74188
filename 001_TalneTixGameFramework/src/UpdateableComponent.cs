using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// An UpdateableComponent is gathered by the <see cref="Locator"/> among the
    /// active Updateables beneath the root <see cref="GameObject"/>.
    /// </summary>
    public class UpdateableComponent : FrameworkComponent
    {
        /// <summary>
        /// Instantiate an <see cref="UpdateableComponent"/> that is active.
        /// </summary>
        public UpdateableComponent()
        {
            IsActive = true;
        }

        public UpdateableComponent(UpdateHandler updateDelegate) : this()
        {
            OnUpdate = updateDelegate;
        }

		//This function is invoked on all objects in the locator, and inclusion in all lists
		//is dependent on the IsActive status of the object.
		public static bool UpdateableIsActive(FrameworkComponent component)
		{
			// Returns false for a null component or one that is not an UpdateableComponent.
			var updatable = component as UpdateableComponent;
			return (updatable != null && updatable.IsActive);
		}

        public delegate void UpdateHandler(GameTime gameTime);

        /// <summary>
        /// A value of true indicates the component will be included among the 
        /// results when the <see cref="Locator"/> gathers Updateables beneath a <see cref="GameObject"/>.
        /// This value is true by default, but
        /// set it to false if the updatable functionality is not immediately necessary.
        /// </summary>
        public bool IsActive;

        /// <summary>
        /// The handler that receives the GameTime when the component is updated.
        /// </summary>
        public UpdateHandler OnUpdate;

    }
}
