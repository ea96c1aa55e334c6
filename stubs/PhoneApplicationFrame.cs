// Stand-in for the Windows Phone 7 platform (Microsoft.Phone.Controls.PhoneApplicationFrame and
// System.Windows.Navigation's Navigating event): keeps the current page and a back stack, and a
// navigation that a Navigating handler cancels does not move.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Navigation;

namespace System.Windows.Navigation
{
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public Uri Uri { get; private set; }

        public NavigatingCancelEventArgs(Uri uri)
        {
            Uri = uri;
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame
    {
        private readonly Stack<Uri> _backStack = new Stack<Uri>();

        public event NavigatingCancelEventHandler Navigating;

        public Uri CurrentSource { get; private set; }

        public bool CanGoBack
        {
            get { return _backStack.Count > 0; }
        }

        /// <summary>
        /// In this stub the navigation completes at once and sets CurrentSource before it returns,
        /// while the platform frame navigates asynchronously.
        /// </summary>
        public bool Navigate(Uri source)
        {
            if (IsCancelled(source))
                return false;

            if (CurrentSource != null)
                _backStack.Push(CurrentSource);
            CurrentSource = source;
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
                throw new InvalidOperationException("The back stack is empty.");

            if (!IsCancelled(_backStack.Peek()))
                CurrentSource = _backStack.Pop();
        }

        private bool IsCancelled(Uri uri)
        {
            var args = new NavigatingCancelEventArgs(uri);
            if (Navigating != null)
                Navigating(this, args);
            return args.Cancel;
        }
    }
}
