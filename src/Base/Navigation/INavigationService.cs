/*
 * Contract for going to a page or back, and for watching or cancelling each navigation.
 */
using System;
using System.Windows.Navigation;

namespace BrideTia.WP7.Toolkit.Base.Navigation
{
    public interface INavigationService
    {
        event NavigatingCancelEventHandler Navigating;

        void NavigateTo(Uri pageUri);

        void GoBack();
    }
}
