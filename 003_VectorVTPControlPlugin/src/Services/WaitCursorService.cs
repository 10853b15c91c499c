namespace Vector.VTP.ControlPlugin.Services
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Shows the wait cursor for as long as an instance lives: create it in a using block around a
    /// blocking device call. Disposing restores the cursor that was shown before, so nested
    /// instances keep the wait cursor until the outermost one ends.
    /// </summary>
    public class WaitCursorService : IDisposable
    {
        /// <summary>
        /// The override cursor that was set before this instance.
        /// </summary>
        private readonly Cursor mPreviousCursor;

        private bool mDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitCursorService"/> class and shows the wait cursor.
        /// </summary>
        public WaitCursorService()
        {
            mPreviousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        /// <summary>
        /// Restores the previous cursor.
        /// </summary>
        public void Dispose()
        {
            if (mDisposed) { return; }

            Mouse.OverrideCursor = mPreviousCursor;
            mDisposed = true;
        }
    }
}
