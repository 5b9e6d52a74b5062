namespace WOP
{
    /// <summary>
    /// The public interface to access this class.
    /// </summary>
    public interface IActionParameters
    {
        /// <summary>
        /// Gets the window operation manager.
        /// </summary>
        IWindowOperationManager Manager { get; }

        /// <summary>
        /// Gets the data context.
        /// </summary>
        object DataContext { get; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Gets the key.
        /// </summary>
        string Key { get; }
    }
}
