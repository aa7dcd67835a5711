/*
 * Base class for view models. It raises PropertyChanged and looks up localized resources through
 * LanguageTool. The typed helpers give null when a resource is missing or of a different type.
 */
using System.ComponentModel;
using System.Windows.Media;
using Install.Utilites;
using Uninstall.Utilites;

namespace Uninstall
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyname)
        {
            // A null or empty name is ignored, so this method never sends WPF's empty-name "all
            // properties changed" notice.
            if (string.IsNullOrEmpty(propertyname)) return;
            var pro = new PropertyChangedEventArgs(propertyname);
            PropertyChanged?.Invoke(this, pro);
        }

        protected string GetResourceString(string key)
        {
            return GetResourceObject(key)?.ToString();
        }

        protected ImageSource GetResourceImage(string key)
        {
            // The as casts make GetResourceImage and GetResourceBrush return null for a resource
            // of another type instead of throwing.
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
