using UnityEngine;

/// <summary>
/// Класс для линии. Линии - такие разделяющие линии между сценами "шапка", основной контент и "футер"
/// </summary>
public class Line : MonoBehaviour
{
    /// <summary>
    /// Старт линии
    /// </summary>
    public Transform S;
    /// <summary>
    /// Конец линии
    /// </summary>
    public Transform E;

    /// <summary>
    /// Отступ
    /// </summary>
    public float Offset;    

    /// <summary>
    /// Обновка линии
    /// </summary>
    public virtual void Refresh()
    {        
    }

    /// <summary>
    /// Обновление материала
    /// </summary>
    /// <param name="m">Обновленный материал</param>
    public virtual void SetMaterial(Material m)
    {        
    }

    /// <summary>
    /// Установка материала на линию
    /// </summary>
    /// <param name="go">Объект на котором необходимо обновить материал</param>
    /// <param name="m">Материал</param>
    protected void SetMaterial(GameObject go, Material m)
    {
        // Only active descendants are included, and only the first material slot of each renderer
        // is replaced.
        foreach (var mr in go.GetComponentsInChildren<MeshRenderer>())
        {
            if (mr != null)
                mr.material = m;
        }
    }
}
