using System;

namespace Utilities.Dispose
{
    /// <summary>
    /// Base of the disposable classes: Dispose() runs the virtual Dispose(true), which the
    /// derived classes override to release what they hold and then call the base.
    /// </summary>
    [Serializable]
    public abstract class ResourceDispose : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
