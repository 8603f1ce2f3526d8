using System;

namespace Storage
{
    /// <summary>
    /// Base of the classes that release what they hold in Dispose(bool).
    /// </summary>
    internal abstract class Disposable : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);
    }
}
