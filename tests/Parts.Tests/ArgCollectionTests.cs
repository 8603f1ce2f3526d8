/*
 * Checks ArgCollection lookups: a switch must match the whole argument but ignores case, a
 * parameter's value is the next argument, the first occurrence wins, and a trailing or absent name
 * gives null.
 */
using RocketHelpers;
using Xunit;

namespace Parts.Tests
{
    public class ArgCollectionTests
    {
        [Fact]
        public void FindsSwitchesAndParametersIgnoringCase()
        {
            var args = new ArgCollection(new[] { "/Test:Crash", "-name", "value", "-name", "later", "-last" });

            Assert.True(args.HasSwitch("/test:crash"));
            Assert.False(args.HasSwitch("/test"));
            Assert.Equal("value", args.TryGetParameter("-NAME"));
            Assert.Null(args.TryGetParameter("-last"));
            Assert.Null(args.TryGetParameter("-missing"));
        }
    }
}
