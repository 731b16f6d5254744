/*
 * Plain data records for meta objects: a roll pool entry naming a type, and a static description
 * whose Items list StaticData.FillItems builds from the comma-separated ItemTypes.
 */
using Unity.Components.Scene;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App.Data
{
    public class MetaObjectPoolItem
    {
        public MetaObjectType Type;
    }

    public class MetaObjectData
    {
        public MetaObjectType Type;
        public string Name;
        public string Description;
        public int Cost;
        public int K1;
        public string ItemTypes;
        public List<ItemData> Items;
    }
}
