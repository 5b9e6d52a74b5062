namespace WOP
{
    using System;

    /// <summary>
    /// Immutable bundle of the manager, window key, instance index and data context, handed to a
    /// window action so it can act on one specific window instance without holding a view
    /// reference.
    /// </summary>
    public sealed class ActionParameters : IActionParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionParameters" /> class.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="key">The key.</param>
        /// <param name="index">The index.</param>
        /// <param name="dataContext">The data context.</param>
        public ActionParameters(IWindowOperationManager manager, string key, int index, object dataContext)
        {
            // Values are stored as given; none are checked, so a null manager, key or data context
            // is only caught by whatever later uses them.
            this.Manager = manager;
            this.Key = key;
            this.Index = index;
            this.DataContext = dataContext;
        }

        /// <summary>
        /// Gets the manager.
        /// </summary>
        public IWindowOperationManager Manager { get; private set; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Gets the data context.
        /// </summary>
        public object DataContext { get; private set; }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string Key { get; private set; }
    }
}
