/*
 * Pairs an XFrame with x/y coordinates; clear resets all three to null and zero.
 */
namespace AnimationEditor
{
    public class CmsData
    {
        public XFrame frame=null;
        public int x=0;
        public int y=0;
        public CmsData() { }
        public void clear()
        {
            frame = null;
            x = 0; y = 0;
        }
    }
}
