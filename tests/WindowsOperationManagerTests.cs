/*
 * Checks that WindowsOperationManager turns each public request into an event on its
 * IWindowHandler side and returns whatever the subscriber writes back into the event arguments. It
 * also checks that requests fall back to fixed empty answers when nothing subscribes, and that
 * each handler report becomes one of the manager's own public events. The three facts share no
 * state; each builds a fresh manager and its own model object.
 */
namespace WOP.Tests
{
    using System.Collections.Generic;
    using Xunit;

    /// <summary>
    /// Drives a WindowsOperationManager through its IWindowHandler side, the way
    /// OpenWindowsBehavior subscribes to it.
    /// </summary>
    public class WindowsOperationManagerTests
    {
        /// <summary>
        /// With nothing subscribed, each call must fall back to its default answer rather than
        /// fail.
        /// </summary>
        [Fact]
        public void WithoutHandlerEveryRequestGivesItsEmptyAnswer()
        {
            IWindowOperationManager manager = new WindowsOperationManager();
            string key;
            int index;

            Assert.Equal(-1, manager.Show("Edit"));
            Assert.Null(manager.ShowDialog("Edit", new object()));
            Assert.False(manager.IsOpen("Edit"));
            Assert.Equal(0, manager.GetCount("Edit"));
            Assert.Null(manager.GetDataContext("Edit", 0));
            Assert.False(manager.FindWindowKeyAndIndex(42, out key, out index));
        }

        [Fact]
        public void RequestsReachTheHandlerAndReturnWhatItWrites()
        {
            WindowsOperationManager manager = new WindowsOperationManager();
            // The same object seen from the handler side; the manager's public calls below raise
            // these request events.
            IWindowHandler handler = manager;
            object model = new object();
            List<string> asked = new List<string>();
            handler.ShowRequest += (s, e) =>
            {
                asked.Add("show " + e.Key + " " + (e.DataContext == model));
                // manager.Show returns this written Index, so the call below yields 2 as the
                // opened window's index.
                e.Index = 2;
            };
            handler.ShowDialogRequest += (s, e) =>
            {
                asked.Add("dialog " + e.Key + " " + (e.DataContext == model));
                // ShowDialog hands back this Result, which is why the dialog call below gives
                // true.
                e.Result = true;
            };
            // Close called without an index arrives here with Index -1, as the expected list at
            // the end shows.
            handler.CloseRequest += (s, e) => asked.Add("close " + e.Key + " " + e.Index);
            handler.IsOpenRequest += (s, e) => e.IsOpen = e.Key == "Note" && e.Index == 1;
            handler.CountRequest += (s, e) => e.Count = e.Key == "Note" ? 3 : 0;
            // Only index 1 maps to the model, so GetDataContext("Note", 1) must return that very
            // instance.
            handler.DataContextRequest += (s, e) => e.DataContext = e.Index == 1 ? model : null;
            handler.KeyAndIndexRequest += (s, e) =>
            {
                // FindWindowKeyAndIndex answers true only when a key is written: hashcode 7 yields
                // "Note" and true, while 8 yields null and false even though Index is still set to
                // 1.
                e.Key = e.Hashcode == 7 ? "Note" : null;
                e.Index = 1;
            };
            string key;
            int index;

            Assert.Equal(2, manager.Show("Note", model));
            Assert.True(manager.ShowDialog("Edit", model));
            manager.Close("Note");
            manager.Close("Note", 1);
            Assert.True(manager.IsOpen("Note", 1));
            Assert.False(manager.IsOpen("Note", 0));
            Assert.Equal(3, manager.GetCount("Note"));
            Assert.Same(model, manager.GetDataContext("Note", 1));
            Assert.True(manager.FindWindowKeyAndIndex(7, out key, out index));
            Assert.Equal("Note", key);
            Assert.Equal(1, index);
            Assert.False(manager.FindWindowKeyAndIndex(8, out key, out index));
            // Only Show, ShowDialog and Close record anything, and the list proves they reached
            // the handler once each, in call order.
            Assert.Equal(new[] { "show Note True", "dialog Edit True", "close Note -1", "close Note 1" }, asked);
        }

        [Fact]
        public void ReportsAreRaisedWithTheirKeyIndexResultAndDataContext()
        {
            WindowsOperationManager manager = new WindowsOperationManager();
            IWindowHandler handler = manager;
            object model = new object();
            KeyIndexEventArgs shown = null;
            WindowCloseEventArgs closed = null;
            KeyIndexDataContextEventArgs posted = null;
            manager.Shown += (s, e) => shown = e;
            manager.Closed += (s, e) => closed = e;
            manager.Post += (s, e) => posted = e;

            handler.ReportShown("Note", 1);
            // Index -1 and the false result must reach the Closed subscriber unchanged, together
            // with the same data context.
            handler.ReportClosed("Edit", -1, false, model);
            handler.ReportPost("Note", 2, model);

            Assert.Equal("Note", shown.Key);
            Assert.Equal(1, shown.Index);
            Assert.Equal("Edit", closed.Key);
            Assert.Equal(-1, closed.Index);
            Assert.False(closed.Result);
            Assert.Same(model, closed.DataContext);
            Assert.Equal("Note", posted.Key);
            Assert.Equal(2, posted.Index);
            Assert.Same(model, posted.DataContext);
        }
    }
}
