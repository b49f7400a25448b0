/*
 * Holds a textured bone tree drawn through the OpenGL modelview stack, a one-line text prompt, the
 * MDI main window that owns the project and its single AnimationEditor child, and XML helpers.
 * XBone.draw pushes each bone's offset and rotation before it recurses into the children, so
 * children inherit what their parents apply. A mouse-down is hit-tested through the tree, children
 * first, and the bone that is hit is stored in the static curMouseDownBone. Later moves and
 * releases go to that stored bone, which moves or rotates itself depending on the editor's radio
 * buttons. MDI creates, saves and opens projects through XmlHelp, and the static workDir and
 * projectName record where the current project lives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using CsGL.OpenGL;
using Crownwood.Magic.Docking;
using Crownwood.Magic.Common;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace AnimationEditor
{
    /// <summary>
    /// A textured rectangle in a parent/child tree. x and y are offsets from the parent, and jonitX
    /// and jointY place the rotation pivot relative to x and y.
    /// </summary>
    public class XBone :IXEvent
    {
        /// <summary>
        /// Holds XBone items. draw and OnMouseDown both walk it from the last item to the first.
        /// </summary>
        public ArrayList children = new ArrayList();
        public XBone parent = null;
        /// <summary>
        /// Assigned only by init, and drawn only while visable is true.
        /// </summary>
        XTexture2D texture;
        public float x;
        public float y;
        public float jonitX;
        public float jointY;
        public float srcX;
        public float srcY;
        public float width;
        public float height;
        public float rotation;
        public bool visable = true;
        public string name;

        public OpenGLBase openglContext;
        public OpenGLBase topView;
        /// <summary>
        /// True while a rotate drag is in progress, and draw adds the rotation guide while it is
        /// set.
        /// </summary>
        public  bool opRoate = false;

        /// <summary>
        /// Routes the private mouse events to this bone's own MXBone_* handlers, which is how
        /// OnMouseDown, OnMouseMove and OnMouseUp reach them.
        /// </summary>
        public XBone()
        {
            MBone_MouseDown += new MouseEventHandler(MXBone_MouseDown);
            MBone_MouseMove += new MouseEventHandler(MXBone_MouseMove);
            MBone_MouseUp += new MouseEventHandler(MXBone_MouseUp);
        }

        private TreeNode _treeNode=null;
        /// <summary>
        /// Built lazily and refreshed on each read, so the node's Text follows name and its Tag
        /// always points back to this bone.
        /// </summary>
        public TreeNode treeNode
        {
            get 
            {
                if(null==_treeNode)
                {
                    _treeNode = new TreeNode();
                }
                _treeNode.Text = name;
                _treeNode.Tag = this;

                return _treeNode;
            }
            set { _treeNode = value; }
        }
        /// <summary>
        /// The parent link must be set, because the absolute-position and top-left conversions walk
        /// it. The child's node is nested under this node, and the child is appended to children.
        /// </summary>
        public void addBone(XBone bone)
        {
            bone.parent = this;
            treeNode.Nodes.Add(bone.treeNode);
            children.Add(bone);
        }
  
        /// <summary>
        /// Fetches the texture through the shared manager. (dx, dy) is the offset, and (sx, sy,
        /// width, height) is the source rectangle, whose width and height also form the hit box.
        /// </summary>
        public void init(string fileName,float dx,float dy,float sx,float sy,float width,float height)
        {
            texture = XTextureMrg.getInstance().getTexture(fileName);
            this.width = width;
            this.height = height;
            this.x = dx;
            this.y = dy;
            this.srcX = sx;
            this.srcY = sy;
        }
        public void draw()
        {
            if (opRoate)
            {
                // The rotation guide (a cross at the joint and a 100-unit line at the current
                // angle) is drawn under the parent's matrix, before this bone's own is pushed, so
                // it takes the bone's own offset only.
                OpenglHelp.drawCross(x + jonitX, jointY + y, 120);
                OpenglHelp.drawLine(x + jonitX, jointY + y,
                    x + jonitX + 100 * (float)Math.Cos(rotation / 180f * Math.PI),
                    y + jointY + 100 * (float)Math.Sin(rotation / 180f * Math.PI));

            }

            // The push lets this bone's transform stack on the parent's for itself and its
            // children, and the matching pop restores the matrix for the next sibling.
            OpenGL.glMatrixMode(OpenGL.GL_MODELVIEW);
            OpenGL.glPushMatrix();

            transform();
          

            // The children are drawn before this bone's own texture.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                XBone bone=children[i] as XBone;
                bone.draw();
            }

            if (visable)
            {
                // Drawn at the local origin because transform has already applied the offset and
                // the rotation.
                texture.draw(0, 0,srcX,srcY,width,height,XGData.screen_widht,XGData.screen_height);
            }
           
           
            OpenGL.glPopMatrix();
        }
        /// <summary>
        /// OpenGL applies the last transform issued to vertices first, so the origin is moved to
        /// (x, y) and then rotated about the pivot (x+jonitX, y+jointY) in parent space. Each
        /// offset is divided by the screen size; on 800x600, x=80 with jonitX=20 gives a first
        /// translation of 100/800 = 0.125.
        /// </summary>
        private void transform()
        {

            OpenGL.glTranslatef((x + jonitX)/ XGData.screen_widht, (y + jointY ) / XGData.screen_height, 0);
            OpenGL.glRotatef(rotation, 0, 0, 1);
            OpenGL.glTranslatef(-(x + jonitX) / XGData.screen_widht, -(jointY + y ) / XGData.screen_height, 0);

            OpenGL.glTranslatef(x/XGData.screen_widht, y/XGData.screen_height, 0);
            
        }
        
        /// <summary>
        /// The event becomes local by subtracting x and y, and rotation is not applied, then
        /// children are tried from last to first and the first claimant ends the search. Otherwise
        /// a point inside 0..width and 0..height, edges included, claims it. Example: x=50, y=30,
        /// width 40, height 20 and an event at (70,45) gives local (20,15), which is inside.
        /// </summary>
        public virtual bool OnMouseDown(object sender, MouseEventArgs e)
        {
            bool send=false;
            MouseEventArgs e2 = new MouseEventArgs(e.Button,e.Clicks,e.X-(int)x,e.Y-(int)y,e.Delta);
            if (children.Count > 0)
            {
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    XBone bone = children[i] as XBone;
                    send=bone.OnMouseDown(bone, e2);
                    if (send == true)
                    {
                        // send消息由子控件处理，后面的控件 不再接收消息
                        return true;
                    }
                    
                }
            }
            

            if (!send &&(e2.X >= 0) && (e2.Y >= 0) &&(e2.X <= width) &&( e2.Y <= height))
            {
                if (MBone_MouseDown != null)
                {
                    MBone_MouseDown(this, e2);
                }
                curMouseDownBone = this;
                return true;
            }
            else
                return false;

        }
        /// <summary>
        /// A single static value shared by every bone: the bone hit by the last mouse-down, kept
        /// until OnMouseUp clears it.
        /// </summary>
        public static XBone curMouseDownBone=null ;
        /// <summary>
        /// Converts the event into the stored bone's coordinates using its absolute offset over the
        /// parent chain. The stored bone is cleared even when none was set.
        /// </summary>
        public virtual void OnMouseUp(object sender, MouseEventArgs e)
        {
            XBone bone = curMouseDownBone;
            if (bone != null)
            {
                MouseEventArgs e2 = new MouseEventArgs(e.Button, e.Clicks, e.X - bone.getXInParentTopestView(), e.Y -bone.getYInParentTopestView(), e.Delta);
                if (bone.MBone_MouseUp != null)
                {
                    bone.MBone_MouseUp(bone, e2);
                }
            }
            curMouseDownBone = null;
        }
        /// <summary>
        /// Forwards the event only while a bone is stored, so moves without a held press are
        /// ignored.
        /// </summary>
        public virtual void OnMouseMove(object sender,MouseEventArgs e)
        {
            XBone bone = curMouseDownBone;
            if (bone != null)
            {
                Console.WriteLine("debug: y = "+getYInParentTopestView());
                MouseEventArgs e2 = new MouseEventArgs(e.Button, e.Clicks, e.X - bone.getXInParentTopestView(), e.Y - bone.getYInParentTopestView(), e.Delta);
                if (bone.MBone_MouseMove != null)
                {
                    bone.MBone_MouseMove(bone, e2);
                }
            }
            
        }
        private event MouseEventHandler MBone_MouseDown; 

        /// <summary>
        /// Local pointer position at press, which transform drags measure from.
        /// </summary>
        private System.Drawing.Point startPt = new Point();
        protected virtual void MXBone_MouseDown(object sender, MouseEventArgs e)
        {
            startPt.X = e.X;
            startPt.Y = e.Y;
            if (e.Button == MouseButtons.Right)
            {
                // The menu's Y is screen_height minus the absolute Y. On a 600-high view, local y
                // 10 on a bone at absolute y 100 gives 490.
                topView.topForm.show_cms_view(topView, e.X + getXInParentTopestView(), XGData.screen_height - (e.Y + getYInParentTopestView()));
                topView.topForm.smData.bone = this;
            }
            else
            {
                switch (topView.topForm.getCruOperation())
                {
                    case optation.roatation:
                        opRoate = true;
                        break;
                    case optation.transform:
                        startPt.X = e.X;
                        startPt.Y = e.Y;
                        break;
                }
            }

        }
        /// <summary>
        /// Under rotate this hides the guide, and under transform startPt is reset to (0,0).
        /// </summary>
        protected virtual void MXBone_MouseUp(object sender, MouseEventArgs e)
        {
            switch (topView.topForm.getCruOperation())
            {
                case optation.roatation:
                    opRoate = false;
                    break;
                case optation.transform:
                    startPt.X = 0;
                    startPt.Y = 0;
                    break;
            }


        }
        /// <summary>
        /// e is relative to the bone's current x, and x moves by the same amount each time, so each
        /// step adds only the absolute pointer change. Example: a press at absolute 110 on a bone
        /// at 100 gives startPt 10; a move to 114 gives local 14 and x += 4; a move to 115 gives
        /// 115-104-10 = 1.
        /// </summary>
        protected virtual void MXBone_MouseMove(object sender, MouseEventArgs e)
        {
            switch (topView.topForm.getCruOperation())
            {
                case optation.roatation:
                    opt_roatation(e);
                    break;
                case optation.transform:
                    x = x + e.X - startPt.X;
                    y = y + e.Y - startPt.Y;
                    break;
            }
        }
        private event MouseEventHandler MBone_MouseMove; 
        /// <summary>
        /// Both the pivot and the pointer are local. dx&gt;0 gives atan(dy/dx) and dx&lt;0 gives
        /// 180-atan(dy/-dx), so the angle lies in (-90,270), and dx=0 leaves rotation unchanged.
        /// Example: dx=-10 and dy=10 give 180-45 = 135.
        /// </summary>
        private void opt_roatation(MouseEventArgs e)
        {
            float dx = e.X -jonitX;// gl
            float dy = e.Y - jointY;//gl
            if(dx>0)
            {
                rotation = 180 * (float)Math.Atan(dy / dx) / (float)Math.PI;
            }
            else if(dx<0)
            {
                rotation = 180 * (float)Math.Atan(dy / -dx) / (float)Math.PI;
                rotation = 180-rotation;
            }
           
        }
        private event MouseEventHandler MBone_MouseUp;

       /// <summary>
       /// Distance from the container's top edge to this bone's top, using the parent's height or,
       /// for a root, the screen height. Example: parent height 200, y 50 and height 30 give 120.
       /// </summary>
       public float  convertToLTCoor()
        {
            if (parent!=null)
            {
                return parent.height-y-height;
            }
            else
            {
                return XGData.screen_height - y- height;
            }
            
        }
       public float convertToLTCoor(int sy)
       {
           if (parent != null)
           {
               return parent.height - y-height;
           }
           else
           {
               return XGData.screen_height - y-height;
           }

       }
        /// <summary>
        /// Flips a y value against the screen height.
        /// </summary>
        public int convertToGL(int y)
        {
            return XGData.screen_height - y;
        }
        /// <summary>
        /// Sums the int-truncated x over the parent chain; root x=100 and child x=20.7 give 120.
        /// </summary>
        public int getXInParentTopestView()
        {
            if(parent!=null)
            {
                return  parent.getXInParentTopestView() + (int)x;
            }
            else
                return (int)x;
        }
        /// <summary>
        /// Same sum as the X version, taken over y.
        /// </summary>
        public int getYInParentTopestView()
        {
            if(parent!=null)
            {
                return   (int)y+parent.getYInParentTopestView();
            }
            else
                return (int)y;
        }

        private int getYInParent()
        {
            return XGData.screen_height-getYInParentTopestView() - (int)height;
        }
    }
    /// <summary>
    /// Modal one-line prompt. Callers read DialogResult and strText after ShowDialog returns.
    /// </summary>
    public class StringInput : Form
    {
        private System.ComponentModel.IContainer components = null;
        private TextBox textBox1;
        private Button button1;
        private Button button2;

        /// <summary>
        /// Stays empty unless OK is pressed.
        /// </summary>
        public string strText="";
        public StringInput()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.textBox1 = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(38, 26);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(228, 20);
            this.textBox1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new Point(38, 72);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "确定";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new Point(159, 72);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "取消";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // StringInput
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(305, 107);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Name = "StringInput";
            this.Text = "StringInput";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            
            strText = textBox1.Text;
            this.Close();
            this.Dispose();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
            this.Dispose();
        }

    }
    public class MDI : Form
    {
        private System.ComponentModel.IContainer components = null;
        private ToolStrip toolStrip1;
        private TreeView tv_project;
        private MenuStrip menuStrip1;
        private ContextMenuStrip cms_tv;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripButton toolStripButton1;
        private ToolStripMenuItem 文件ToolStripMenuItem;
        private ToolStripMenuItem 新建ToolStripMenuItem;
        private ToolStripMenuItem 保存ToolStripMenuItem;
        private ToolStripMenuItem 打开ToolStripMenuItem;

        /// <summary>
        /// Keyed by form Text. Only "AnimationEditor" is used, and it matches the editor's designer
        /// Text.
        /// </summary>
        public Hashtable childForms = new Hashtable();
        /// <summary>
        /// Null until 新建 or 打开 sets it; new-animation and save refuse to run without it.
        /// </summary>
        private AnimationEditorProject project = null;
        public MDI()
        {
            InitializeComponent();
            initDock();
            initEditorForm();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MDI));
            this.toolStrip1 = new ToolStrip();
            this.toolStripButton1 = new ToolStripButton();
            this.tv_project = new TreeView();
            this.menuStrip1 = new MenuStrip();
            this.文件ToolStripMenuItem = new ToolStripMenuItem();
            this.新建ToolStripMenuItem = new ToolStripMenuItem();
            this.保存ToolStripMenuItem = new ToolStripMenuItem();
            this.cms_tv = new ContextMenuStrip(this.components);
            this.newToolStripMenuItem = new ToolStripMenuItem();
            this.打开ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStrip1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.cms_tv.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripButton1});
            this.toolStrip1.Location = new Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(886, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new Size(23, 22);
            this.toolStripButton1.Text = "toolStripButton1";
            // 
            // tv_project
            // 
            this.tv_project.Location = new Point(0, 52);
            this.tv_project.Name = "tv_project";
            this.tv_project.Size = new Size(144, 455);
            this.tv_project.TabIndex = 2;
            this.tv_project.AfterSelect += new TreeViewEventHandler(this.tv_project_AfterSelect);
            this.tv_project.MouseDown += new MouseEventHandler(this.tv_project_MouseDown);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.文件ToolStripMenuItem});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(886, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // 文件ToolStripMenuItem
            // 
            this.文件ToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.新建ToolStripMenuItem,
            this.保存ToolStripMenuItem,
            this.打开ToolStripMenuItem});
            this.文件ToolStripMenuItem.Name = "文件ToolStripMenuItem";
            this.文件ToolStripMenuItem.Size = new Size(43, 20);
            this.文件ToolStripMenuItem.Text = "文件";
            // 
            // 新建ToolStripMenuItem
            // 
            this.新建ToolStripMenuItem.Name = "新建ToolStripMenuItem";
            this.新建ToolStripMenuItem.Size = new Size(152, 22);
            this.新建ToolStripMenuItem.Text = "新建";
            this.新建ToolStripMenuItem.Click += new EventHandler(this.新建ToolStripMenuItem_Click);
            // 
            // 保存ToolStripMenuItem
            // 
            this.保存ToolStripMenuItem.Name = "保存ToolStripMenuItem";
            this.保存ToolStripMenuItem.Size = new Size(152, 22);
            this.保存ToolStripMenuItem.Text = "保存";
            this.保存ToolStripMenuItem.Click += new EventHandler(this.保存ToolStripMenuItem_Click);
            // 
            // cms_tv
            // 
            this.cms_tv.Items.AddRange(new ToolStripItem[] {
            this.newToolStripMenuItem});
            this.cms_tv.Name = "cms_tv";
            this.cms_tv.Size = new Size(100, 26);
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Size = new Size(152, 22);
            this.newToolStripMenuItem.Text = "new ";
            this.newToolStripMenuItem.Click += new EventHandler(this.newToolStripMenuItem_Click);
            // 
            // 打开ToolStripMenuItem
            // 
            this.打开ToolStripMenuItem.Name = "打开ToolStripMenuItem";
            this.打开ToolStripMenuItem.Size = new Size(152, 22);
            this.打开ToolStripMenuItem.Text = "打开";
            this.打开ToolStripMenuItem.Click += new EventHandler(this.打开ToolStripMenuItem_Click);
            // 
            // MDI
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(886, 507);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.tv_project);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MDI";
            this.Text = "MDI";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.cms_tv.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Reactivates the existing editor, or creates it, registers it under its Text, parents it
        /// to this window and shows it.
        /// </summary>
        private void initEditorForm()
        {
            setUnActiveFormNormal();

            if (childForms.ContainsKey("AnimationEditor") == true)
            {
                (childForms["AnimationEditor"] as AnimationEditor).Activate();
            }
            else
            {
                Form form = new AnimationEditor();
                childForms.Add(form.Text, form);
                form.MdiParent = this;
                form.Show();
            }
        }
        /// <summary>
        /// Makes sure the editor exists, creating it unshown if it is missing, then requires a
        /// project. A duplicate name in XAnimationMrg stops the handler before anything is bound.
        /// Otherwise the animation is bound to the editor, recorded in the project, added under the
        /// root node Nodes[0], and the editor is shown.
        /// </summary>
        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            setUnActiveFormNormal();
           
            if (childForms.ContainsKey("AnimationEditor") == true)
            {
                (childForms["AnimationEditor"] as AnimationEditor).Activate();
            }
            else
            {
                Form form = new AnimationEditor();
                childForms.Add(form.Text, form);
                form.MdiParent = this;
            }


            if (project == null)
            {
                MessageBox.Show("There is no project");
                return;
            }
            StringInput si = new StringInput();
            si.ShowDialog(this);
            if(si.DialogResult==DialogResult.OK)
            {
                XAnimation animation = new XAnimation();
                animation.name = si.strText;
                if (XAnimationMrg.getInstance().add(animation.name, animation) == false)
                {
                    MessageBox.Show("name exist");
                    return;
                }
               
                (childForms["AnimationEditor"] as AnimationEditor).animation = animation;
                (childForms["AnimationEditor"] as AnimationEditor).initAll();

                project.addPorject(animation.name);
                TreeNode tn = new TreeNode();
                tn.Tag = animation;
                tn.Text = animation.name;
                this.tv_project.Nodes[0].Nodes.Add(tn);
                (childForms["AnimationEditor"] as AnimationEditor).Show();
            }
           

        }
        private void tv_project_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.cms_tv.Show(sender as Control, e.X, e.Y);
            }
            
        }

        /// <summary>
        /// Puts every MDI child back into the Normal window state.
        /// </summary>
        private void setUnActiveFormNormal()
        {
            foreach (Form form in this.MdiChildren)
            {
                form.WindowState = FormWindowState.Normal;
            }
        }


        #region dock

        private static DockingManager dockmanager;
        /// <summary>
        /// Wraps tv_project as left-docked "Project" content with no close button. The
        /// ContentHiding handler keeps it from being hidden.
        /// </summary>
        public void initDock()
        {
            //create a Docking Manager:
            dockmanager = new DockingManager((ContainerControl)this, VisualStyle.Plain);

            //set a background color:
            dockmanager.BackColor = Color.FromName("Control");

            Content c;
            c = dockmanager.Contents.Add(this.tv_project, "Project");
            c.CloseButton = false;
            c.DisplaySize = new System.Drawing.Size(new Point(130, 49));
            c.AutoHideSize = new System.Drawing.Size(new Point(130, 49));
            dockmanager.AddContentWithState(c, State.DockLeft);
           
            dockmanager.ContentHiding += new DockingManager.ContentHidingHandler(dockmanager_ContentHiding);
            dockmanager.AddContentToWindowContent(c, c.ParentWindowContent);
        }

        private void dockmanager_ContentHiding(Content c, System.ComponentModel.CancelEventArgs cea)
        {
            // Cancels every hide request.
            cea.Cancel = true;
        }
        #endregion

        /// <summary>
        /// Allowed only when no project exists. Cancelling either dialog creates nothing. Otherwise
        /// a subfolder named after the project is made under the chosen folder, and the tree is
        /// reset to one root whose null Tag marks it as the project node.
        /// </summary>
        private void 新建ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (project != null)
            {
                MessageBox.Show("There is a project exist");
                return;
            }
            StringInput si = new StringInput();
            si.ShowDialog(this);
            if (si.DialogResult == DialogResult.OK)
            {
                // If the folder dialog is cancelled, no project is created.
                FolderDialog fd = new FolderDialog();
                if (fd.DisplayDialog("Animation工程", this) == DialogResult.OK)
                {
                    // Sets the static MDI.workDir, which 保存 later combines with the project name.
                    workDir = fd.Path;
                    string projectDir = Path.Combine(workDir, si.strText);
                    if (!Directory.Exists(projectDir))
                    {
                        Directory.CreateDirectory(projectDir);
                    }
                }
                else
                {
                    return;
                }

                string proName = si.strText;
                projectName = proName;
                project = new AnimationEditorProject(proName);
                tv_project.Nodes.Clear();
                TreeNode projectTN = new TreeNode();
                projectTN.Text = proName;
                projectTN.Tag = null;
                tv_project.Nodes.Add(projectTN);
            }
        }

        private void 保存ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (project == null)
            {
                MessageBox.Show("There is no project");
                return;
            }
            XAnimationMrg.getInstance().writeXmlAll();
            // Writes every animation through the manager, then serializes the project. Example:
            // workDir W and project demo give W\demo\project.xml.
            string fileName = Path.Combine(workDir, project.name + "\\project.xml");
            XmlHelp.XmlSerialize<AnimationEditorProject>(project, fileName);


        }
        private void tv_project_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A null Tag is the project root, which has no animation.
            if (tv_project.SelectedNode.Tag == null)
            {
                return;
            }
            // Reselecting the animation already shown skips rebuilding the editor lists.
            if (tv_project.SelectedNode.Tag == (childForms["AnimationEditor"] as AnimationEditor).animation)
            {
                return;
            }
           
            XAnimation animation = tv_project.SelectedNode.Tag as XAnimation;
            (childForms["AnimationEditor"] as AnimationEditor).animation = animation;
            (childForms["AnimationEditor"] as AnimationEditor).initAll();

            
        }

        private void 打开ToolStripMenuItem_Click(object sender, EventArgs e)
        {
         
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            dlg.Filter = "project(*.xml)|*.xml";
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                string fileName= dlg.FileName;
                // The project is replaced with the deserialized one before workDir and the
                // animations are set.
                project= XmlHelp.XmlDeserialize<AnimationEditorProject>(fileName);
                // workDir becomes the folder that holds the project folder, as for 新建 and 保存.
                MDI.workDir = Path.GetDirectoryName(Path.GetDirectoryName(fileName));
                // Loads the animations the project lists into the manager.
                XAnimationMrg.getInstance().readAnimationFromXml(project);
                MDI.projectName = project.name;

                initTreeView();

            }
        }
        /// <summary>
        /// The root node gets a null Tag, and the manager adds the animation nodes under it.
        /// </summary>
        private void initTreeView()
        {
            tv_project.Nodes.Clear();
            TreeNode projectTN = new TreeNode();
            projectTN.Text = project.name;
            projectTN.Tag = null;
            tv_project.Nodes.Add(projectTN);
            XAnimationMrg.getInstance().initTreeView(projectTN);
        }




        
        /// <summary>
        /// Set by 新建 and 打开 and read by 保存.
        /// </summary>
        public static string workDir;
        public static string projectName;
    }

    /// <summary>
    /// Attribute helpers for hand-written XML, plus XmlSerializer round-trips of whole objects to
    /// and from files.
    /// </summary>
    class XmlHelp
    {
        /// <summary>
        /// Attributes equal to their default are not written, so a reader must start from the same
        /// default. readInt and readFloat keep the existing value when the attribute is missing.
        /// </summary>
        public static void writeFloat(XmlTextWriter tw, string name, float value, float defaultValue = 0)
        {
            if (value != defaultValue)
                tw.WriteAttributeString(name, value.ToString());
        }
        public static void writeInt(XmlTextWriter tw, string name, int value, int defaultValue = 0)
        {
            if (value != defaultValue)
                tw.WriteAttributeString(name, value.ToString());
        }
        /// <summary>
        /// bool.ToString writes "True" or "False".
        /// </summary>
        public static void writeBool(XmlTextWriter tw, string name, bool value, bool defaultValue = false)
        {
            if (value != defaultValue)
                tw.WriteAttributeString(name, value.ToString());
        }
        /// <summary>
        /// Zero fields are omitted, so readers must treat a missing x, y, w or h as 0.
        /// </summary>
        public static void writeRect(XmlTextWriter tw, Rectangle rect)
        {
            writeInt(tw, "x", rect.X, 0);
            writeInt(tw, "y", rect.Y, 0);
            writeInt(tw, "w", rect.Width, 0);
            writeInt(tw, "h", rect.Height, 0);
        }

        public static void writeString(XmlTextWriter tw, string name, string value, string defaultValue = "")
        {
            // Both null and the default value are omitted.
            if (value != defaultValue && value != null)
                tw.WriteAttributeString(name, value);
        }


        public static void readString(XmlElement e, string name, ref string value)
        {
            // XmlElement.GetAttribute returns an empty string for a missing attribute, so this
            // helper, unlike readInt, overwrites the value with an empty string.
            value = e.GetAttribute(name);
        }
        public static void readInt(XmlElement e, string name, ref int value)
        {
            string s = e.GetAttribute(name);
            // A missing or empty attribute leaves the caller's value unchanged, as in readFloat.
            if (s != null && s != "")
                value = Int32.Parse(s);
        }
        public static void readFloat(XmlElement e, string name, ref float value)
        {
            string s = e.GetAttribute(name);
            if (s != null && s != "")
                value = float.Parse(e.GetAttribute(name));

        }

        #region for animation editor
        /// <summary>
        /// Serializes into memory, decodes the bytes as UTF-8 text, then writes that text through a
        /// StreamWriter. FileMode.Create truncates any existing file.
        /// </summary>
        public static void XmlSerialize<T>(T obj, string fileName)
        {
            string xml = string.Empty;
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            using (MemoryStream memoryStream = new MemoryStream())
            {
                xmlSerializer.Serialize(memoryStream, obj);
                xml = System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            FileStream writer = new FileStream(fileName, FileMode.Create);
            StreamWriter m_streamWriter = new StreamWriter(writer);
            m_streamWriter.Write(xml);
            m_streamWriter.Flush();
            m_streamWriter.Close();
            writer.Close();
        }

        /// <summary>
        /// Reads the whole file as text, re-encodes it as UTF-8 bytes and deserializes through an
        /// XmlReader; default(T) is returned only if no object is assigned.
        /// </summary>
        public static T XmlDeserialize<T>(string fileName)
        {
            T obj = default(T);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            string content = "";
            StreamReader reader = new StreamReader(fileName);
            content = reader.ReadToEnd();
            reader.Close();


            using (Stream re1 = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(content)))
            {
                using (XmlReader reader1 = XmlReader.Create(re1))
                {
                    obj = (T)xmlSerializer.Deserialize(reader1);
                }
            }
            return obj;

        }
        #endregion


    }
}
