using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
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
                Console.SetOut(output);
                try
                {
                    Ui.Call(view, "OnKeyDown", new KeyEventArgs(Keys.A));
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Contains("keyDown 65", output.ToString());
            }
        }
    }
}
