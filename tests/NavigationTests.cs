/*
 * Checks that NavigationService drives the frame that is the current application's RootVisual and
 * passes the frame's Navigating event on to its own handlers. It also checks that nothing moves on
 * an empty back stack or a cancelled navigation.
 */
using BrideTia.WP7.Toolkit.Base.Navigation;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using Xunit;

namespace BrideTia.WP7.Toolkit.Tests
{
    public class NavigationTests
    {
        private readonly Uri _main = new Uri("/MainPage.xaml", UriKind.Relative);
        private readonly Uri _details = new Uri("/DetailsPage.xaml", UriKind.Relative);

        [Fact]
        public void NavigatesTheRootFrameFoundAfterTheServiceIsMade()
        {
            // The service and the application exist before any frame does, and this NavigateTo is
            // expected not to throw. The frame that is set as RootVisual later is still the one
            // the service drives.
            INavigationService service = new NavigationService();
            var app = new Application();
            service.NavigateTo(_details);

            var frame = new PhoneApplicationFrame();
            app.RootVisual = frame;
            Uri navigating = null;
            service.Navigating += (s, e) => navigating = e.Uri;
            service.NavigateTo(_main);
            service.NavigateTo(_details);

            Assert.Equal(_details, frame.CurrentSource);
            // The last Navigating event seen carries the target of the last NavigateTo.
            Assert.Equal(_details, navigating);
            service.GoBack();
            Assert.Equal(_main, frame.CurrentSource);
        }

        [Fact]
        public void EmptyBackStackAndCancelledNavigationStayPut()
        {
            var frame = new PhoneApplicationFrame();
            new Application { RootVisual = frame };
            INavigationService service = new NavigationService();

            // The frame throws on GoBack when its back stack is empty, so the service is expected
            // to check first and do nothing.
            service.GoBack();
            service.NavigateTo(_main);
            // A handler added on the service cancels the frame's navigation, so the frame stays on
            // the main page.
            service.Navigating += (s, e) => e.Cancel = true;
            service.NavigateTo(_details);

            Assert.Equal(_main, frame.CurrentSource);
        }
    }
}
