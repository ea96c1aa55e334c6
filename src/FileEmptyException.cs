using System;

namespace BrideTia.WP7.Toolkit
{
    /// <summary>
    /// Thrown when a list that is asked to hold objects is empty.
    /// </summary>
    public class FileEmptyException : Exception
    {
        public FileEmptyException()
            : base("The list is empty.")
        { }
    }
}
