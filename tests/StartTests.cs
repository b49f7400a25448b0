/*
 * Opens the MDI main window and checks its docking. The project tree's pane docks left at 130
 * pixels wide, starting under the lowest toolbar. The MDI client begins at the pane's right edge,
 * and a single AnimationEditor is the only child.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AnimationEditor.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartDocksTheProjectTreeLeftWithTheEditorBesideIt()
        {
            using (MDI mdi = new MDI())
            {
                mdi.Show();
                Control pane = Ui.All<TreeView>(mdi).Single().Parent;
                MdiClient client = Ui.All<MdiClient>(mdi).Single();
                Assert.Equal(DockStyle.Left, pane.Dock);
                Assert.Equal(130, pane.Width);
                Assert.Equal(Ui.All<ToolStrip>(mdi).Max(s => s.Bottom), pane.Top);
                Assert.Equal(pane.Right, client.Left);
                Assert.IsType<AnimationEditor>(mdi.MdiChildren.Single());
            }
        }
    }
}
