/*
 * Swaps material looks when a BBTrigger is entered. On start, each OriginalMaterial's properties
 * are copied into BackupMaterial. The trigger copies NewMaterial's properties into
 * OriginalMaterial, and Revert restores the backup. Revert runs on level load and, in the editor
 * only, on disable, because material assets changed in play mode keep those changes in the editor.
 */
using UnityEngine;
using Unity.Components.Logs;
using Unity.Components.Events;
using Unity.Components.Scene;

public class SwitchVisualEnvironment : MonoBehaviour {

  [System.Serializable]
  public class MaterialSwitch {
    public string Name;
    public Material OriginalMaterial;
    public Material NewMaterial;
    public Material BackupMaterial;
  }

  public MaterialSwitch[] Items;

  public BBTrigger Trigger;

  void Start() {

    if (Trigger == null) {
      // If no trigger is assigned, one is fetched or added on this object.
      Trigger = Scene.GetOrCreate<BBTrigger>(gameObject);
    }

    Trigger.OnEnter.AddListener(OnTrigger);

    Log.Debug("backuping environment...");
    foreach (var i in Items) {

      if (i.OriginalMaterial != null) {
        if (i.BackupMaterial == null) {
          // A new copy is made when no backup is assigned. An assigned backup is overwritten in
          // place.
          i.BackupMaterial = new Material(i.OriginalMaterial);
        } else {
          i.BackupMaterial.CopyPropertiesFromMaterial(i.OriginalMaterial);
        }
      }
    }
    Log.Debug("backuping environment...done");

  }

  void OnTrigger(Trigger sender) {
    Log.Debug("switching environment...");
    foreach (var i in Items) {
      if (i.OriginalMaterial != null) {
        // Entries without an OriginalMaterial are skipped, both here and in Revert.
        i.OriginalMaterial.CopyPropertiesFromMaterial(i.NewMaterial);
      }
    }
    Log.Debug("switching environment...done");
  }

  void Revert() {
    Log.Debug("reverting environment...");
    foreach (var i in Items) {
      if (i.OriginalMaterial != null) {
        i.OriginalMaterial.CopyPropertiesFromMaterial(i.BackupMaterial);
      }
    }
    Log.Debug("reverting environment...done");
  }

  void OnDisable() {
    if (Application.isEditor) {
      Revert();
    }
  }

  void OnLevelWasLoaded() {
    Revert();
  }

}
