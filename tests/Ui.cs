using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AnimationEditor.Tests
{
    /// <summary>
    /// Drives the program's forms as a user does: menu handlers, modal dialogs, paints.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Runs a handler of the form, answering the modal dialogs that it opens, one step each,
        /// in order. A dialog that no step takes within a second is cancelled, so that a test
        /// fails, not hangs.
        /// </summary>
        public static void Click(object form, string handler, params Func<Form, bool>[] steps)
        {
            Queue<Func<Form, bool>> queue = new Queue<Func<Form, bool>>(steps);
            int ticks = 0;
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    if (top == null)
                        return;
                    if (queue.Count > 0 && queue.Peek()(top))
                    {
                        queue.Dequeue();
                        ticks = 0;
                    }
                    else if (++ticks > 20)
                        top.DialogResult = DialogResult.Cancel;
                };
                timer.Start();
                Call(form, handler, null, EventArgs.Empty);
            }
        }

        /// <summary>Types the text into a StringInput and presses 确定.</summary>
        public static Func<Form, bool> Name(string text)
        {
            return f =>
            {
                if (!(f is StringInput)) return false;
                All<TextBox>(f).Single().Text = text;
                Button(f, "确定").PerformClick();
                return true;
            };
        }

        /// <summary>Chooses the folder in the folder dialog and presses OK.</summary>
        public static Func<Form, bool> Folder(string path)
        {
            return f =>
            {
                FolderBrowserDialog dialog = Dialog(f) as FolderBrowserDialog;
                if (dialog == null) return false;
                dialog.SelectedPath = path;
                f.DialogResult = DialogResult.OK;
                return true;
            };
        }

        /// <summary>
        /// Goes to the home folder in the open dialog, types the file's path and presses Open,
        /// after this tick, so that a message the dialog shows does not stop the answering.
        /// </summary>
        public static Func<Form, bool> File(string path)
        {
            return f =>
            {
                if (!(Dialog(f) is OpenFileDialog)) return false;
                Call(All<Control>(f).Single(c => c.Text == "Personal"), "OnClick", EventArgs.Empty);
                All<ComboBox>(f).Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                f.BeginInvoke(new MethodInvoker(Button(f, "Open").PerformClick));
                return true;
            };
        }

        /// <summary>The common dialog that a dialog form shows, if it is one.</summary>
        static CommonDialog Dialog(Form f)
        {
            FieldInfo owner = f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
            return owner == null ? null : owner.GetValue(f) as CommonDialog;
        }

        public static IEnumerable<T> All<T>(Control c) where T : Control
        {
            foreach (Control child in c.Controls)
            {
                if (child is T) yield return (T)child;
                foreach (T t in All<T>(child)) yield return t;
            }
        }

        public static Button Button(Control c, string text)
        {
            return All<Button>(c).First(b => b.Text == text);
        }

        /// <summary>Calls a handler or event raiser that the form keeps to itself.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(target, args);
        }

        /// <summary>Paints the editor's GL view and returns what it shows.</summary>
        public static Bitmap Paint(Control view)
        {
            Bitmap shot = new Bitmap(view.Width, view.Height);
            view.DrawToBitmap(shot, new Rectangle(Point.Empty, view.Size));
            return shot;
        }
    }
}
