/*
 * Paints the editor's GL view once and checks for a white background near the top-left corner. It
 * also looks for the black centre cross, allowing one pixel either side of the middle column and
 * row. The row check samples 50 pixels right of centre, on the horizontal arm.
 */
using System.Drawing;
using System.Linq;
using Xunit;

namespace AnimationEditor.Tests
{
    public class ViewTests
    {
        [Fact]
        public void ViewPaintsWhiteWithTheCentreCross()
        {
            using (AnimationEditor editor = new AnimationEditor())
            {
                OpenGLBase view = Ui.All<OpenGLBase>(editor).Single();
                Bitmap shot = Ui.Paint(view);
                Assert.Equal(Color.White.ToArgb(), shot.GetPixel(10, 10).ToArgb());
                Assert.Contains(Color.Black.ToArgb(), Enumerable.Range(view.Width / 2 - 1, 3).Select(x => shot.GetPixel(x, 10).ToArgb()));
                Assert.Contains(Color.Black.ToArgb(), Enumerable.Range(view.Height / 2 - 1, 3).Select(y => shot.GetPixel(view.Width / 2 + 50, y).ToArgb()));
            }
        }
    }
}
