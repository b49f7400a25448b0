// Stand-in for the Crownwood.Magic docking library, which no package registry serves: only the
// members that the editor calls. A content is docked in a panel along an edge of its container.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.Magic.Common;

namespace Crownwood.Magic.Common
{
    public enum VisualStyle { Plain }
}

namespace Crownwood.Magic.Docking
{
    public enum State { DockLeft = DockStyle.Left }

    public class Content
    {
        public Control Control;
        public string Title;
        public bool CloseButton = true;
        public Size DisplaySize;
        public Size AutoHideSize;
        public WindowContent ParentWindowContent;
    }

    public class ContentCollection : List<Content>
    {
        public Content Add(Control control, string title)
        {
            Content c = new Content();
            c.Control = control;
            c.Title = title;
            Add(c);
            return c;
        }
    }

    /// <summary>The panel that holds docked contents.</summary>
    public class WindowContent : Panel { }

    public class DockingManager
    {
        public delegate void ContentHidingHandler(Content c, CancelEventArgs cea);
        public event ContentHidingHandler ContentHiding;

        ContainerControl container;
        public Color BackColor;
        public ContentCollection Contents = new ContentCollection();

        public DockingManager(ContainerControl container, VisualStyle vs)
        {
            this.container = container;
        }

        public WindowContent AddContentWithState(Content c, State state)
        {
            WindowContent wc = new WindowContent();
            wc.Dock = (DockStyle)state;
            wc.Size = c.DisplaySize;
            wc.BackColor = BackColor;
            container.Controls.Add(wc);
            // Docked last, inside the container's menus and toolbars.
            wc.BringToFront();
            return AddContentToWindowContent(c, wc);
        }

        public WindowContent AddContentToWindowContent(Content c, WindowContent wc)
        {
            c.Control.Dock = DockStyle.Fill;
            wc.Controls.Add(c.Control);
            c.ParentWindowContent = wc;
            return wc;
        }
    }
}
