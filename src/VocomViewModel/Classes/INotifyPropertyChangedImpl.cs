namespace VocomViewModel.Classes
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Base of the observable models: raises <see cref="PropertyChanged"/>, or queues the changes while suspended.
    /// </summary>
    public class INotifyPropertyChangedImpl : INotifyPropertyChanged
    {
        private readonly List<PropertyChangedEventArgs> suspendedChanges = new List<PropertyChangedEventArgs>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True while changes are queued instead of raised.
        /// </summary>
        public bool IsSuspendedPropertyChanged { get; private set; }

        /// <summary>
        /// Queues the changes from now on.
        /// </summary>
        public void SuspendPropertyChanged()
        {
            IsSuspendedPropertyChanged = true;
        }

        /// <summary>
        /// Drops the queued changes.
        /// </summary>
        public void ClearPropertyChanged()
        {
            lock (suspendedChanges)
                suspendedChanges.Clear();
        }

        /// <summary>
        /// Raises the queued changes, then every change as it comes.
        /// </summary>
        public void ResumePropertyChanged()
        {
            PropertyChangedEventArgs[] changes;

            lock (suspendedChanges)
            {
                IsSuspendedPropertyChanged = false;
                changes = suspendedChanges.ToArray();
                suspendedChanges.Clear();
            }

            foreach (var args in changes)
                PropertyChanged?.Invoke(this, args);
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            lock (suspendedChanges)
            {
                if (IsSuspendedPropertyChanged)
                {
                    suspendedChanges.Add(args);
                    return;
                }
            }

            PropertyChanged?.Invoke(this, args);
        }
    }
}
