/*
 * Sends a real ping to the loopback address and waits up to ten seconds for Pinger's completion
 * callback, then checks that the reply succeeded and that the pinged address comes back as
 * UserState.
 */
using System.Net.NetworkInformation;
using System.Threading;
using Pritara.SimpleHostMonitor.Desktop;
using Xunit;

namespace SimpleHostMonitor.Tests
{
    public class PingerTests
    {
        [Fact]
        public void PingOfLoopbackCompletesWithTheAddressAsUserState()
        {
            PingCompletedEventArgs result = null;
            using (var done = new ManualResetEvent(false))
            {
                Pinger.Ping("127.0.0.1", (sender, e) => { result = e; done.Set(); });

                Assert.True(done.WaitOne(10000));
            }

            Assert.Null(result.Error);
            Assert.Equal("127.0.0.1", result.UserState);
            Assert.Equal(IPStatus.Success, result.Reply.Status);
        }
    }
}
