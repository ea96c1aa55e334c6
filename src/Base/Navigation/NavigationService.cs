/*
 * Wraps the application's root PhoneApplicationFrame so callers can navigate forward or back
 * without touching the frame, and re-raises the frame's Navigating event as its own. The frame is
 * looked up lazily on first use, and until the root visual is a PhoneApplicationFrame, navigation
 * calls do nothing.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Navigation;

namespace BrideTia.WP7.Toolkit.Base.Navigation
{
    public class NavigationService : INavigationService
    {
        private PhoneApplicationFrame _mainFrame;

        public event NavigatingCancelEventHandler Navigating;

        public void NavigateTo(Uri pageUri)
        {
            if (EnsureMainFrame())
            {
                _mainFrame.Navigate(pageUri);
            }
        }

        public void GoBack()
        {
            if (EnsureMainFrame() && _mainFrame.CanGoBack)
            {
                _mainFrame.GoBack();
            }
        }

        private bool EnsureMainFrame()
        {
            if (_mainFrame != null)
            {
                return true;
            }

            // The forwarding handler below is attached only on the call that first finds the
            // frame, because later calls return early above.
            _mainFrame = Application.Current.RootVisual as PhoneApplicationFrame;

            if (_mainFrame != null)
            {
                _mainFrame.Navigating += (s, e) =>
                {
                    if (Navigating != null)
                    {
                        Navigating(s, e);
                    }
                };
                return true;
            }
            return false;
        }
    }
}
