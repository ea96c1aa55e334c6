namespace BrideTia.WP7.Toolkit.Persist
{
    public class IcSmartPersistSettings
    {
        /// <summary>
        /// Prefix of each list's folder in isolated storage and of its app state key.
        /// </summary>
        public string AppStatePrefix { get; set; }

        /// <summary>
        /// The retry limit for a failed isolated storage access.
        /// </summary>
        public int MaxAttemptsToAccessISF { get; set; }

        public IcSmartPersistSettings()
        {
            AppStatePrefix = "IcSmartPersist_";
            MaxAttemptsToAccessISF = 3;
        }
    }
}
