/*
 * Starts the application once and keeps it alive across scenes. Start loads the config and applies
 * sound volumes, then gets static-data JSON either from spreadsheets (in the editor when Offline
 * is off) or from a resource asset, and hands it to ProceedStaticDataAndLaunch. That method builds
 * StaticData around the same Config object and calls ReLaunch, which switches VR mode and runs the
 * Launch coroutine to build the model, view and controller. GlobalSettings supplies the JSON
 * settings used for both config and static data, with bools stored as 1 or 0. The static helpers
 * let other code load or cache static data without a Program instance.
 */
using System.Collections;
using System.IO;
using App.Controllers;
using App.Data;
using App.Models;
using App.Views;
using GoogleDocs;
using HTTP;
using Localization;
using ResourcesManager;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Components.SoundsManager;
using UnityEngine;

public class GlobalSettings
{
    public const string CONFIG_FILE = "configs/config.json";

    /// <summary>
    /// Null and default-valued members are left out when writing, and the two converters replace
    /// the stock handling of every bool and float member.
    /// </summary>
    private static Newtonsoft.Json.JsonSerializerSettings _serializerSettings = new Newtonsoft.Json.JsonSerializerSettings
    {
        TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None,
        NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
        DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore,
        Converters = new System.Collections.Generic.List<Newtonsoft.Json.JsonConverter>() { new BoolConverter(), new FloatConverter() },
    };

    public static Newtonsoft.Json.JsonSerializerSettings SerializerSettings
    {
        get { return _serializerSettings; }
    }

    public class BoolConverter : Newtonsoft.Json.JsonConverter
    {
        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            // True is written as the number 1 and false as 0.
            writer.WriteValue((bool)value ? 1 : 0);
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, System.Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // Only a value whose text is exactly "1" reads as true; "0", "true" or any other text
            // reads as false.
            return string.Equals(reader.Value.ToString(), "1");
        }

        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(bool);
        }
    }

    public class FloatConverter : Newtonsoft.Json.JsonConverter
    {
        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            writer.WriteValue((float)value);
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, System.Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // Text that float.TryParse rejects under the current culture yields 0 instead of an
            // exception; for example "abc" gives 0.
            var v = 0f;
            float.TryParse(reader.Value.ToString(), out v);
            return v;
        }

        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(float);
        }
    }
}

public class Program : MonoBehaviour
{
    /// <summary>
    /// Set by the first Program to run Start; any later copy destroys its own game object.
    /// </summary>
    public static Program Instance;
    
    /// <summary>
    /// When set, the editor also reads static data from the resource asset instead of the
    /// spreadsheets.
    /// </summary>
    public bool Offline;
    /// <summary>
    /// Copied into the loaded config and used as the VR mode on the first ReLaunch.
    /// </summary>
    public OVRSwitcher.OVRMode OVRMode;
    
    private StaticData _staticData;

    private Config _config;
    
    private void Start()
    {
        // Keeps a single instance: a duplicate is destroyed before it loads anything, and only the
        // surviving one is made persistent.
        if (Instance != null && this != Instance)
        {
            Log.Debug("trying to create another one program instance");
            Destroy(this.gameObject);
            return;
        }

        Log.Debug("program start #{0}", this.GetInstanceID());
        Instance = this;

        Utils.SceneData.MakeObjectPersistent(this.gameObject);

        // A missing config file yields a default Config, so the later steps always have one.
        LoadConfig(out _config);
        _config.OVRMode = OVRMode;

        OVRSwitcher.IsOVR();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Sound.MusicVolume = 0; //again, else volume will be on 1
        Sound.VoiceVolume = 0;
        Sound.UIVolume = 0;
        // The config volumes are applied only after the sound cache has been prepared at zero
        // volume.
        SoundProxy.PrepareCache();

        Sound.MusicVolume = _config.MusicVolume;
        Sound.VoiceVolume = _config.VoiceVolume;
        Sound.UIVolume = _config.UIVolume;

        Log.Debug("loading static data...");

        var loader = HTTPLoader.Create(Utils.SceneData.SystemGObject);
        // Online editor runs load the sheets asynchronously and launch from the callback. Builds
        // and offline runs read the asset synchronously, and a missing asset leaves json empty so
        // that default data is used.
        if (Application.isEditor && !Offline)
        {
            var gsloader = new GSLoader(loader);
            gsloader.LoadAllSheets(_config.StaticDataSheetID, ProceedStaticDataAndLaunch);
        }
        else
        {
            var asset = ResourcesManager.Resources.Load(_config.StaticDataPath) as TextAsset;
            string json = string.Empty;
            if (asset != null)
                json = asset.text;

            ProceedStaticDataAndLaunch(json, false);
        }
    }

    /// <summary>
    /// The success flag is not consulted. Whether default data is used depends only on
    /// LoadStaticData's check for empty JSON, and launch proceeds in both cases.
    /// </summary>
    private void ProceedStaticDataAndLaunch(string json, bool success)
    {
        StaticData data;
        if (LoadStaticData(json, out data))
            Log.Debug("loading static data...ok");
        else
            Log.Debug("loading static data...fail");

        // Because _config is shared here, later reads of _staticData.Config see the same object,
        // including the OVRMode set in Start.
        data.Config = _config;
        data.LoadDataFromScene();
        data.UpdateDataFormat();

        _staticData = data;

        // From here on, text lookups go through this StaticData.
        TextResources.SetResourcesAccessHandler(data.TryGetText);

        ReLaunch(null);
    }

