/*
 * Shows the wait cursor over the whole application for the lifetime of the object:
 * using (new BusyCursor()) { ... }. Dispose puts back the override cursor that was set before.
 */
using System;
using System.Windows.Input;

namespace WPF
{
    public sealed class BusyCursor : IDisposable
    {
        private readonly Cursor _previousCursor;
        private bool _disposed;

        public BusyCursor()
        {
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                Mouse.OverrideCursor = _previousCursor;
            }
        }
    }
}
