/*
 * Checks that Format drops spaces, tabs and dashes, then joins what is left in groups of five with
 * dashes, keeping case and punctuation. Input made only of separators gives an empty string.
 */
using BrataVia.Library;
using Xunit;

namespace Parts.Tests
{
    public class CodeFormatterTests
    {
        [Fact]
        public void RegroupsCodesInFivesDroppingWhitespaceAndDashes()
        {
            Assert.Equal("abcde-fghij-kl", CodeFormatter.Format("abcde fghij-kl"));
            Assert.Equal("ABCDE-FGHIJ", CodeFormatter.Format(" AB-CDE\tFGHIJ- "));
            Assert.Equal("a.b,c-d", CodeFormatter.Format("a.b,cd"));
            Assert.Equal("", CodeFormatter.Format(" - "));
        }
    }
}
