/*
 * Tests project and animation handling end to end through MDI and AnimationEditor. Menu handlers
 * are run by name through Ui.Click, whose extra arguments answer the name, folder and file dialogs
 * those handlers open. XAnimationMrg is a shared singleton, so tests that build projects clear its
 * animations first. The model test checks that the name-keyed lists of project, animation and
 * action reject duplicates. The save tests check exactly what reaches disk and what reading it
 * back restores.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace AnimationEditor.Tests
{
    public class ProjectTests
    {
        /// <summary>
        /// This returns a shown MDI holding project proj, made in folder; the caller disposes it.
        /// </summary>
        static MDI NewProject(WorkFolder folder)
        {
            XAnimationMrg.getInstance().animations.Clear();
            MDI mdi = new MDI();
            mdi.Show();
            Ui.Click(mdi, "新建ToolStripMenuItem_Click", Ui.Name("proj"), Ui.Folder(folder.Path));
            return mdi;
        }

        /// <summary>
        /// After opening, the anim node under the first root is selected. The tests then read
        /// editor.animation, expecting the file to have been loaded into the editor that was
        /// already open.
        /// </summary>
        static void Open(MDI mdi, string file)
        {
            Ui.Click(mdi, "打开ToolStripMenuItem_Click", Ui.File(file));
            TreeView tree = Ui.All<TreeView>(mdi).Single();
            tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "anim");
        }

        [Fact]
        public void NewProjectAsksANameThenAFolderMakesItAndShowsItsRoot()
        {
            using (WorkFolder folder = new WorkFolder())
            using (MDI mdi = new MDI())
            {
                XAnimationMrg.getInstance().animations.Clear();
                mdi.Show();
                TreeView tree = Ui.All<TreeView>(mdi).Single();
                // Before a project, saving and a new animation only say so; a cancelled folder makes none.
                Ui.Click(mdi, "保存ToolStripMenuItem_Click");
                Ui.Click(mdi, "newToolStripMenuItem_Click", Ui.Name("anim"));
                Assert.Empty(XAnimationMrg.getInstance().animations);
                Ui.Click(mdi, "新建ToolStripMenuItem_Click", Ui.Name("proj"));
                Assert.Empty(tree.Nodes);

                Ui.Click(mdi, "新建ToolStripMenuItem_Click", Ui.Name("proj"), Ui.Folder(folder.Path));
                Assert.True(Directory.Exists(Path.Combine(folder.Path, "proj")));
                Assert.Equal("proj", tree.Nodes.Cast<TreeNode>().Single().Text);
            }
        }

        [Fact]
        public void Button1WritesTheAnimationIntoXml()
        {
            using (new WorkFolder())
            using (AnimationEditor editor = new AnimationEditor())
            {
                // The first click comes with no animation set; the test only needs it not to
                // throw.
                Ui.Click(editor, "button1_Click");
                editor.animation = new XAnimation("jump");
                editor.animation.add("up", new XAction());
                Ui.Click(editor, "button1_Click");
                // The file is named after the animation and placed in an xml folder under the
                // current directory.
                Assert.Contains("<Action", File.ReadAllText(Path.Combine("xml", "jump.xml")));
            }
        }

        [Fact]
        public void NamesStayUniqueWithinTheirList()
        {
            AnimationEditorProject project = new AnimationEditorProject("proj");
            Assert.True(project.addPorject("anim"));
            // This is a separate string instance with the same text, so the duplicate check must
            // compare names by value.
            Assert.False(project.addPorject(new string("anim".ToCharArray())));
            Assert.Single(project.project);

            XAnimation animation = new XAnimation("anim");
            XAction first = new XAction();
            Assert.True(animation.add("run", first));
            Assert.False(animation.add("run", new XAction()));
            // A rejected add keeps the first action in place.
            Assert.Same(first, animation.actions["run"]);
            Assert.False(animation.remove("walk"));

            XFrame frame = new XFrame();
            Assert.True(first.add("f1", frame));
            Assert.False(first.add("f1", new XFrame()));
            Assert.True(first.remove("f1"));
            Assert.False(first.remove("f1"));
        }

        [Fact]
        public void AddedActionsAndFrameAreListedSelectedAndTheFrameIsShown()
        {
            using (AnimationEditor editor = new AnimationEditor())
            {
                // Nothing is added before an animation is loaded, nor a frame before an action is chosen.
                Ui.Click(editor, "添加ActionToolStripMenuItem_Click", Ui.Name("stand"));
                editor.animation = new XAnimation("anim");
                Ui.Click(editor, "添加frameToolStripMenuItem_Click", Ui.Name("f1"));
                Assert.Empty(editor.animation.actions);

                Ui.Click(editor, "添加ActionToolStripMenuItem_Click", Ui.Name("stand"));
                Ui.Click(editor, "添加ActionToolStripMenuItem_Click", Ui.Name("run"));
                ListBox actions = Ui.All<ListBox>(editor).Single(l => l.Name == "lb_action");
                // Actions are listed in the order they were added, and the latest one is selected.
                Assert.Equal(new[] { "stand", "run" }, actions.Items.Cast<string>());
                Assert.Equal("run", actions.SelectedItem);

                // With run selected, the frame goes into run, and the view's displayer becomes
                // that very frame object.
                Ui.Click(editor, "添加frameToolStripMenuItem_Click", Ui.Name("f1"));
                ListBox frames = Ui.All<ListBox>(editor).Single(l => l.Name == "lb_frame");
                Assert.Equal(new[] { "f1" }, frames.Items.Cast<string>());
                Assert.Equal("f1", frames.SelectedItem);
                Assert.Same(editor.animation.actions["run"].frames["f1"], Ui.All<OpenGLBase>(editor).Single().displayer);
            }
        }

        [Fact]
        public void SaveOpenChangeSaveOpenKeepsToOneProjectFolder()
        {
            using (WorkFolder folder = new WorkFolder())
            using (MDI mdi = NewProject(folder))
            {
                Ui.Click(mdi, "newToolStripMenuItem_Click", Ui.Name("anim"));
                AnimationEditor editor = (AnimationEditor)mdi.MdiChildren.Single();
                OpenGLBase view = Ui.All<OpenGLBase>(editor).Single();
                Ui.Paint(view);
                XAction action = new XAction();
                action.name = "run";
                editor.animation.add("run", action);
                XFrame frame = new XFrame();
                frame.name = "f1";
                action.add("f1", frame);
                XModule module = new XModule();
                module.init("Image/rb.png", 0, 0, 8, 0, 8, 8);
                frame.add(module);
                Ui.Click(mdi, "保存ToolStripMenuItem_Click");

                string project = Path.Combine(folder.Path, "proj", "project.xml");
                // The editor and view were captured before opening, so the blue pixel check relies
                // on opening loading into this same editor.
                Open(mdi, project);
                Bitmap shot = Ui.Paint(view);
                Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(3, view.Height - 4).ToArgb());

                XModule opened = (XModule)editor.animation.actions["run"].frames["f1"].moudles[0];
                // This changes only the object in memory, so 100 returns only if the second save
                // writes it out.
                opened.dest.x = 100;
                Ui.Click(mdi, "保存ToolStripMenuItem_Click");
                Open(mdi, project);
                opened = (XModule)editor.animation.actions["run"].frames["f1"].moudles[0];
                Assert.Equal(100, opened.dest.x);
                Assert.Equal(8, opened.src.x);
                // An int left out at its default reads as that default.
                XmlDocument xml = new XmlDocument();
                xml.LoadXml("<Texture texturename=\"Image/rb.png\" height=\"8\" />");
                XTexture2D texture = new XTexture2D();
                texture.readXml(xml.DocumentElement);
                Assert.Equal(0, texture.width);
                Assert.Equal(8, texture.height);
                // Paths are made relative by stripping the project folder and its separator, then
                // sorted, so project.xml comes before xml/anim.xml. Two saves and two opens must
                // leave just these two files, with no second project folder.
                Assert.Equal(new[] { "project.xml", Path.Combine("xml", "anim.xml") },
                    Directory.GetFiles(Path.Combine(folder.Path, "proj"), "*", SearchOption.AllDirectories)
                        .Select(f => f.Substring(Path.Combine(folder.Path, "proj").Length + 1)).OrderBy(f => f));
            }
        }
    }
}
