using System.Windows.Forms;

namespace AnimationEditor
{
    /// <summary>
    /// Receives the GL view's mouse events, with y already counted up from the bottom.
    /// </summary>
    public interface IXEvent
    {
        bool OnMouseDown(object sender, MouseEventArgs e);
        void OnMouseUp(object sender, MouseEventArgs e);
        void OnMouseMove(object sender, MouseEventArgs e);
    }
}
