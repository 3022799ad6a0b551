/*
 * Tests that constructing a CommandFilter with a mocked DTE and text view reads the FormatWhenSave
 * option from the TPlatform/IDE properties and registers the filter with the view. It also tests
 * that QueryStatus on the filter returns whatever the next command target in the chain returns.
 */
using System;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Moq;
using Xunit;

namespace VALRELIO.Studio.VSExtension.MEF.Tests
{
    public class CommandFilterTests
    {
        [Fact]
        public void ReadsTheOptionJoinsTheChainAndHandsQueryStatusOn()
        {
            var dte = new Mock<DTE>();
            dte.Setup(d => d.get_Properties("TPlatform", "IDE").Item("FormatWhenSave").Value).Returns(false);
            var next = new Mock<IOleCommandTarget>();
            var nextTarget = next.Object;
            var view = new Mock<IVsTextView>();
            // The out argument makes the mocked view hand back next.Object as the next target, so
            // the filter's QueryStatus can reach it.
            view.Setup(v => v.AddCommandFilter(It.IsAny<IOleCommandTarget>(), out nextTarget));
            var group = Guid.NewGuid();
            var commands = new OLECMD[1];
            // 7 lets the final assertion tell the next target's result apart from a default value.
            next.Setup(n => n.QueryStatus(ref group, 1, commands, IntPtr.Zero)).Returns(7);

            var filter = new CommandFilter(view.Object, dte.Object);

            // VerifyAll fails unless the constructor read the FormatWhenSave value set up above.
            dte.VerifyAll();
            view.Verify(v => v.AddCommandFilter(filter, out nextTarget));
            Assert.Equal(7, filter.QueryStatus(ref group, 1, commands, IntPtr.Zero));
        }
    }
}
