/*
 * Lists the PNG files of the working folder's Image directory and shows the chosen one at full
 * size in a scrolling panel for picking a region. Choosing an entry loads the bitmap and resets
 * the region. A left drag narrows the region and repaints its outline. OK closes with
 * DialogResult.OK only once a bitmap is loaded, and Cancel closes at any time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AnimationEditor
{
    /// <summary>
    /// Picks one of the Image/*.png files and a region of it. FrameRect is in the image's pixels
    /// from its top-left corner, and holds the whole image until a region is dragged out.
    /// </summary>
    public class ImageDisplayer : Form
    {
        private System.ComponentModel.IContainer components = null;
        private ListBox lb_image;
        private Panel panel1;
        private PictureBox pictureBox1;
        private Button button1;
        private Button button2;

        /// <summary>
        /// Selected entry's name without folder or extension; empty until an entry is chosen.
        /// </summary>
        public string ImageName = "";
        public Rectangle FrameRect { get; private set; }
        /// <summary>
        /// Where the last press landed in the picture box. Because the box autosizes at the panel's
        /// origin, this equals image pixels.
        /// </summary>
        private Point startPt;

        public ImageDisplayer()
        {
            InitializeComponent();
            // The relative path resolves against the current directory; with no such folder the
            // list stays empty.
            if (Directory.Exists("Image"))
            {
                foreach (string file in Directory.GetFiles("Image", "*.png"))
                {
                    lb_image.Items.Add(Path.GetFileNameWithoutExtension(file));
                }
            }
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
            this.lb_image = new ListBox();
            this.panel1 = new Panel();
            this.pictureBox1 = new PictureBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lb_image
            // 
            this.lb_image.Location = new Point(12, 12);
            this.lb_image.Name = "lb_image";
            this.lb_image.Size = new Size(120, 420);
            this.lb_image.TabIndex = 0;
            this.lb_image.SelectedIndexChanged += new EventHandler(this.lb_image_SelectedIndexChanged);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Location = new Point(140, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(488, 420);
            this.panel1.TabIndex = 1;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseDown += new MouseEventHandler(this.pictureBox1_MouseDown);
            this.pictureBox1.MouseMove += new MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.Paint += new PaintEventHandler(this.pictureBox1_Paint);
            // 
            // button1
            // 
            this.button1.Location = new Point(140, 442);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "确定";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new Point(261, 442);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "取消";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // ImageDisplayer
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(640, 477);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lb_image);
            this.Name = "ImageDisplayer";
            this.Text = "ImageDisplayer";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private void lb_image_SelectedIndexChanged(object sender, EventArgs e)
        {
            ImageName = lb_image.SelectedItem as string;
            if (pictureBox1.Image != null)
            {
                // The previous bitmap is released first, since a Bitmap loaded from a file keeps
                // that file open while it lives.
                pictureBox1.Image.Dispose();
            }
            // Rebuilds the file path from the listed name, which had its folder and extension
            // stripped.
            pictureBox1.Image = new Bitmap("Image/" + ImageName + ".png");
            FrameRect = new Rectangle(Point.Empty, pictureBox1.Image.Size);
        }

        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            startPt = e.Location;
        }

        /// <summary>
        /// A drag in any direction selects the rectangle between the press and the cursor,
        /// kept inside the image.
        /// </summary>
        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && pictureBox1.Image != null)
            {
                // Normalises the corners, so a press at (50, 40) dragged to (20, 70) gives left
                // 20, top 40, width 30, height 30.
                Rectangle drag = Rectangle.FromLTRB(Math.Min(startPt.X, e.X), Math.Min(startPt.Y, e.Y),
                    Math.Max(startPt.X, e.X), Math.Max(startPt.Y, e.Y));
                // Clipping to the image bounds gives an empty rectangle when the drag lies wholly
                // outside it.
                FrameRect = Rectangle.Intersect(drag, new Rectangle(Point.Empty, pictureBox1.Image.Size));
                pictureBox1.Invalidate();
            }
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            if (pictureBox1.Image != null)
            {
                ControlPaint.DrawFocusRectangle(e.Graphics, FrameRect);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // OK needs a chosen image.
            if (pictureBox1.Image == null)
            {
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
