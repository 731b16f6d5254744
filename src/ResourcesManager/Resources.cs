using System.IO;
using Unity.Components.Logs;
using UnityEngine;

namespace ResourcesManager
{
    /// <summary>
    /// Baked resources (UnityEngine.Resources) and not-baked files kept in one folder beside the
    /// data folder ("NotBaked"): the config ("configs/config.json") and the static data downloaded
    /// from the sheets ("data.json"). A not-baked json file with the path of a resource is loaded
    /// in place of the baked one.
    /// </summary>
    public static class Resources
    {
        private const string NOT_BAKED_FOLDER = "NotBaked";
        private const string NOT_BAKED_TEXT_EXTENSION = "json";

        private static string NotBakedFolder
        {
            get { return Path.GetFullPath(Path.Combine(Application.dataPath, "..", NOT_BAKED_FOLDER)); }
        }

        /// <summary>
        /// The cached not-baked file of the path as a TextAsset when it exists, else the baked
        /// resource (null when there is none).
        /// </summary>
        public static Object Load(string path)
        {
            var file = NotBakedFile(path, NOT_BAKED_TEXT_EXTENSION);
            if (File.Exists(file))
            {
                Log.Debug("resources: '{0}' loaded from not baked '{1}'", path, file);
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }

            return UnityEngine.Resources.Load(path);
        }

        /// <summary>
        /// Reads a file under the not-baked folder; false (and an empty text) when it is absent.
        /// </summary>
        public static bool LoadNotBakedText(string relPath, out string text)
        {
            var file = Path.Combine(NotBakedFolder, relPath);
            if (!File.Exists(file))
            {
                Log.Debug("resources: no not baked '{0}'", file);
                text = string.Empty;
                return false;
            }

            text = File.ReadAllText(file);
            return true;
        }

        /// <summary>
        /// Where the not-baked file of a resource path is kept; its folder is created, so the
        /// caller can write the file at once.
        /// </summary>
        public static string GetNotBakedPath(string path, string ext)
        {
            var file = NotBakedFile(path, ext);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return file;
        }

        private static string NotBakedFile(string path, string ext)
        {
            return Path.Combine(NotBakedFolder, path + "." + ext);
        }
    }
}
