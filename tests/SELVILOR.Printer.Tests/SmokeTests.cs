using Xunit;

namespace SELVILOR.Printer.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void StartsAndSignsIn()
        {
            Harness.Reset();
            var main = Harness.ShowMain();
            var status = Harness.Field<System.Windows.Forms.ToolStripStatusLabel>(main, "sbStatus");
            Assert.True(Harness.WaitFor(() => Ui.Get(() => status.Text) == "Status: OK.  User and Product selected."), Ui.Get(() => status.Text));
            Assert.Equal("Allania Fax", Ui.Get(() => main.Text));
        }
    }
}
