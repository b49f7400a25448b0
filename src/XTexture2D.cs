/*
 * Wraps one GL texture with its source file name and pixel size, draws pixel rectangles of it as
 * textured quads, and writes or reads the name and size as XML. Neither XML method touches the
 * texture id.
 */
using CsGL.OpenGL;
using System.Drawing.Imaging;
using System.Xml;
namespace AnimationEditor
{
    public class XTexture2D
    {
        public int texture;
        public string texture_name;
        public int height;
        public int width;
        public XTexture2D(string fileName, OpenGLBase glcontext)
        {
            texture = glcontext.LoadTexture(fileName, ref width, ref height);
            texture_name = fileName;
        }
        public XTexture2D()
        { }

        /// <summary>
        /// Divides source pixels by the texture size and destination pixels by s_width and s_height
        /// to reach the 0..1 space of the projection; on a 64 by 64 texture source x 32 gives 0.5,
        /// and destination x 400 on an 800 wide screen gives 0.5.
        /// </summary>
        public void draw(float destX, float destY, float srcX, float srcY, float w, float h, float s_width, float s_height)
        {
            OpenGL.glEnable(OpenGLDefs.GL_TEXTURE_2D);
            OpenGL.glBindTexture(OpenGLDefs.GL_TEXTURE_2D, (uint)texture);
            OpenGL.glColor3f(1, 1, 1);
            OpenGL.glBegin(OpenGLDefs.GL_QUADS);

            // The bottom vertex takes the larger v because the bitmap's top row is uploaded first
            // and sits at v 0, which keeps the image upright.
            OpenGL.glTexCoord2f(srcX / width, (srcY + h) / height);
            OpenGL.glVertex3f(destX / s_width, destY / s_height, 0);

            OpenGL.glTexCoord2f((srcX + w) / width, (srcY + h) / height);
            OpenGL.glVertex3f((destX + w) / s_width, destY / s_height, 0);

            OpenGL.glTexCoord2f((srcX + w) / width, srcY / height);
            OpenGL.glVertex3f((destX + w) / s_width, (destY + h) / s_height, 0);

            OpenGL.glTexCoord2f(srcX / width, srcY / height);
            OpenGL.glVertex3f(destX / s_width, (destY + h) / s_height, 0);

            OpenGL.glEnd();
            OpenGL.glDisable(OpenGLDefs.GL_TEXTURE_2D); 
        }


        public virtual void writeXml(XmlTextWriter tw)
        {
            tw.WriteStartElement(XGData.Tag_Texture);
            XmlHelp.writeString(tw, "texturename", this.texture_name, "");
            XmlHelp.writeInt(tw, "width", this.width, 0);
            XmlHelp.writeInt(tw, "height", this.height, 0);
            tw.WriteEndElement();
        }
        /// <summary>
        /// Only the name and size are restored; the texture id keeps its current value.
        /// </summary>
        public void readXml(XmlElement e)
        {
            XmlHelp.readString(e, "texturename", ref texture_name);
            XmlHelp.readInt(e, "width", ref width);
            XmlHelp.readInt(e, "height", ref height);
        }
    }
}
