// Stand-in for the CsGL.OpenGL binding, which no package registry serves: only the members that
// the editor calls, each handed on to Mesa's off-screen renderer (libOSMesa.so.8).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CsGL.OpenGL
{
    /// <summary>
    /// Renders off-screen into a BGRA buffer the size of the control and paints that buffer.
    /// One OSMesa context serves every control, so textures live as long as the program.
    /// </summary>
    public class OpenGLControl : UserControl
    {
        const string OSMesa = "libOSMesa.so.8";
        [DllImport(OSMesa)] static extern IntPtr OSMesaCreateContextExt(uint format, int depthBits, int stencilBits, int accumBits, IntPtr sharelist);
        [DllImport(OSMesa)] static extern byte OSMesaMakeCurrent(IntPtr ctx, IntPtr buffer, uint type, int width, int height);
        [DllImport(OSMesa)] static extern void OSMesaPixelStore(int pname, int value);
        const uint OSMESA_BGRA = 0x1;
        const int OSMESA_Y_UP = 0x11;

        static IntPtr context = IntPtr.Zero;
        IntPtr buffer = IntPtr.Zero;
        Size bufferSize;
        bool initialized = false;

        public OpenGLControl()
        {
            DoubleBuffered = true;
        }

        protected virtual void InitGLContext() { }

        /// <summary>
        /// A press in the view gives it the keyboard focus, so that key presses reach it.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204;
            if (m.Msg == WM_LBUTTONDOWN || m.Msg == WM_RBUTTONDOWN)
                Focus();
            base.WndProc(ref m);
        }

        public virtual void glDraw() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            Size size = new Size(Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height));
            if (context == IntPtr.Zero)
                context = OSMesaCreateContextExt(OSMESA_BGRA, 0, 0, 0, IntPtr.Zero);
            IntPtr old = IntPtr.Zero;
            if (size != bufferSize)
            {
                old = buffer;
                buffer = Marshal.AllocHGlobal(size.Width * size.Height * 4);
                bufferSize = size;
            }
            OSMesaMakeCurrent(context, buffer, OpenGLDefs.GL_UNSIGNED_BYTE, size.Width, size.Height);
            // The old buffer is freed only once the context draws into the new one.
            Marshal.FreeHGlobal(old);
            OSMesaPixelStore(OSMESA_Y_UP, 0);
            if (!initialized)
            {
                initialized = true;
                InitGLContext();
            }
            glDraw();
            OpenGL.glFinish();
            using (Bitmap frame = new Bitmap(size.Width, size.Height, size.Width * 4, PixelFormat.Format32bppRgb, buffer))
                e.Graphics.DrawImageUnscaled(frame, 0, 0);
            base.OnPaint(e);
        }
    }

    public static class OpenGL
    {
        const string Lib = "libOSMesa.so.8";
        public const uint GL_PROJECTION = 0x1701;
        public const uint GL_MODELVIEW = 0x1700;
        public const uint GL_SMOOTH = 0x1D01;

        [DllImport(Lib)] public static extern void glViewport(int x, int y, int width, int height);
        [DllImport(Lib)] public static extern void glMatrixMode(uint mode);
        [DllImport(Lib)] public static extern void glLoadIdentity();
        [DllImport(Lib)] public static extern void glEnable(uint cap);
        [DllImport(Lib)] public static extern void glDisable(uint cap);
        [DllImport(Lib)] public static extern void glShadeModel(uint mode);
        [DllImport(Lib)] public static extern void glClearColor(float red, float green, float blue, float alpha);
        [DllImport(Lib)] public static extern void glClear(uint mask);
        [DllImport(Lib)] public static extern void glTranslatef(float x, float y, float z);
        [DllImport(Lib)] public static extern void glRotatef(float angle, float x, float y, float z);
        [DllImport(Lib)] public static extern void glBegin(uint mode);
        [DllImport(Lib)] public static extern void glEnd();
        [DllImport(Lib)] public static extern void glColor3f(float red, float green, float blue);
        [DllImport(Lib)] public static extern void glVertex3f(float x, float y, float z);
        [DllImport(Lib)] public static extern void glTexCoord2f(float s, float t);
        [DllImport(Lib)] public static extern void glBindTexture(uint target, uint texture);
        [DllImport(Lib)] public static extern void glPushMatrix();
        [DllImport(Lib)] public static extern void glPopMatrix();
        [DllImport(Lib)] public static extern void glPixelStorei(uint pname, int param);
        [DllImport(Lib)] public static extern void glBlendFunc(uint sfactor, uint dfactor);
        [DllImport(Lib)] public static extern uint glGetError();
        [DllImport(Lib)] internal static extern void glFinish();
        [DllImport(Lib)] internal static extern void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar);
        [DllImport(Lib)] internal static extern void glFrustum(double left, double right, double bottom, double top, double zNear, double zFar);
    }

    public static class GL
    {
        const string Lib = "libOSMesa.so.8";
        [DllImport(Lib)] public static extern void glGenTextures(int n, uint[] textures);
        [DllImport(Lib)] public static extern void glTexParameteri(uint target, uint pname, uint param);
        [DllImport(Lib)] public static extern void glTexImage2D(uint target, int level, int internalformat, int width, int height, int border, uint format, uint type, IntPtr pixels);
    }

    /// <summary>
    /// Done on the same library as the GL calls, so that they reach the OSMesa context.
    /// </summary>
    public static class GLU
    {
        public static void gluOrtho2D(double left, double right, double bottom, double top)
        {
            OpenGL.glOrtho(left, right, bottom, top, -1, 1);
        }
        public static void gluPerspective(double fovy, double aspect, double zNear, double zFar)
        {
            double h = zNear * Math.Tan(fovy * Math.PI / 360);
            OpenGL.glFrustum(-h * aspect, h * aspect, -h, h, zNear, zFar);
        }
    }

    public static class OpenGLDefs
    {
        public const uint GL_DEPTH_TEST = 0x0B71;
        public const uint GL_COLOR_BUFFER_BIT = 0x4000;
        public const uint GL_DEPTH_BUFFER_BIT = 0x0100;
        public const uint GL_TEXTURE_2D = 0x0DE1;
        public const uint GL_LINES = 0x0001;
        public const uint GL_QUADS = 0x0007;
        public const uint GL_UNPACK_ALIGNMENT = 0x0CF5;
        public const uint GL_TEXTURE_MIN_FILTER = 0x2801;
        public const uint GL_TEXTURE_MAG_FILTER = 0x2800;
        public const uint GL_LINEAR = 0x2601;
        public const uint GL_TEXTURE_WRAP_S = 0x2802;
        public const uint GL_TEXTURE_WRAP_T = 0x2803;
        public const uint GL_CLAMP_TO_EDGE = 0x812F;
        public const uint GL_BLEND = 0x0BE2;
        public const uint GL_SRC_ALPHA = 0x0302;
        public const uint GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public const uint GL_RGBA = 0x1908;
        public const uint GL_BGRA = 0x80E1;
        public const uint GL_UNSIGNED_BYTE = 0x1401;
    }
}
