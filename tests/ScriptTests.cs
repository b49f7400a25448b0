/*
 * Checks that the GL view passes key presses and its draw step to its Lua script. A key press
 * reaches the script's keyDown, which prints to the console. A draw function placed in the view's
 * private fun_draw paints on the next paint, beneath the centre cross.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NLua;
using Xunit;

namespace AnimationEditor.Tests
{
    public class ScriptTests
    {
        [Fact]
        public void KeyInTheViewRunsTheScriptsKeyDown()
        {
            using (AnimationEditor editor = new AnimationEditor())
            {
                OpenGLBase view = Ui.All<OpenGLBase>(editor).Single();
                Ui.Paint(view);
                TextWriter console = Console.Out;
                StringWriter output = new StringWriter();
                // Console output is captured so the script's print can be checked, and it is
                // restored in finally even if the call throws.
                Console.SetOut(output);
                try
                {
                    Ui.Call(view, "OnKeyDown", new KeyEventArgs(Keys.A));
                }
                finally
                {
                    Console.SetOut(console);
                }
                // 65 is the numeric value of Keys.A.
                Assert.Contains("keyDown 65", output.ToString());
            }
        }

        [Fact]
        public void ScriptsDrawPaintsIntoTheViewUnderTheCross()
        {
            using (AnimationEditor editor = new AnimationEditor())
            {
                OpenGLBase view = Ui.All<OpenGLBase>(editor).Single();
                Ui.Paint(view);
                Lua lua = (Lua)typeof(OpenGLBase).GetField("luaVm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
                // 3553 is GL_TEXTURE_2D and 7 is GL_QUADS. The quad covers 0.4 to 0.9 across and
                // 0.8 to 0.9 up in the unit ortho space.
                lua.DoString("function draw() glDisable(3553) glColor3f(1, 0, 0) glBegin(7) " +
                    "glVertex3f(0.4, 0.8, 0) glVertex3f(0.9, 0.8, 0) glVertex3f(0.9, 0.9, 0) glVertex3f(0.4, 0.9, 0) glEnd() end");
                typeof(OpenGLBase).GetField("fun_draw", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, lua.GetFunction("draw"));

                Bitmap shot = Ui.Paint(view);
                // The sample point is 0.85 across and 0.85 up from the bottom, inside the red
                // quad.
                Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(view.Width * 17 / 20, view.Height * 3 / 20).ToArgb());
                // A black pixel at the centre column at that height shows that the cross is drawn
                // over the quad.
                Assert.Contains(Color.Black.ToArgb(), Enumerable.Range(view.Width / 2 - 1, 3).Select(x => shot.GetPixel(x, view.Height * 3 / 20).ToArgb()));
            }
        }
    }
}
