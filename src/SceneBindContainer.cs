using System;
using System.Collections.Generic;
using System.Reflection;
using Unity.Components.Logs;
using Unity.Components.UI;
using Log = Unity.Components.Logs.Log;
using Unity.Components.Scene;
using UnityEngine;
using GameObject = UnityEngine.GameObject;

/// <summary>
/// Marks a field to be filled from the scene by SceneBindContainer.BindObjects.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property,
		AllowMultiple = false, Inherited = true)]
public class SceneBindAttribute : Attribute
{
	public SceneBindAttribute(Type type)
	{
		Type = type;
	}
	
	/// <summary>
	/// The parameterless form creates the component when absent; the Type and path-only forms do
	/// not.
	/// </summary>
	public SceneBindAttribute()
	{
		CreateIfNotExist = true;
	}
	
	public SceneBindAttribute(bool createIfNotExist)
	{
		CreateIfNotExist = createIfNotExist;
	}
	
	public SceneBindAttribute(string path)
	{
		Path = path;
	}
	
	public SceneBindAttribute(string path, bool createIfNotExist)
	{
		Path = path;
		CreateIfNotExist = createIfNotExist;
	}
	
	public SceneBindAttribute(string path, bool createIfNotExist, bool forceToGlobalSearch)
	{
		Path = path;
		CreateIfNotExist = createIfNotExist;
		ForceToGlobalSearch = forceToGlobalSearch;
	}
	
	public  string            Path { get; private set; }
	public  bool              CreateIfNotExist { get; private set; }
	public  bool              ForceToGlobalSearch { get; private set; }
	public  Type              Type { get; private set; }
}

/// <summary>
/// Subclasses get their SceneBind fields filled when constructed.
/// </summary>
public class SceneBindContainer
{
	public SceneBindContainer()
	{
		BindObjects(this);
	}
	
	public static SceneBindAttribute[]  GetAttributes(FieldInfo info)
	{
		return info.GetCustomAttributes(typeof(SceneBindAttribute), true) as SceneBindAttribute[];
	}
	
	//
	//
	// Public API
	//
	//
	
	public static List<UnityEngine.Object>  BindObjects(object o)
	{
		return BindObjects(o, null);
	}
	
	/// <summary>
	/// Fills every SceneBind field of o, public or not, and returns the objects bound; null o gives
	/// null. With a path the object is looked up by path, globally when bindingBase is null or
	/// ForceToGlobalSearch is set, else under bindingBase; without one by type.
	/// </summary>
	public static List<UnityEngine.Object>  BindObjects(object o, Transform bindingBase)
	{
		if (o == null)
		{
			return null;
		}
		var        type = o.GetType();
		var        result = new List<UnityEngine.Object>();
		foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			foreach (var attribute in GetAttributes(field))
			{
				UnityEngine.Object obj;
				var        t = attribute.Type;
				// Attribute Type, when given, overrides the field's type for lookup.
				if (t == null)
				{
					t = field.FieldType;
				}
				if (!string.IsNullOrEmpty(attribute.Path))
				{
					Transform    item;
					if (bindingBase == null || attribute.ForceToGlobalSearch)
					{
						item = Scene.GetObject(attribute.Path, typeof(Transform)) as Transform;
					}
					else
					{
						item = Scene.GetChild(bindingBase, attribute.Path, typeof(Transform)) as Transform;
					}
					if (item == null)
					{
						// A missing path is skipped silently: no warning and the field is left as
						// it was.
						continue;
					}
					var        go = item.gameObject;
					if (attribute.CreateIfNotExist)
					{
						obj = Scene.GetOrCreate(go, t);
					}
					else
					{
						obj = Scene.Get(go, t);
					}
				}
				else
				{
					if (attribute.CreateIfNotExist)
					{
						obj = Scene.FindOrCreate(t, bindingBase);
					}
					else
					{
						obj = Scene.Find(t, bindingBase);
					}
				}
				field.SetValue(o, obj);
				// Reads back the field to report and collect what was actually bound.
				var        value = field.GetValue(o) as UnityEngine.Object;
				if (value != null)
				{
					result.Add(value);
				}
				else
				{
					Log.Warning("unable to bind '{0}', not found", attribute.Path);
				}
			}
		}
		return result;
	}
}
