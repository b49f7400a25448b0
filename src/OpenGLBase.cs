/*
 * Provides an OpenGL control whose drawing and key handling are scripted in Lua. When CsGL creates
 * the GL context, the control sets a 2D projection in which 0..1 spans the view, loads main.lua
 * from the application folder with C# GL wrappers exposed to it, calls the script's init and
 * starts a 10 ms timer. Each tick invalidates the control, so glDraw clears the buffers, lets the
 * optional displayer draw, runs the script's draw and overlays a cross. Mouse events get a
 * bottom-up Y and go to the optional xevent handler, and XGData supplies the logical screen size
 * and XML tag names.
 */
using System;
using CsGL.OpenGL;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using NLua;

namespace AnimationEditor
{
    /// <summary>
    /// Shared static settings: the logical screen size used to flip mouse Y and to place the cross,
    /// and the element names used when writing XML.
    /// </summary>
    class XGData
    {
        public XGData() { }
        public static int screen_widht  = 800;
        public static int screen_height = 480;
        public readonly static string Tag_Module = "Module";
        public readonly static string Tag_Frame = "Frame";
        public readonly static string Tag_Action = "Action";
        public readonly static string Tag_Animation = "Animation";
        public readonly static string Tag_Texture = "Texture";
    
    }
    public class OpenGLBase : OpenGLControl
    {
        public AnimationEditor topForm;
        public System.Windows.Forms.Form top_form;

        /// <summary>
        /// Each Tick only invalidates the control, and the repaint that follows reaches glDraw.
        /// </summary>
        private System.Windows.Forms.Timer Timer_GLupdate = new System.Windows.Forms.Timer();
        private Lua luaVm = null;
        private LuaFunction fun_draw = null;
        private LuaFunction fun_init = null;
        private LuaFunction fun_keyDown= null;


        private XBoneAnimation boneAnimation;

        /// <summary>
        /// Optional hooks set from outside; each use is guarded by a null check, so leaving one
        /// unset just skips it.
        /// </summary>
        public IOpenglDisplay displayer = null;
        public IXEvent xevent = null;
        public OpenGLBase()
        {
            Timer_GLupdate.Tick += new EventHandler(Timer_GLupdate_Tick);
            Timer_GLupdate.Interval = 10;
            this.KeyDown += new KeyEventHandler(OpenGLBase_KeyDown);
        }

        public void draw() { fun_draw.Call(); }
        
