/*
 * Caches textures by file name in a lazily created single instance, loading each name through the
 * stored OpenGL control on its first request, so setOpenglContext must be called before the first
 * uncached getTexture.
 */
using System.Collections.Generic;

namespace AnimationEditor
{
    class XTextureMrg
    {
        static XTextureMrg instance = null;

        private OpenGLBase openglContext;

        private Dictionary<string, XTexture2D> dic_texture = new Dictionary<string, XTexture2D> ();
        
        public XTextureMrg(){}
        public static XTextureMrg getInstance()
        {
            if (instance == null)
            {
                instance = new XTextureMrg();
               
            }
            return instance;
        }

        public void setOpenglContext(OpenGLBase ogb)
        {
            openglContext = ogb;
        }
        /// <summary>
        /// Keys are compared as exact strings, so two different paths to one file load two
        /// textures.
        /// </summary>
        public XTexture2D getTexture(string name)
        {
            if (dic_texture.ContainsKey(name))
            {
                return dic_texture[name];
            }
            else
            {
                XTexture2D texture = new XTexture2D(name, openglContext);
                dic_texture.Add(name, texture);
                return texture;
            }
        }
    }
}
