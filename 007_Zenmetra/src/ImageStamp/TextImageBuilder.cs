using System.Drawing;
using System.IO;

namespace ImageStamp
{
    /// <summary>
    /// Loads the pictures that print templates and the designer's image items place. Written from its
    /// callers (the class itself is not in the repository): a missing file gives null, which every
    /// caller skips. The second argument (true from the designer, false when printing) changes
    /// nothing here; the callers do not show what it selected.
    /// </summary>
    internal static class TextImageBuilder
    {
        internal static Bitmap LoadImage(string path, bool flag)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            // Copied out of the file, so the picture file is not held open.
            using (var stream = new MemoryStream(File.ReadAllBytes(path)))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }
    }
}
