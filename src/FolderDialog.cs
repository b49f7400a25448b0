/*
 * Shows a folder picker with the given prompt and copies its selected path into Path even when the
 * dialog is cancelled, so callers check the returned result.
 */
using System.Windows.Forms;

namespace AnimationEditor
{
    public class FolderDialog
    {
        public string Path = "";
        public DialogResult DisplayDialog(string description, IWin32Window owner)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = description;
            DialogResult result = dialog.ShowDialog(owner);
            Path = dialog.SelectedPath;
            return result;
        }
    }
}
