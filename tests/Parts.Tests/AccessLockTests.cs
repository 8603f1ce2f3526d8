using System.Threading;
using System.Threading.Tasks;
using Storage;
using Xunit;

namespace Parts.Tests
{
    public class AccessLockTests
    {
        [Fact]
        public void InWriteAsyncReleasesTheWriteLockWhenTheCallbackResumesOnAnotherThread()
        {
            using (var accessLock = new AccessLock())
            {
                Task.Run(() => accessLock.InWriteAsync(() => Task.Factory.StartNew(() => Thread.Sleep(50), TaskCreationOptions.LongRunning)))
                    .GetAwaiter().GetResult();

                Assert.True(Task.Run(() => accessLock.InWrite(() => true)).Wait(5000));
            }
        }
    }
}
