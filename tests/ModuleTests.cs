/*
 * Exercises module picking and drawing through the editor's own forms, with no real mouse. Pick
 * and Drag fill in ImageDisplayer by setting its single ListBox and calling its PictureBox's
 * protected mouse handlers through Ui.Call. The editor's OpenGL view is then painted into a
 * bitmap, and single pixels near its bottom-left are checked for the module's colours.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AnimationEditor.Tests
{
    public class ModuleTests
    {
        /// <summary>Chooses the image in ImageDisplayer, drags a region on it and presses 确定.</summary>
        static Func<Form, bool> Pick(string image, Point from, Point to)
        {
            return f =>
            {
                if (!(f is ImageDisplayer)) return false;
                Ui.All<ListBox>(f).Single().SelectedItem = image;
                Drag(f, from, to);
                Ui.Button(f, "确定").PerformClick();
                return true;
            };
        }

        /// <summary>
        /// This sends a left press at from and one move to to, but no release, so the region must
        /// already be set by the move alone.
        /// </summary>
        static void Drag(Form f, Point from, Point to)
        {
            PictureBox picture = Ui.All<PictureBox>(f).Single();
            Ui.Call(picture, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            Ui.Call(picture, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
        }

        [Fact]
        public void AddedModuleShowsTheDraggedRegionAtTheBottomLeftInItsOwnColours()
        {
            using (new WorkFolder())
            using (AnimationEditor editor = new AnimationEditor())
            {
                XAnimation animation = new XAnimation("walk");
                XAction action = new XAction();
                animation.add("step", action);
                action.add("f1", new XFrame());
                editor.animation = animation;
                editor.initAll();
                OpenGLBase view = Ui.All<OpenGLBase>(editor).Single();
                Ui.Paint(view);

                // A right-click on the empty view opens the menu for this frame.
                Ui.Call(view, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 300, 100, 0));
                // The region x 8 to 16, y 0 to 8 is the right half of rb, which is 16 by 8. The
                // checks expect it blue at the bottom-left, 8 pixels wide and high, so x 12 and
                // the row 12 above the bottom stay white.
                Ui.Click(editor, "添加ModuleToolStripMenuItem_Click", Pick("rb", new Point(8, 0), new Point(16, 8)));

                Bitmap shot = Ui.Paint(view);
                Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(3, view.Height - 4).ToArgb());
                Assert.Equal(Color.White.ToArgb(), shot.GetPixel(12, view.Height - 4).ToArgb());
                Assert.Equal(Color.White.ToArgb(), shot.GetPixel(3, view.Height - 12).ToArgb());

                // The transparent right half of an image leaves the view behind it.
                using (Bitmap image = new Bitmap(8, 8))
                {
                    // A new Bitmap starts fully transparent, so only the left 4 columns become
                    // red.
                    using (Graphics g = Graphics.FromImage(image))
                        g.FillRectangle(Brushes.Red, 0, 0, 4, 8);
                    image.Save("Image/half.png");
                }
                XModule half = new XModule();
                // The module is placed from x 20. That puts x 21 on its red half and x 26 (past
                // 24) on its transparent half.
                half.init("Image/half.png", 20, 0, 0, 0, 8, 8);
                action.frames["f1"].add(half);
                shot = Ui.Paint(view);
                Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(21, view.Height - 4).ToArgb());
                Assert.Equal(Color.White.ToArgb(), shot.GetPixel(26, view.Height - 4).ToArgb());
            }
        }

        [Fact]
        public void ImageDisplayerNeedsAnImageAndKeepsTheRegionInsideIt()
        {
            using (new WorkFolder())
            using (ImageDisplayer displayer = new ImageDisplayer())
            {
                displayer.Show();
                Ui.Button(displayer, "确定").PerformClick();
                // With no image chosen, 确定 leaves DialogResult at None.
                Assert.Equal(DialogResult.None, displayer.DialogResult);

                Ui.All<ListBox>(displayer).Single().SelectedItem = "rb";
                Assert.Equal("rb", displayer.ImageName);
                Assert.Equal(new Rectangle(0, 0, 16, 8), displayer.FrameRect);

                // Choosing rb first selected all of it. A drag from (12,6) to (30,-5) is clamped
                // to the 16 by 8 image, so x runs 12 to 16 and y runs 0 to 6, giving (12,0,4,6).
                Drag(displayer, new Point(12, 6), new Point(30, -5));
                Assert.Equal(new Rectangle(12, 0, 4, 6), displayer.FrameRect);
            }
        }
    }
}