    /// <summary>
    /// Passing an InstanceModel carries it into the new launch; null keeps whatever the new Model
    /// starts with.
    /// </summary>
    public void ReLaunch(InstanceModel im)
    {
        // The first call uses the configured mode; later calls reapply the last switched state, so
        // a relaunch keeps the current VR mode.
        if (OVRSwitcher.LastSwitchedState == OVRSwitcher.VRSwitchState.NotSwitched)
            OVRSwitcher.Switch(_config.OVRMode);
        else
            OVRSwitcher.Switch(OVRSwitcher.LastSwitchedState);

        StartCoroutine(Launch(im));        
    }

    private IEnumerator Launch(InstanceModel im)
    {
        Log.Debug("relaunch");

        Log.Debug("init mvc...");

        Scene.DefaultComponentsBase = Utils.SceneData.SystemGObject;
        Utils.SceneData.MakeObjectPersistent(Utils.SceneData.SystemGObject);

        // Both launch counters are incremented on each launch; when no saved PersistentModel is
        // loaded, the one the new Model starts with is used.
        var mm = new Model();
        if (im != null)
            mm.InstanceModel = im;
        mm.InstanceModel.LaunchNumber++;

        var pm = ClientDataController.Load();
        if (pm != null)
            mm.PersistentModel = pm;
        mm.PersistentModel.LaunchNumber++;
        
        Logic.FillModelWithInitialData(mm);
        var vm = new ViewModel();

        var contr = Scene.FindOrCreate<Controller>();
        var view = Scene.FindOrCreate<View>();

        // General components are reset and re-initialized before UpdateSaves, which reads
        // ActiveComponent.Model to save the new persistent data.
        ActiveComponent.ResetGeneralComponents();
        ActiveComponent.InitGeneralComponents(mm, view, contr, vm, _staticData);

        UpdateSaves();

        // The controller is initialized before the wait, while view initialization and running the
        // controller happen only after WaitForOVR finishes.
        contr.Init();

        Log.Debug("init mvc...ok");

        yield return StartCoroutine(WaitForOVR());
        
        view.Init();
        contr.Run();
    }

    public static bool LoadStaticData(string json, out StaticData data)
    {
        // Null or empty JSON gives a default StaticData and returns false; otherwise the
        // deserialized result is returned with true.
        if (string.IsNullOrEmpty(json))
        {
            Log.Warning("loading static data...fail, using default data");
            data = new StaticData();
            return false;
        }
        
        data = Newtonsoft.Json.JsonConvert.DeserializeObject<StaticData>(json, GlobalSettings.SerializerSettings);
        return true;
    }

    public static bool LoadConfig(out Config config)
    {
        string json = string.Empty;
        // The file is read as not-baked text; if that fails, a default Config is returned with
        // false.
        if (ResourcesManager.Resources.LoadNotBakedText(GlobalSettings.CONFIG_FILE, out json))
        {
            config = Newtonsoft.Json.JsonConvert.DeserializeObject<Config>(json, GlobalSettings.SerializerSettings);
            return true;
        }

        config = new Config();
        return false;
    }

    /// <summary>
    /// Follows the same path as the non-editor branch of Start and ProceedStaticDataAndLaunch, for
    /// callers without a Program. It always reads the resource asset and sets no Program state.
    /// </summary>
    public static StaticData LoadStaticData()
    {
        Config cfg;
        LoadConfig(out cfg);

        var asset = ResourcesManager.Resources.Load(cfg.StaticDataPath) as TextAsset;
        string json = string.Empty;
        if (asset != null)
            json = asset.text;

        StaticData data;
        LoadStaticData(json, out data);
        data.Config = cfg;
        data.LoadDataFromScene();
        data.UpdateDataFormat();

        TextResources.SetResourcesAccessHandler(data.TryGetText);
        return data;
    }

    /// <summary>
    /// Loads the spreadsheets through a loader on a temporary object. On success it writes the JSON
    /// to the not-baked path of the configured static data, with a json extension.
    /// </summary>
    public static void DownloadStaticData()
    {
        Config cfg;
        LoadConfig(out cfg);

        var loader = HTTPLoader.Create(new GameObject("downloader"));

        var gsloader = new GSLoader(loader);
        gsloader.LoadAllSheets(cfg.StaticDataSheetID, (json, success) =>
        {
            if (success)
            {
                var p = ResourcesManager.Resources.GetNotBakedPath(cfg.StaticDataPath, "json");
                Log.Debug("caching static data to '{0}'...", p);
                File.WriteAllText(p, json);
            }
            else
            {
                Log.Debug("error");
            }

            // The loader's object is destroyed in both outcomes, once the callback runs.
            DestroyImmediate(loader.gameObject);
        });
    }
    
    /// <summary>
    /// The loop runs at least one frame. It ends early on any key, and otherwise ends once the
    /// summed frame time reaches VRHSWLoadingTimeout; a second fixed wait follows.
    /// </summary>
    private IEnumerator WaitForOVR()
    {
        Log.Debug("waiting ovr...");

        float time = 0;

        do
        {
            if (Input.anyKey)
                break;

            time += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }
        while (time < _staticData.Config.VRHSWLoadingTimeout);
        Log.Debug("waiting ovr...done");

        Log.Debug("waiting for loading timeout...");
        // For example, a LoadingFadeTime of 2 and a multiplier of 4 give a 0.5 second wait.
        yield return new WaitForSeconds(_config.LoadingFadeTime / _config.LoadingPointHideTimeMultiplier);
        Log.Debug("waiting for loading timeout...done");
    }
    

    /// <summary>
    /// Does nothing until the components have a model; it is called after each launch and on quit.
    /// </summary>
    public static void UpdateSaves()
    {
        if (ActiveComponent.Model != null)
            ClientDataController.Save(ActiveComponent.Model.PersistentModel);
    }

    private void OnApplicationQuit()
    {
        UpdateSaves();
    }
}
