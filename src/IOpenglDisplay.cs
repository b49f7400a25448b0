/*
 * Declares the optation mode enum and an init/draw display interface taking OpenGLBase.
 */
namespace AnimationEditor
{
    public enum optation
    {
        none=0,
        transform,
        roatation
    }
    public interface IOpenglDisplay
    {
        void init(OpenGLBase ogb);
        void draw();
    }
}
