/*
 * Checks that InWriteAsync gives up the write lock even when the callback's task finishes on a
 * thread other than the one that took the lock.
 */
using System.Threading;
using System.Threading.Tasks;
using Storage;
using Xunit;

namespace Parts.Tests
{
    public class AccessLockTests
    {
        [Fact]
        public async Task InWriteAsyncReleasesTheWriteLockWhenTheCallbackResumesOnAnotherThread()
        {
            using (var accessLock = new AccessLock())
            {
                // LongRunning runs the sleep on a thread of its own. Afterwards, an InWrite from
                // another pool thread returning true shows that the lock was freed.
                await Task.Run(() => accessLock.InWriteAsync(() => Task.Factory.StartNew(() => Thread.Sleep(50), TaskCreationOptions.LongRunning)));

                Assert.True(await Task.Run(() => accessLock.InWrite(() => true)));
            }
        }
    }
}
