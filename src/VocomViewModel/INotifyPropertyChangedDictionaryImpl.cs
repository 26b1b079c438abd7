namespace VocomViewModel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using VocomViewModel.Classes;

    /// <summary>
    /// An observable model that keeps its property values in a dictionary, keyed by the property's name.
    /// </summary>
    public class INotifyPropertyChangedDictionaryImpl : INotifyPropertyChangedImpl
    {
        /// <summary>
        /// For each type: the properties that each property controls through <see cref="ControlledByAttribute"/>.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Dictionary<string, string[]>> controlledProperties = new ConcurrentDictionary<Type, Dictionary<string, string[]>>();

        /// <summary>
        /// Values are stored boxed per property name, so reading a property with a different T than
        /// it was set with fails on the cast.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Stays null when dependents are not to be notified, so NotifyPropertyChanged then raises
        /// only the property itself.
        /// </summary>
        private readonly Dictionary<string, string[]> controlled;

        /// <param name="notifyControlledProperties">True to raise the change of each property marked [ControlledBy] with the change of its source</param>
        public INotifyPropertyChangedDictionaryImpl(bool notifyControlledProperties)
        {
            // GetOrAdd may run FindControlledProperties more than once for a type under
            // contention, but only one map is kept and shared by all instances of that type.
            if (notifyControlledProperties)
                controlled = controlledProperties.GetOrAdd(GetType(), FindControlledProperties);
        }

        /// <summary>
        /// The value of the calling property, its type's default before it was set.
        /// </summary>
        protected T GetValue<T>([CallerMemberName] string propertyName = null)
        {
            // A property that was never set reads as default(T), for example 0U for a uint.
            return values.TryGetValue(propertyName, out var value) ? (T)value : default(T);
        }

        /// <summary>
        /// Sets the value of the calling property and raises its change; false when it had that value.
        /// </summary>
        protected bool SetValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            // An unset property compares as default(T), so setting the default first stores
            // nothing, raises nothing and returns false.
            var oldValue = GetValue<T>(propertyName);

            if (EqualityComparer<T>.Default.Equals(oldValue, value))
                return false;

            // Stored before raising, so handlers that read the property see the new value.
            values[propertyName] = value;
            NotifyPropertyChanged(new PropertyChangedEventArgsEx(propertyName, oldValue, value));

            return true;
        }

        protected override void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            base.NotifyPropertyChanged(args);

            // A null name means all properties changed and is passed on without a lookup, since a
            // Dictionary key may not be null. Each dependent is raised through this method, so its
            // own dependents follow, without old or new values.
            if (controlled != null && args.PropertyName != null && controlled.TryGetValue(args.PropertyName, out var propertyNames))
                foreach (var propertyName in propertyNames)
                    NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private static Dictionary<string, string[]> FindControlledProperties(Type type)
        {
            // With [ControlledBy("Kl30mV")] on Kl30V and BatteryVoltage, the map holds "Kl30mV" →
            // { "Kl30V", "BatteryVoltage" }, in reflection order.
            return type.GetProperties()
                .SelectMany(property => property.GetCustomAttributes<ControlledByAttribute>().Select(attribute => new { Source = attribute.PropertyName, property.Name }))
                .GroupBy(pair => pair.Source)
                .ToDictionary(group => group.Key, group => group.Select(pair => pair.Name).ToArray());
        }
    }
}
