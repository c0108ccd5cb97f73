using System.IO;
using UnityEngine;

namespace Plugins.Extensions.CrossPromoModule.Classes
{
    /// <summary>
    /// The icons of one manifest version, kept under Application.persistentDataPath.
    /// </summary>
    public class CrossPromoOnDisk
    {
        private readonly string _folder = Path.Combine(Application.persistentDataPath, "crosspromo");

        private string VersionPath => Path.Combine(_folder, "version");

        /// <summary>
        /// True when version is the stored one; otherwise stores it and answers false.
        /// </summary>
        public bool IsSameVersion(int version)
        {
            if (File.Exists(VersionPath) && File.ReadAllText(VersionPath) == version.ToString())
                return true;

            Directory.CreateDirectory(_folder);
            File.WriteAllText(VersionPath, version.ToString());
            return false;
        }

        public void SavePicture(string name, Texture2D texture)
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllBytes(PicturePath(name), texture.EncodeToPNG());
        }

        /// <summary>
        /// Null when the picture is not on disk.
        /// </summary>
        public Texture2D LoadPicture(string name)
        {
            if (!File.Exists(PicturePath(name))) return null;

            var texture = new Texture2D(2, 2);
            return texture.LoadImage(File.ReadAllBytes(PicturePath(name))) ? texture : null;
        }

        private string PicturePath(string name) => Path.Combine(_folder, name + ".png");
    }
}
