/*
 * Checks how XFrame passes presses and drags to a module it holds. In move mode, a press on the
 * module shifts it by the cursor's travel until the button is released. In rotate mode, the module
 * turns to the cursor's angle about its joint. Each test builds an AnimationEditor only to borrow
 * its single OpenGLBase view, which both the frame and the module take as ogb.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AnimationEditor.Tests
{
    /// <summary>
    /// Presses and drags in a frame, in the view's pixels counted up from the bottom, as the
    /// view hands them on.
    /// </summary>
    public class DragTests
    {
        static MouseEventArgs At(int x, int y)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        static XModule ModuleAt(AnimationEditor editor, XFrame frame, float x, float y)
        {
            frame.ogb = Ui.All<OpenGLBase>(editor).Single();
            XModule module = new XModule();
            module.ogb = frame.ogb;
            module.dest = new XPoint(x, y);
            // With dest (100, 50), the joint offset puts the joint at (120, 60). A press at (110,
            // 55) lands on this module and a press at (10, 10) misses it.
            module.width = 40; module.height = 20;
            module.jonitX = 20; module.jonitY = 10;
            frame.add(module);
            return module;
        }

        [Fact]
        public void MoveDragKeepsTheGrabPointUnderTheCursor()
        {
            using (AnimationEditor editor = new AnimationEditor())
            {
                XFrame frame = new XFrame();
                XModule module = ModuleAt(editor, frame, 100, 50);

                // A press that misses every module starts no drag, so the move leaves dest
                // unchanged.
                frame.OnMouseDown(frame, At(10, 10));
                frame.OnMouseMove(frame, At(60, 60));
                Assert.Equal(100, module.dest.x);

                // The grab point sits 10 right of and 5 above dest. After the cursor reaches (170,
                // 95), dest becomes (160, 90), keeping that offset.
                frame.OnMouseDown(frame, At(110, 55));
                frame.OnMouseMove(frame, At(160, 85));
                frame.OnMouseMove(frame, At(170, 95));
                Assert.Equal(160, module.dest.x);
                Assert.Equal(90, module.dest.y);

                // After release, further moves no longer drag the module.
                frame.OnMouseUp(frame, At(170, 95));
                frame.OnMouseMove(frame, At(300, 300));
                Assert.Equal(160, module.dest.x);
            }
        }

        [Fact]
        public void RotatingAMovedModuleFollowsTheCursorAroundItsJoint()
        {
            using (AnimationEditor editor = new AnimationEditor())
            {
                Ui.All<RadioButton>(editor).Single(r => r.Text == "旋转").Checked = true;
                XFrame frame = new XFrame();
                XModule module = ModuleAt(editor, frame, 100, 50);

                // Its joint stands at (120, 60).
                frame.OnMouseDown(frame, At(110, 55));
                Assert.True(module.opRoate);
                // Relative to the joint, (130, 70) is (10, 10), which is 45 degrees; (110, 70)
                // below is (-10, 10), which is 135 degrees.
                frame.OnMouseMove(frame, At(130, 70));
                Assert.Equal(45, module.rotation, 3);
                frame.OnMouseMove(frame, At(110, 70));
                Assert.Equal(135, module.rotation, 3);
                frame.OnMouseMove(frame, At(120, 90));
                Assert.Equal(135, module.rotation, 3);

                frame.OnMouseUp(frame, At(120, 90));
                Assert.False(module.opRoate);
            }
        }
    }
}
