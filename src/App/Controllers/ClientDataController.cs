/*
 * Saves and loads a PersistentModel as JSON stored in PlayerPrefs under one fixed key, using the
 * same GlobalSettings serializer settings in both directions. Load returns null when the key is
 * missing or the text fails to deserialize, and logs a warning in the second case. Save ignores
 * null and writes the data to disk immediately through PlayerPrefs.Save.
 */
using App.Models;
using Newtonsoft.Json;
using Unity.Components.Logs;
using UnityEngine;

namespace App.Controllers
{
    public class ClientDataController
    {
        private const string APP_KEY = "NIVALVR_R2_KEY";

        public static PersistentModel Load()
        {
            if (PlayerPrefs.HasKey(APP_KEY))
            {
                var str = PlayerPrefs.GetString(APP_KEY);
                try
                {
                    Log.Debug("loaded: {0}", str);
                    return JsonConvert.DeserializeObject<PersistentModel>(str, GlobalSettings.SerializerSettings);
                }
                catch
                {
                    Log.Warning("unable to read persistent data");
                }
            }

            return null;
        }

        public static void Save(PersistentModel data)
        {
            if (data != null)
            {
                var j = JsonConvert.SerializeObject(data, Formatting.None, GlobalSettings.SerializerSettings);
                Log.Debug("saved: {0}", j);
                PlayerPrefs.SetString(APP_KEY, j);
                PlayerPrefs.Save();
            }
        }
    }
}
