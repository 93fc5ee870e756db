/*
 * Checks the ExceptionToDetailsString extension on the three-level chain that Chain builds. One
 * test pins the exact messages-only layout. The other checks that full details embed each level's
 * ToString text, indented per level, and that a heading is placed in front.
 */
using System;
using Iris.DalroTo;
using Xunit;

namespace NetFrameworkChecker.Tests
{
    public class ExceptionToDetailsHelperTests
    {
        private static readonly string NL = Environment.NewLine;

        private static Exception Chain()
        {
            return new Exception("outer", new InvalidOperationException("middle", new ArgumentException("inner")));
        }

        [Fact]
        public void MessagesOnlyListEachLevelIndentedUnderTheHeading()
        {
            // Each inner level adds two spaces of indent, so Level 2 lines start with four. The
            // heading comes from formatting "Heading {0}" with 7 and is followed by a blank line.
            string expected = "Heading 7" + NL + NL
                + "Exception: System.Exception" + NL + NL + "outer" + NL + NL
                + "Inner Exception [Level 1]" + NL
                + "  Exception: System.InvalidOperationException" + NL + NL + "  middle" + NL + NL
                + "Inner Exception [Level 2]" + NL
                + "    Exception: System.ArgumentException" + NL + NL + "    inner" + NL + NL;

            Assert.Equal(expected, Chain().ExceptionToDetailsString(true, "Heading {0}", 7));
        }

        [Fact]
        public void FullDetailsUseEachExceptionsToString()
        {
            Exception ex = Chain();
            string details = ex.ExceptionToDetailsString();

            Assert.Equal(details, ex.ExceptionToDetailsString(false));
            // A heading is followed by two newlines before the details. Calling with no flag gives
            // the same text as passing false.
            Assert.Equal("Heading" + NL + NL + details, ex.ExceptionToDetailsString("Heading"));
            Assert.StartsWith("Exception: System.Exception" + NL + NL + ex, details);
            Assert.Contains("  " + ex.InnerException, details);
            Assert.Contains("    " + ex.InnerException.InnerException, details);
        }
    }
}