        private void Timer_GLupdate_Tick(object sender,EventArgs e)
        {
            Invalidate();
        }
        private void OpenGLBase_KeyDown(object sender,KeyEventArgs e)
        {
            // Passes the WinForms key code as a plain number, for example Keys.A becomes 65, to
            // the script's keyDown function.
            int key=(int)e.KeyCode;
            fun_keyDown.Call(key);
        }
        /// <summary>
        /// Resets the viewport to the new size and reloads the same 0..1 orthographic projection,
        /// so script coordinates keep spanning the whole control whatever its aspect.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            OpenGL.glViewport(0, 0, this.Bounds.Width, this.Bounds.Height);
            OpenGL.glMatrixMode(OpenGL.GL_PROJECTION);
            OpenGL.glLoadIdentity();
            GLU.gluOrtho2D(0, 1, 0, 1);
            OpenGL.glMatrixMode(OpenGL.GL_MODELVIEW);
        }
        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
        }
        /// <summary>
        /// Depth testing is enabled here, which is why glDraw clears the depth buffer as well as
        /// the color buffer.
        /// </summary>
        protected override void InitGLContext()
        {
            base.InitGLContext();

            OpenGL.glEnable(OpenGLDefs.GL_DEPTH_TEST);
            OpenGL.glMatrixMode(OpenGL.GL_PROJECTION);
            OpenGL.glLoadIdentity();
            GLU.gluOrtho2D(0,1,0,1);
            OpenGL.glMatrixMode(OpenGL.GL_MODELVIEW);
            OpenGL.glLoadIdentity();
            OpenGL.glShadeModel(OpenGL.GL_SMOOTH);
            // init must follow this setup because it issues GL calls itself and then runs the
            // script's init.
            init();
        }
        private void init()
        {
            OpenGL.glClearColor(1, 1, 1, 1);
            // The texture manager loads through this control, so it receives the context before
            // any script code runs.
            XTextureMrg.getInstance().setOpenglContext(this);
            luaVm = new Lua();
            // Wrappers are registered before DoFile so code at the top level of main.lua can
            // already call them.
            registerFunction();
            luaVm.DoFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "main.lua"));
            fun_init = luaVm.GetFunction("init");
            fun_draw = luaVm.GetFunction("draw");
            fun_keyDown = luaVm.GetFunction("keyDown");
            fun_init.Call();
            Timer_GLupdate.Start();
        }
        
        public void initDispalyer()
        {
            if (displayer != null )
                displayer.init(this);
        }
        /// <summary>
        /// Sets a 45 degree perspective instead of the orthographic one; a zero height is raised to
        /// 1 so the aspect Width / Height never divides by zero, for example 800 by 0 becomes 800
        /// by 1.
        /// </summary>
        private void initOpengGL()
        {
            if (Height == 0)
            {
                Height = 1;
            }
            OpenGL.glViewport(0, 0, Width, Height);
            OpenGL.glMatrixMode(OpenGL.GL_PROJECTION);
            OpenGL.glLoadIdentity();
            GLU.gluPerspective(45, (float)Width / Height, 0.1f, 100);
            OpenGL.glMatrixMode(OpenGL.GL_MODELVIEW);
            OpenGL.glLoadIdentity();
        }
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (xevent != null)
            {
                // Flips Y so the origin is at the bottom, as in GL; with screen_height 480 a press
                // at Y 80 becomes 400. The flip uses the logical height, not the control's actual
                // height.
                MouseEventArgs m1 = new MouseEventArgs(e.Button,e.Clicks,e.X,XGData.screen_height-e.Y,e.Delta);
                xevent.OnMouseDown(this, m1);
            }
        }
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            if (xevent != null)
            {
                MouseEventArgs m1 = new MouseEventArgs(e.Button, e.Clicks, e.X, XGData.screen_height-e.Y, e.Delta);
                xevent.OnMouseMove(this, m1);
            }
        }
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if (xevent != null)
            {
                MouseEventArgs m1 = new MouseEventArgs(e.Button, e.Clicks, e.X, XGData.screen_height-e.Y, e.Delta);
                xevent.OnMouseUp(this, m1);
            }
        }
        public override void glDraw()
        {
            OpenGL.glClear(OpenGLDefs.GL_COLOR_BUFFER_BIT | OpenGLDefs.GL_DEPTH_BUFFER_BIT);

            if (displayer!= null )
                displayer.draw();
            draw();
            // Passes the centre of the logical screen, 400 and 240 for 800 by 480, and the screen
            // height.
            OpenglHelp.drawCross(XGData.screen_widht/2, XGData.screen_height/2, XGData.screen_height);

        }

        /// <summary>
        /// Each Lua global name is bound by reflection to the public method of this control with
        /// the given name, so renaming a wrapper means changing its string here, and GetMethod by
        /// name alone fails if a wrapper is overloaded.
        /// </summary>
        private void registerFunction()
        {
            luaVm.RegisterFunction("glLoadIdentity", this, this.GetType().GetMethod("glLoadIdentity"));
            luaVm.RegisterFunction("glBegin", this, this.GetType().GetMethod("glBegin"));
            luaVm.RegisterFunction("glTranslatef", this, this.GetType().GetMethod("glTranslatef"));
            luaVm.RegisterFunction("glEnd", this, this.GetType().GetMethod("glEnd"));
            luaVm.RegisterFunction("glColor3f", this, this.GetType().GetMethod("glColor3f"));
            luaVm.RegisterFunction("glVertex3f", this, this.GetType().GetMethod("glVertex3f"));
            luaVm.RegisterFunction("MyCSPrint", this, this.GetType().GetMethod("MyCSPrint"));
            luaVm.RegisterFunction("LoadTexture", this, this.GetType().GetMethod("LoadTexture"));
            luaVm.RegisterFunction("glTexCoord2f", this, this.GetType().GetMethod("glTexCoord2f"));
            luaVm.RegisterFunction("glBindTexture", this, this.GetType().GetMethod("glBindTexture"));
            luaVm.RegisterFunction("glEnable", this, this.GetType().GetMethod("glEnable"));
            luaVm.RegisterFunction("glDisable", this, this.GetType().GetMethod("glDisable"));
            luaVm.RegisterFunction("getImageWdith", this, this.GetType().GetMethod("getImageWdith"));
            luaVm.RegisterFunction("getImageHeight", this, this.GetType().GetMethod("getImageHeight"));
            luaVm.RegisterFunction("glRotatef", this, this.GetType().GetMethod("glRotatef"));
            luaVm.RegisterFunction("glMatrixMode", this, this.GetType().GetMethod("glMatrixMode"));
            luaVm.RegisterFunction("glTranslatef", this, this.GetType().GetMethod("glTranslatef1"));
            luaVm.RegisterFunction("glPushMatrix", this, this.GetType().GetMethod("glPushMatrix"));
            luaVm.RegisterFunction("glPopMatrix", this, this.GetType().GetMethod("glPopMatrix"));
        }
        /// <summary>
        /// Thin wrappers that forward Lua arguments unchanged to CsGL; GL constants arrive from the
        /// script as plain numbers.
        /// </summary>
        public void glLoadIdentity(){OpenGL.glLoadIdentity();}
        public void glTranslatef1(float x, float y, float z){OpenGL.glTranslatef(x, y, z);}
        public void glBegin(uint mode) { OpenGL.glBegin(mode); }
        public void glEnd() { OpenGL.glEnd(); }
        public void glColor3f(float x, float y, float z) { OpenGL.glColor3f(x, y, z); }
        public void glVertex3f(float x, float y, float z) { OpenGL.glVertex3f(x, y, z); }
        public void glTexCoord2f(float x, float y) { OpenGL.glTexCoord2f(x, y); }
        public void glRotatef(float angle,float x, float y, float z) { OpenGL.glRotatef(angle,x, y, z); }
        public void glBindTexture(uint target, uint texture) { OpenGL.glBindTexture(target, texture); }
        public void glEnable(uint cap) { OpenGL.glEnable(cap); }
        public void glDisable(uint cap) { OpenGL.glDisable(cap); }
        public void glMatrixMode(uint mode) { OpenGL.glMatrixMode(mode); }

        /// <summary>
        /// Opens the image only to read its size; the using block disposes the bitmap and releases
        /// the file before returning.
        /// </summary>
        public int getImageWdith(string fileName) 
        {
            using (Bitmap image = new Bitmap(fileName))
                return image.Width;
        }
        public int getImageHeight(string fileName)
        {
            using (Bitmap image = new Bitmap(fileName))
                return image.Height;
        }
        public void glTranslatef( float x, float y, float z) { OpenGL.glTranslatef(x, y, z); }
        public void glPushMatrix() { OpenGL.glPushMatrix(); }
        public void glPopMatrix() { OpenGL.glPopMatrix(); }



        /// <summary>
        /// Returns the new GL texture id and writes out the image size through the ref parameters.
        /// The pixels are locked as 32 bpp with alpha, so every row is 4-byte aligned, which matches
        /// the unpack alignment of 4.
        /// </summary>
        public int LoadTexture(string fileName, ref int width, ref int height)
        {
           uint[] tmp = new uint[1];
           OpenGL.glEnable(OpenGLDefs.GL_TEXTURE_2D);

           // Generates one texture name and binds it, so the parameter and image calls below apply
           // to this texture.
           GL.glGenTextures(tmp.Length, tmp);
           
           OpenGL.glBindTexture(OpenGLDefs.GL_TEXTURE_2D, tmp[0]);
           
           Bitmap bmp = new Bitmap(fileName);
           // The caller's ref arguments receive the pixel size here, which XTexture2D later uses
           // to turn pixel rectangles into 0..1 coordinates.
           width = bmp.Width;
           height = bmp.Height;
           Rectangle RectImage = new Rectangle(0,0,bmp.Width,bmp.Height);
           // Locking as Format32bppArgb converts any source format; GDI+ keeps these pixels in
           // memory as B, G, R, A bytes, which is why the upload below says GL_BGRA.
           BitmapData bmpData = bmp.LockBits(RectImage,ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
           OpenGL.glPixelStorei(OpenGLDefs.GL_UNPACK_ALIGNMENT, 4);

           GL.glTexParameteri(OpenGLDefs.GL_TEXTURE_2D, OpenGLDefs.GL_TEXTURE_MIN_FILTER, OpenGLDefs.GL_LINEAR);
           GL.glTexParameteri(OpenGLDefs.GL_TEXTURE_2D, OpenGLDefs.GL_TEXTURE_MAG_FILTER, OpenGLDefs.GL_LINEAR);
           // Clamping to the edge keeps linear filtering near the border from sampling the
           // opposite side.
           GL.glTexParameteri(OpenGLDefs.GL_TEXTURE_2D, OpenGLDefs.GL_TEXTURE_WRAP_S, OpenGLDefs.GL_CLAMP_TO_EDGE);
           GL.glTexParameteri(OpenGLDefs.GL_TEXTURE_2D, OpenGLDefs.GL_TEXTURE_WRAP_T, OpenGLDefs.GL_CLAMP_TO_EDGE);
         
           
           // Each pixel's alpha weighs it against what is already drawn behind it.
           OpenGL.glEnable(OpenGLDefs.GL_BLEND);
           // Blending stays enabled after this method returns and affects all later drawing, not
           // only this texture.
           OpenGL.glBlendFunc(OpenGLDefs.GL_SRC_ALPHA, OpenGLDefs.GL_ONE_MINUS_SRC_ALPHA);


           // Only level 0 is uploaded, with no mipmaps, which the linear minification filter set
           // above does not need.
           GL.glTexImage2D(OpenGLDefs.GL_TEXTURE_2D, 0, (int)OpenGLDefs.GL_RGBA, bmp.Width, bmp.Height, 0, OpenGLDefs.GL_BGRA, OpenGLDefs.GL_UNSIGNED_BYTE, bmpData.Scan0 );
           OpenGL.glGetError();
           // Unlocking only after glTexImage2D keeps Scan0 valid while GL copies the pixels.
           bmp.UnlockBits(bmpData);
           bmp.Dispose();
           return (int)tmp[0];

        }
        public void MyCSPrint(string str)
        {
            System.Console.WriteLine(str);
        }
    }


    /// <summary>
    /// Forwards drawing and mouse events to the root bone, passing the root itself as the sender.
    /// </summary>
    class XBoneAnimation
    {
        public XBone boneRoot;
        public XBoneAnimation(XBone root)
        {
            boneRoot = root;
        }
        public void draw() { boneRoot.draw(); }
        public void OnMouseDown(object sender,MouseEventArgs e)
        {
            boneRoot.OnMouseDown(boneRoot,e);
        }
        public void OnMouseUp(object sender, MouseEventArgs e)
        {
            boneRoot.OnMouseUp(boneRoot, e);
        }
        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            boneRoot.OnMouseMove(boneRoot, e);
        }
    }
    /// <summary>
    /// Pairs a bone with an x, y position; clear drops the bone but leaves x and y unchanged.
    /// </summary>
    public class XStripMenuData
    {
        public XBone bone;
        public int x, y;
        public XStripMenuData()
        {

        }
        public void clear()
        {
            bone = null;
        }
    }

}
