namespace VocomViewModel
{
    using System;

    /// <summary>
    /// Marks a property whose value follows another property: its change is raised with that property's change.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class ControlledByAttribute : Attribute
    {
        /// <param name="propertyName">The property this one follows</param>
        public ControlledByAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }
}
