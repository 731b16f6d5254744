using UnityEngine;

namespace App.Data
{
    /// <summary>
    /// Scene-held tree parameters, added to the static data by StaticData.LoadDataFromScene.
    /// </summary>
    public class TreeGenerationParamsHolder : MonoBehaviour
    {
        public TreeGenerationParams Params;
    }
}
