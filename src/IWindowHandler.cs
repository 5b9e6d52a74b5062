using System;

namespace WOP
{
    /// <summary>
    /// The public interface to access the behavior
    /// </summary>
    public interface IWindowHandler
    {
        /// <summary>
        /// Occurs when [show request].
        /// </summary>
        event EventHandler<ShowOperationEventArgs> ShowRequest;

        /// <summary>
        /// Occurs when [show dialog request].
        /// </summary>
        event EventHandler<ShowOperationEventArgs> ShowDialogRequest;

        /// <summary>
        /// Occurs when [close request].
        /// </summary>
        event EventHandler<KeyIndexEventArgs> CloseRequest;

        /// <summary>
        /// Occurs when [is open request].
        /// </summary>
        event EventHandler<IsOpenEventArgs> IsOpenRequest;

        /// <summary>
        /// Occurs when [count request].
        /// </summary>
        event EventHandler<CountRequestEventArgs> CountRequest;

        /// <summary>
        /// Occurs when [data context request].
        /// </summary>
        event EventHandler<DataContextRequestEventArgs> DataContextRequest;

        /// <summary>
        /// Occurs when [key and index request].
        /// </summary>
        event EventHandler<WindowByHashCodeEvntArgs> KeyAndIndexRequest;

        /// <summary>
        /// Reports the shown.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="index">The index.</param>
        void ReportShown(string key, int index);

        /// <summary>
        /// Reports the closed.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="index">The index.</param>
        /// <param name="result">The result.</param>
        /// <param name="dataContext">The data context.</param>
        void ReportClosed(string key, int index, bool? result, object dataContext);

        /// <summary>
        /// Reports the post.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="index">The index.</param>
        /// <param name="dataContext">The data context.</param>
        void ReportPost(string key, int index, object dataContext);
    }
}
