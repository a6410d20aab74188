namespace TalneTix.GameFramework
{
    /// <summary>
    /// This is an abstract class used to set specific properties in
    /// a class Target.  The type of SetValue must be of type PropertyType.
    /// It is up to the PropertySetter derived class to specify the naming convention
    /// used for instantiating and setting PropertySetters
    /// </summary>
    public abstract class PropertySetter<ObjectType, PropertyType>
    {
        public ObjectType Target;

        /// <summary>
        /// Derived classes decide how the value reaches Target.
        /// </summary>
        public abstract void SetValue(PropertyType value);

        /// <summary>
        /// Leaves Target null until it is assigned.
        /// </summary>
        public PropertySetter() { }

        public PropertySetter(ObjectType target)
        {
            Target = target;
        }
    }
}
