using System;
using UnityEngine;

/// <summary>
/// Логика блендинга (умного слежения одного объекта за другим объектом/объектами)
/// Применяется, когда один объект нужно таргетить (смотреть) одновременно на 2 объекта
/// или на 1 объект, но чтобы он не таргетил меняя положение себя при отдалении таргета
/// </summary>
[ExecuteInEditMode]
public class BlendTransform : MonoBehaviour
{
    /// <summary>
    /// Узел за которыми будет следить таргет
    /// </summary>
    public BlendNode[] Nodes;
    /// <summary>
    /// Таргеты
    /// </summary>
    public GameObject[] Followers;

    /// <summary>
    /// Устанавливаем (если не установлены) смежные узлы
    /// </summary>
	void Start()
    {
        // Nodes without an Object are looked up by Name with GameObject.Find, which finds only
        // active objects.
        foreach (var node in this.Nodes)
        {                
            node.Init();
        }        
    }

    /// <summary>
    /// На каждом кадре обновляем позицию таргетов, если они назначены, исходя из позиций смежных узлов
    /// </summary>
	void Update()
    {
        // Weighted average of node positions. Weights 1 and 3 place followers a quarter of the way
        // from the first node to the second.
        float wsum = 0;
        foreach (var n in this.Nodes)
        {
            if (n != null)
                wsum += n.Weight;
        }

        // With all weights zero, using 1 avoids division by zero; every NormalizedWeight becomes
        // zero and followers go to the world origin.
        if (wsum == 0)
            wsum = 1;

        var p = Vector3.zero;

        foreach (var n in this.Nodes)
        {
            // A node with no Object still counts in the sum but adds no position, so the result is
            // pulled toward the origin.
            if (n != null && n.Object != null)
            {
                n.NormalizedWeight = n.Weight / wsum;
                p += n.Object.position * n.NormalizedWeight;
            }
        }
        
        foreach (var follower in Followers)
        {
            if (follower != null)
            {
                // Only position is written; rotation is left alone. ExecuteInEditMode makes this
                // run in the editor too.
                follower.transform.position = p;
            }
        }
    }

    /// <summary>
    /// Разновидность (фабрика) трансформов
    /// </summary>
    [Serializable]
    public class BlendNode
    {
        /// <summary>
        /// Узел
        /// </summary>
        public Transform Object;
        /// <summary>
        /// Имя узла
        /// </summary>
        public string Name;
        /// <summary>
        /// Отнормализованный вес
        /// </summary>
        public float Weight = 1f;


        /// <summary>
        /// Инициализация узла
        /// </summary>
        public void Init()
        {
            if (this.Object == null)
            {
                var go = GameObject.Find(this.Name);
                if (go != null)
                {
                    this.Object = go.transform;
                }
            }
        }
        
        public float NormalizedWeight = 1.0f;
    }
}
