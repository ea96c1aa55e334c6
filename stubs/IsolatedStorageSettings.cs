// Stand-in for the Windows Phone 7 platform (System.IO.IsolatedStorage.IsolatedStorageSettings):
// the application's settings, kept in memory for the process.
using System.Collections.Generic;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private readonly Dictionary<string, object> _settings = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        public object this[string key]
        {
            get { return _settings[key]; }
            set { _settings[key] = value; }
        }

        public bool Contains(string key)
        {
            return _settings.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            _settings.Add(key, value);
        }
    }
}
