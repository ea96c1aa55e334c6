// Stand-in for the Windows Phone 7 platform (Silverlight's System.Windows.Application): the
// application that was made last is Current, and its RootVisual is whatever the host sets.
namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public object RootVisual { get; set; }

        public Application()
        {
            Current = this;
        }
    }
}
