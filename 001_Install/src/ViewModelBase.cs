/*
 * Base for view models, raising PropertyChanged and reading localized resources through
 * LanguageTool.
 */
using Install.Utilites;
using System.ComponentModel;
using System.Windows.Media;

namespace Install
{
    class ViewModelBase : INotifyPropertyChanged
    { 
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // A null or empty name is dropped, so the binding convention of an empty name meaning
            // all properties cannot be used through this method.
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            PropertyChanged?.Invoke(this, e);
        }

        protected string GetResourceString(string key)
        {
            return GetResourceObject(key)?.ToString();
        }

        /// <summary>
        /// Like GetResourceBrush, this returns null when the resource is missing or of another
        /// type, because of the as cast.
        /// </summary>
        protected ImageSource GetResourceImage(string key)
        {
            return GetResourceObject(key) as ImageSource;
        }

        protected Brush GetResourceBrush(string key)
        {
            return GetResourceObject(key) as Brush;
        }

        protected object GetResourceObject(string key)
        {
            return LanguageTool.GetResourceObject(key);
        }
    }
}
