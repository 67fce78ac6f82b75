/*
 * Keeps at most one main window open through a static reference. OpenWindow shows a disclaimer,
 * builds the window, gives its handle to the view model and shows it, while CloseWindow closes it
 * if one exists. The constructor ties the window to the host application through an interop
 * helper. OnClosed releases that helper and clears the static reference, so a later OpenWindow can
 * create a new window.
 */
using System;
using RalraLin.ViewModels;
using System.Windows;
using System.Windows.Interop;
using Bentley.MstnPlatformNET.WPF;
using System.Windows.Forms;

namespace RalraLin.Views
{
    /// <summary>
    /// Interaction logic for MainWindowView.xaml
    /// </summary>
    public partial class MainWindowView : Window
    {
        //
        // static variables
        //
        static MainWindowView s_window;

        //
        // static functions
        //

        // opens window
        public static void OpenWindow(string unparsed)
        {
            // A second open request while the window exists does nothing, not even the disclaimer.
            if (null == s_window)
            {
                System.Windows.Forms.MessageBox.Show("Disclaimer! \n Warning: Make sure you have a backup of files before running this application. Changing the model settings could affect size of existing elements and could cause compatibility issues. \n \n THIS IS A USE AT YOUR OWN RISK APPLICATION! \n \n By using this application you are accepting all liability!");
                s_window = new MainWindowView();
                WindowInteropHelper wnd = new WindowInteropHelper(s_window);
                IntPtr hWnd = wnd.Handle;
                ((MainWindowViewModel)s_window.DataContext).hWnd = hWnd;
                s_window.Show();
            }            
        }

        // closes window
        public static void CloseWindow(string unparsed)
        {       
            if (null != s_window)
            {
                s_window.Close();
            }
        }

        //
        // instance variables
        //
        private WPFInteropHelper m_wndHelper;

        //
        // constructor
        //
        public MainWindowView()
        {
            InitializeComponent();
            m_wndHelper = new WPFInteropHelper(this);

            // Attach will make sure that we get closed when the application shuts down:
            m_wndHelper.Attach(RalraLinApp.Instance, true, "RalraLinWindow");
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            // Detach comes before Dispose, so the helper is unlinked from the host before it is
            // released.
            m_wndHelper.Detach();
            m_wndHelper.Dispose();

            s_window = null;
        }
    }
}
