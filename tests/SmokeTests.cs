using Symenex.IQ.Build;
using Xunit;

namespace Symenex.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void HashIsStable()
        {
            Assert.Equal("a".GetHashCode64(), "a".GetHashCode64());
        }
    }
}
