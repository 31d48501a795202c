// Stand-in for the pendant's application framework: texts and images from a resource assembly.
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;

namespace DRAVEVIO.Robotics.Tps.Resources
{
    public class TpsResourceManager
    {
        private readonly Assembly _assembly;
        private readonly ResourceManager _strings;

        public TpsResourceManager(string baseName, Assembly assembly)
        {
            _assembly = assembly;
            _strings = new ResourceManager(baseName, assembly);
        }

        /// <summary>The text with that id, or null if there is none.</summary>
        public string GetString(string id)
        {
            return _strings.GetString(id);
        }

        /// <summary>The image embedded under that bare file name, or null if there is none.</summary>
        public Image GetImage(string name)
        {
            using (Stream stream = _assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                {
                    return null;
                }
                using (Image image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
        }
    }
}
