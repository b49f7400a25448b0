using System;
using System.Drawing;
using System.IO;

namespace AnimationEditor.Tests
{
    /// <summary>
    /// A fresh working folder for one test, holding Image/rb.png: 16x8, its left half red and
    /// its right half blue.
    /// </summary>
    sealed class WorkFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly string previous = Environment.CurrentDirectory;

        public WorkFolder()
        {
            Directory.CreateDirectory(System.IO.Path.Combine(Path, "Image"));
            using (Bitmap image = new Bitmap(16, 8))
            {
                for (int x = 0; x < 16; x++)
                    for (int y = 0; y < 8; y++)
                        image.SetPixel(x, y, x < 8 ? Color.Red : Color.Blue);
                image.Save(System.IO.Path.Combine(Path, "Image", "rb.png"));
            }
            Environment.CurrentDirectory = Path;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
            Directory.Delete(Path, true);
        }
    }
}
