namespace WOP
{
    using System;

    /// <summary>
    /// Lets application logic drive windows by key and instance index, so view models never
    /// reference view types directly.
    /// </summary>
    public interface IWindowOperationManager
    {
        /// <summary>
        /// Occurs when [shown].
        /// </summary>
        event EventHandler<KeyIndexEventArgs> Shown;

        /// <summary>
        /// Occurs when [closed].
        /// </summary>
        event EventHandler<WindowCloseEventArgs> Closed;

        /// <summary>
        /// Occurs when [post].
        /// </summary>
        event EventHandler<KeyIndexDataContextEventArgs> Post;

		/// <summary>
		/// Shows the window that is bond to the key..
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The index of the shown window.</returns>
		int Show(string key);
        
		/// <summary>
        /// Shows the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="dataContext">The data context.</param>
        /// <returns>The index of the shown window.</returns>
        int Show(string key, object dataContext);

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        bool? ShowDialog(string key);

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="dataContext">The data context.</param>
        /// <returns></returns>
        bool? ShowDialog(string key, object dataContext);

		/// <summary>
		/// Closes the window that is bond to the key.
		/// </summary>
		/// <param name="key">The key.</param>
		void Close(string key);

		/// <summary>
		/// Closes the specified key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="index">The index.</param>
		void Close(string key, int index);

        /// <summary>
        /// True if any window bound to the key is open.
        /// </summary>
        bool IsOpen(string key);

        /// <summary>
        /// True only for the instance at the given index under the key.
        /// </summary>
        bool IsOpen(string key, int index);

        /// <summary>
        /// Number of windows currently tracked for the key.
        /// </summary>
        int GetCount(string key);

        /// <summary>
        /// Data context of a window bound to the key, without naming an instance.
        /// </summary>
        object GetDataContext(string key);

        object GetDataContext(string key, int index);

        /// <summary>
        /// Reverse lookup from a window's hash code to its key and index; returns false when no
        /// window matches, and the out values should then not be relied on.
        /// </summary>
        bool FindWindowKeyAndIndex(int hashcode, out string key, out int index);
    }
}
