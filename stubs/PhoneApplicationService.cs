// Stand-in for the Windows Phone 7 platform (Microsoft.Phone.Shell.PhoneApplicationService): the
// service that was made last is Current, and its State lives in memory for the process.
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }

        public IDictionary<string, object> State { get; private set; }

        public PhoneApplicationService()
        {
            State = new Dictionary<string, object>();
            Current = this;
        }
    }
}
