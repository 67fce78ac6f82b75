namespace RalraLin.Views
{
    using Bentley.MstnPlatformNET.WPF;
    using RalraLin.ViewModels;
    using System.Windows;
    using System.Windows.Interop;

    public partial class MainWindowView : Window
    {
        #region Private Fields

        /// <summary>
        /// Single open instance; a non-null value makes OpenWindow a no-op, and OnClosed clears it
        /// so the window can be opened again.
        /// </summary>
        private static MainWindowView s_window;
        private Bentley.MstnPlatformNET.WPF.WPFInteropHelper m_wndHelper;
        #endregion Private Fields

        #region Public Constructors

        public MainWindowView()
        {
            InitializeComponent();
            m_wndHelper = new Bentley.MstnPlatformNET.WPF.WPFInteropHelper(this);
            // Docks the window into the host application under the key "RalraLinWindow".
            m_wndHelper.Attach(RalraLinApp.Instance, true, "RalraLinWindow");
        }

        #endregion Public Constructors

        #region Public Methods

        public static void OpenWindow(string unparsed)
        {
            if (s_window == null)
            {
                // The disclaimer is modal and shown only when no window is open, so reopening an
                // open window does not show it again.
                System.Windows.Forms.MessageBox.Show("Disclaimer! \n Warning: Make sure you have a backup of files before running this application. Changing the model settings could affect size of existing elements and could cause compatibility issues. \n \n THIS IS A USE AT YOUR OWN RISK APPLICATION! \n \n By using this application you are accepting all liability!");
                s_window = new MainWindowView();
                var hwnd = new WindowInteropHelper(s_window);
                // Read before Show, so Handle is whatever the helper returns for a window not yet
                // shown.
                var wnd = hwnd.Handle;
                ((MainWindowViewModel)s_window.DataContext).hWnd = wnd;
                s_window.Show();
            }
        }

        public static void CloseWindow(string unparsed)
        {
            if (s_window != null)
                s_window.Close();
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            // Detach before Dispose, then clear the static so the next OpenWindow builds a fresh
            // window.
            m_wndHelper.Detach();
            m_wndHelper.Dispose();
            s_window = null;
        }

        #endregion Protected Methods
    }
}
