/*
 * Provides the editing window for one animation. It shows a list of actions, a list of the
 * selected action's frames, and an OpenGL view inside panel1 that displays the selected frame.
 * Choosing an action refills the frame list and selects its first frame, and that selection hands
 * the frame to the view. Context menus add actions, frames and, from the view, modules. The
 * animation field must be assigned and initAll called before the list handlers can look anything
 * up, and button1 writes the animation as indented XML under workDir.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace AnimationEditor
{
	public class AnimationEditor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lb_action;
		private System.Windows.Forms.GroupBox gb_action;
		private System.Windows.Forms.GroupBox gb_frame;
		private System.Windows.Forms.ListBox lb_frame;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ContextMenuStrip cms_action;
		private System.Windows.Forms.ContextMenuStrip cms_frame;
		private System.Windows.Forms.ContextMenuStrip cms_view;
		private System.Windows.Forms.ToolStripMenuItem 添加ActionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 添加frameToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 添加ModuleToolStripMenuItem;
		private GroupBox groupBox1;
		private RadioButton rb_roate;
		private RadioButton rb_move;
		private Button button1;
		/// <summary>
		/// Docked to fill panel1 by the constructor, so panel1's size is the view's size and is
		/// what panel1_Resize publishes.
		/// </summary>
		OpenGLBase myGLView = new OpenGLBase();
		/// <summary>
		/// Stays null until a caller assigns it; update_lb_action, update_lb_frame, update_view and
		/// initAll read it with no check, so assign it first.
		/// </summary>
		public XAnimation animation = null;
		/// <summary>
		/// Read by 添加ModuleToolStripMenuItem_Click, which acts only when its frame has been set,
		/// and cleared there after a module is added.
		/// </summary>
		public CmsData cms_data = new CmsData();
		/// <summary>
		/// Set by XBone's right-button handler to the bone that opened the view menu.
		/// </summary>
		public XStripMenuData smData = new XStripMenuData();
		/// <summary>
		/// Relative folder where button1_Click writes the animation; it is separate from the static
		/// MDI.workDir.
		/// </summary>
		public string workDir = "xml";
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The GL view is added to panel1 by hand after the designer controls exist, then the
		/// screen size is recorded and the texture manager is given the view as its context.
		/// </summary>
		public AnimationEditor()
		{
			InitializeComponent();

			//
			// myGLView
			//
			this.myGLView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.myGLView.Location = new System.Drawing.Point(0, 0);
			this.myGLView.Name = "OpenGLView1";
			this.myGLView.Visible = true;

			myGLView.top_form = this;
			myGLView.topForm = this;
			this.panel1.Controls.Add(this.myGLView);

			this.ResumeLayout(false);
			// Called directly once so the XGData size is set before any Resize event fires; the
			// handler ignores both arguments.
			panel1_Resize(null, null);

			XTextureMrg.getInstance().setOpenglContext(myGLView);

		}


		/// <summary>
		/// Copies panel1's pixel size into XGData, which XBone divides offsets by when it maps them
		/// into GL units.
		/// </summary>
		private void panel1_Resize(object sender, EventArgs e)
		{
			XGData.screen_widht = panel1.Size.Width;
			XGData.screen_height = panel1.Size.Height;

		}

		private void cms_view_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		private void lb_action_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				this.cms_action.Show(lb_action, e.X, e.Y);
			}
		}

		private void lb_frame_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				this.cms_frame.Show(lb_frame, e.X, e.Y);
			}
		}

		/// <summary>
		/// Rebuilds the action list from the animation.
		/// </summary>
		public void update_lb_action()
		{
			animation.update_lb(lb_action);
		}
		/// <summary>
		/// The selected item's text is the key into animation.actions, so list texts and dictionary
		/// keys must stay the same.
		/// </summary>
		public void update_lb_frame()
		{
			string key = lb_action.SelectedItem as string;
			XAction act = animation.actions[key];
			act.update_lb(lb_frame);
		}
		/// <summary>
		/// Resolves the action and the frame from the texts selected in the two lists, makes that
		/// frame both the view's input target and its drawing source, and only then calls
		/// initDispalyer.
		/// </summary>
		public void update_view()
		{
			string act_key = lb_action.SelectedItem as string;
			XAction act = animation.actions[act_key];
			string frame_key = lb_frame.SelectedItem as string;

			XFrame frame = act.frames[frame_key];
		
			myGLView.xevent = frame;
			myGLView.displayer = frame;
			myGLView.initDispalyer();
		}
		/// <summary>
		/// Whether the dialog returns OK or not, the action list is rebuilt and its last entry
		/// selected, which fires lb_action_SelectedIndexChanged and refills the frames. A duplicate
		/// name shows a message and returns before the rebuild.
		/// </summary>
		private void 添加ActionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Actions are added to the loaded animation, so there must be one.
			if (animation == null)
				return;
			StringInput si = new StringInput(); 
			si.ShowDialog(this);
			if (si.DialogResult == DialogResult.OK)
			{
				XAction act = new XAction();
				act.name = si.strText;
				if (animation.add(act.name, act) == false)
				{
					MessageBox.Show("Name exist!");
					return;
				}
			}
			update_lb_action();
			lb_action.SelectedIndex = lb_action.Items.Count - 1;
		}

		/// <summary>
		/// Mirrors the action handler one level down: the frame goes into the selected action, and
		/// selecting the last frame fires update_view.
		/// </summary>
		private void 添加frameToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string key = lb_action.SelectedItem as string;
			// A frame is added to the selected action, so there must be one.
			if (key == null)
				return;

			XAction act = animation.actions[key];

			StringInput si = new StringInput();
			si.ShowDialog(this);
			if (si.DialogResult == DialogResult.OK)
			{
				XFrame f = new XFrame();
				f.name = si.strText;
				if (act.add(f.name, f) == false)
				{
					MessageBox.Show("Name exist!");
					return;
				}
			}
			update_lb_frame();
			lb_frame.SelectedIndex = lb_frame.Items.Count - 1;
		}

		private void lb_action_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.update_lb_frame();
			// Index 0 selects the first frame and triggers update_view; an action with no frames
			// leaves no selection and nothing is sent to the view.
			this.lb_frame.SelectedIndex = (lb_frame.Items.Count == 0) ? -1 : 0;
		}

		private void lb_frame_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.update_view();
		}


		public void show_cms_view(Control con,int x,int y)
		{
			this.cms_view.Show(con, x, y);
		}

		/// <summary>
		/// The chosen image name becomes the path Image/&lt;name&gt;.png, and init receives two
		/// zeros followed by FrameRect's X, Y, Width and Height. The module takes the frame's ogb
		/// before it is added.
		/// </summary>
		private void 添加ModuleToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (cms_data.frame != null)
			{
				ImageDisplayer disp = new ImageDisplayer();
				disp.ShowDialog(this);
				if (disp.DialogResult == DialogResult.OK)
				{
					XModule module = new XModule();
					module.init("Image/"+ disp.ImageName + ".png", 0, 0,
						disp.FrameRect.X, disp.FrameRect.Y, disp.FrameRect.Width, disp.FrameRect.Height);
					module.ogb = this.cms_data.frame.ogb;
					cms_data.frame.add(module);

					cms_data.clear();
				}
			}
		}

		/// <summary>
		/// rb_move starts checked, so transform is the default; none is returned only when neither
		/// radio button is checked.
		/// </summary>
		public optation getCruOperation()
		{
			if (rb_move.Checked)
			{
				return optation.transform;
			}
			else if (rb_roate.Checked)
			{
				return optation.roatation;
			}
			else
				return optation.none;
		}

		/// <summary>
		/// Fills the action list in the enumeration order of animation.actions. Selecting index 0
		/// cascades into the frame list and the view, while an empty animation leaves both lists
		/// empty.
		/// </summary>
		public void initAll()
		{
			lb_action.Items.Clear();
			lb_frame.Items.Clear();
			foreach (KeyValuePair<string, XAction> kv in animation.actions)
			{
				lb_action.Items.Add(kv.Key);
			}

			this.lb_action.SelectedIndex = (lb_action.Items.Count == 0) ? -1 : 0;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Only a loaded animation can be written.
			if (animation == null)
				return;
			if (!Directory.Exists(workDir))
			{
				Directory.CreateDirectory(workDir);
			}
			// The file is workDir\<animation name>.xml, and UTF8Encoding(false) writes no
			// byte-order mark. An exception from writeXml is shown in a message box instead of
			// propagating, and the using block disposes the writer in either case.
			using (XmlTextWriter tw = new XmlTextWriter(workDir + "\\" + animation.name + ".xml", new UTF8Encoding(false)))
			{
				try
				{
					tw.Formatting = Formatting.Indented;
					this.animation.writeXml(tw);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.ToString());
					tw.Close();
				}
			}
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		/// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lb_action = new System.Windows.Forms.ListBox();
			this.gb_action = new System.Windows.Forms.GroupBox();
			this.gb_frame = new System.Windows.Forms.GroupBox();
			this.lb_frame = new System.Windows.Forms.ListBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.cms_action = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cms_frame = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cms_view = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.添加ActionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.添加frameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.添加ModuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rb_move = new System.Windows.Forms.RadioButton();
			this.rb_roate = new System.Windows.Forms.RadioButton();
			this.button1 = new System.Windows.Forms.Button();
			this.gb_action.SuspendLayout();
			this.gb_frame.SuspendLayout();
			this.cms_action.SuspendLayout();
			this.cms_frame.SuspendLayout();
			this.cms_view.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lb_action
			// 
			this.lb_action.FormattingEnabled = true;
			this.lb_action.Location = new System.Drawing.Point(6, 19);
			this.lb_action.Name = "lb_action";
			this.lb_action.Size = new System.Drawing.Size(114, 472);
			this.lb_action.TabIndex = 0;
			this.lb_action.SelectedIndexChanged += new System.EventHandler(this.lb_action_SelectedIndexChanged);
			this.lb_action.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lb_action_MouseDown);
			// 
			// gb_action
			// 
			this.gb_action.Controls.Add(this.lb_action);
			this.gb_action.Location = new System.Drawing.Point(12, 12);
			this.gb_action.Name = "gb_action";
			this.gb_action.Size = new System.Drawing.Size(127, 497);
			this.gb_action.TabIndex = 1;
			this.gb_action.TabStop = false;
			this.gb_action.Text = "动作";
			// 
			// gb_frame
			// 
			this.gb_frame.Controls.Add(this.lb_frame);
			this.gb_frame.Location = new System.Drawing.Point(153, 20);
			this.gb_frame.Name = "gb_frame";
			this.gb_frame.Size = new System.Drawing.Size(130, 483);
			this.gb_frame.TabIndex = 2;
			this.gb_frame.TabStop = false;
			this.gb_frame.Text = "帧";
			// 
			// lb_frame
			// 
			this.lb_frame.FormattingEnabled = true;
			this.lb_frame.Location = new System.Drawing.Point(13, 21);
			this.lb_frame.Name = "lb_frame";
			this.lb_frame.Size = new System.Drawing.Size(96, 459);
			this.lb_frame.TabIndex = 0;
			this.lb_frame.SelectedIndexChanged += new System.EventHandler(this.lb_frame_SelectedIndexChanged);
			this.lb_frame.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lb_frame_MouseDown);
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(289, 48);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(589, 462);
			this.panel1.TabIndex = 3;
			this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
			// 
			// cms_action
			// 
			this.cms_action.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.添加ActionToolStripMenuItem});
			this.cms_action.Name = "cms_action";
			this.cms_action.Size = new System.Drawing.Size(134, 26);
			// 
			// cms_frame
			// 
			this.cms_frame.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.添加frameToolStripMenuItem});
			this.cms_frame.Name = "cms_frame";
			this.cms_frame.Size = new System.Drawing.Size(130, 26);
			// 
			// cms_view
			// 
			this.cms_view.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.添加ModuleToolStripMenuItem});
			this.cms_view.Name = "cms_view";
			this.cms_view.Size = new System.Drawing.Size(140, 26);
			this.cms_view.Opening += new System.ComponentModel.CancelEventHandler(this.cms_view_Opening);
			// 
			// 添加ActionToolStripMenuItem
			// 
			this.添加ActionToolStripMenuItem.Name = "添加ActionToolStripMenuItem";
			this.添加ActionToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
			this.添加ActionToolStripMenuItem.Text = "添加Action";
			this.添加ActionToolStripMenuItem.Click += new System.EventHandler(this.添加ActionToolStripMenuItem_Click);
			// 
			// 添加frameToolStripMenuItem
			// 
			this.添加frameToolStripMenuItem.Name = "添加frameToolStripMenuItem";
			this.添加frameToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
			this.添加frameToolStripMenuItem.Text = "添加frame";
			this.添加frameToolStripMenuItem.Click += new System.EventHandler(this.添加frameToolStripMenuItem_Click);
			// 
			// 添加ModuleToolStripMenuItem
			// 
			this.添加ModuleToolStripMenuItem.Name = "添加ModuleToolStripMenuItem";
			this.添加ModuleToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.添加ModuleToolStripMenuItem.Text = "添加Module";
			this.添加ModuleToolStripMenuItem.Click += new System.EventHandler(this.添加ModuleToolStripMenuItem_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rb_roate);
			this.groupBox1.Controls.Add(this.rb_move);
			this.groupBox1.Location = new System.Drawing.Point(646, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(232, 30);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "操作";
			// 
			// rb_move
			// 
			this.rb_move.AutoSize = true;
			this.rb_move.Checked = true;
			this.rb_move.Location = new System.Drawing.Point(32, 13);
			this.rb_move.Name = "rb_move";
			this.rb_move.Size = new System.Drawing.Size(49, 17);
			this.rb_move.TabIndex = 0;
			this.rb_move.TabStop = true;
			this.rb_move.Text = "移动";
			this.rb_move.UseVisualStyleBackColor = true;
			// 
			// rb_roate
			// 
			this.rb_roate.AutoSize = true;
			this.rb_roate.Location = new System.Drawing.Point(123, 13);
			this.rb_roate.Name = "rb_roate";
			this.rb_roate.Size = new System.Drawing.Size(49, 17);
			this.rb_roate.TabIndex = 1;
			this.rb_roate.TabStop = true;
			this.rb_roate.Text = "旋转";
			this.rb_roate.UseVisualStyleBackColor = true;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(370, 12);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 8;
			this.button1.Text = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// AnimationEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(953, 521);
			this.Controls.Add(this.gb_frame);
			this.Controls.Add(this.gb_action);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.groupBox1);
			this.Name = "AnimationEditor";
			this.Text = "AnimationEditor";
			this.gb_action.ResumeLayout(false);
			this.gb_frame.ResumeLayout(false);
			this.cms_action.ResumeLayout(false);
			this.cms_frame.ResumeLayout(false);
			this.cms_view.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}


		#endregion


	} // end of class
}
