/*
 * Lazily creates a single shared holder for one MainWindowViewModel. The app and every view model
 * that changes pages reach that same instance through GetMainWindowViewModel.
 */
namespace Uninstall.Utilites
{
    using Uninstall.ViewModel;

    class CacheTool
    {
        private static CacheTool _instance;
        private MainWindowViewModel MainVM { get; set; }

        private CacheTool()
        {
        }
        public static CacheTool Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while no instance exists yet.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new CacheTool();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// The first call creates the view model and later calls return it, so every SwitchView
        /// call reaches the window's DataContext.
        /// </summary>
        public static MainWindowViewModel GetMainWindowViewModel()
        {
            if (Instance.MainVM==null)
            {
                Instance.MainVM = new MainWindowViewModel();
            }
            return Instance.MainVM;
        }
        static object _lockInit = new object();
    }
}
