/*
 * Draws black helper lines and crosses, dividing pixel positions by XGData.screen_widht and
 * screen_height. Each call leaves texturing disabled and the colour black, so later textured
 * drawing must re-enable and recolour.
 */
using CsGL.OpenGL;

namespace AnimationEditor
{
    /// <summary>
    /// Guide lines in the view's pixels, drawn in black into the 0..1 ortho space.
    /// </summary>
    class OpenglHelp
    {
        public static void drawCross(float x, float y, float size)
        {
            // The arms span size in total, so size 20 at (100, 50) runs x 90 to 110 and y 40 to
            // 60.
            drawLine(x - size / 2, y, x + size / 2, y);
            drawLine(x, y - size / 2, x, y + size / 2);
        }
        public static void drawLine(float x1, float y1, float x2, float y2)
        {
            OpenGL.glDisable(OpenGLDefs.GL_TEXTURE_2D);
            OpenGL.glColor3f(0, 0, 0);
            OpenGL.glBegin(OpenGLDefs.GL_LINES);
            // With screen_widht 800, x1 = 400 maps to 0.5.
            OpenGL.glVertex3f(x1 / XGData.screen_widht, y1 / XGData.screen_height, 0);
            OpenGL.glVertex3f(x2 / XGData.screen_widht, y2 / XGData.screen_height, 0);
            OpenGL.glEnd();
        }
    }
}
