using System;
using System.IO;
using Host;
using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void BootBuildsTheBootScene()
        {
            GameHost host = GameHost.Boot(Path.Combine(Path.GetTempPath(), "dictator-tests", Guid.NewGuid().ToString("N")), 1, 1280, 720);
            Assert.Contains("Main Camera", host.Execute("screen"));
        }
    }
}
