using System.IO;
using UnityEngine;

namespace dorrono.unity.Eox {
    public class TextureLoader {
        /// <summary>
        /// normalMap is accepted for callers of the original loader; the image is loaded as it is.
        /// </summary>
        public static Texture2D LoadTexture(string path, bool normalMap) {
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(path));
            texture.name = Path.GetFileNameWithoutExtension(path);
            return texture;
        }
    }
}
