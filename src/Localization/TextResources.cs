using Unity.Components.Logs;

namespace Localization
{
    /// <summary>
    /// Texts by key, looked up through the handler the static data sets (StaticData.TryGetText).
    /// GetString never returns null: on a miss, or before a handler is set, it returns the key.
    /// </summary>
    public static class TextResources
    {
        public delegate bool ResourcesAccessHandler(string key, out string value);

        private static ResourcesAccessHandler _handler;

        public static void SetResourcesAccessHandler(ResourcesAccessHandler handler)
        {
            Log.Debug("text resources: access handler set");
            _handler = handler;
        }

        public static string GetString(string key)
        {
            if (key == null)
                return string.Empty;

            string value;
            if (_handler != null && _handler(key, out value) && value != null)
                return value;

            return key;
        }
    }
}
