using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    /// <summary>
    /// Plain <see cref="INotifyPropertyChanged"/> implementation, used as base class or as a member
    /// to which a class forwards its PropertyChanged event.
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property name, with the given sender.
        /// </summary>
        public void OnPropertyChanged(object sender, string propertyName)
        {
            PropertyChanged?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged with the caller's name when the value changes.
        /// </summary>
        /// <returns>true if the value changed.</returns>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(this, propertyName);
            return true;
        }
    }
}
