/*
 * Base class for bindable model types: subclasses call NotifyChange from their property setters to
 * raise PropertyChanged, and nothing is raised when no listener is attached.
 */
using System.ComponentModel;

namespace VelneTra.Model
{
    public abstract class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
