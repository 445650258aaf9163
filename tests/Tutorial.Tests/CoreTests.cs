/*
 * Checks Core's protected parameter parser. A key H or t followed by a colon and a number sets
 * that target's window handle, while a bare key or an empty string leaves the handles as they
 * were.
 */
using System;
using Tutorial.Tutorial;
using Xunit;

namespace Tutorial.Tests
{
    /// <summary>
    /// Derives from Core to reach its protected argument parser.
    /// </summary>
    public class CoreTests : Core
    {
        [Fact]
        public void ParseParamFlagSetsHandlesForEitherCaseAndIgnoresShortKey()
        {
            ParseParamFlag("H:123");
            ParseParamFlag("t:456");
            ParseParamFlag("H");
            ParseParamFlag("");

            Assert.Equal((IntPtr)123, GetHwnd((int)Targets.Madori));
            Assert.Equal((IntPtr)456, GetHwnd((int)Targets.ThreeD));
            Assert.Equal(IntPtr.Zero, GetHwnd((int)Targets.Menu));
        }
    }
}
