/*
 * Binds fields to scene objects through reflection. SceneBindAttribute marks a field with an
 * optional path, type and flags. BindObjects walks an object's instance fields and resolves each
 * marked one through Scene, either by path (globally or under a given base) or by type. It writes
 * the result into the field and returns the objects that were bound. Subclasses of
 * SceneBindContainer are bound by the base constructor.
 */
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
/// One attribute at most per member, inherited by overriding members.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property,
		AllowMultiple = false, Inherited = true)]
public class SceneBindAttribute : Attribute
{
	/// <summary>
	/// Looks up this type instead of the field's type; CreateIfNotExist stays false.
	/// </summary>
	public SceneBindAttribute(Type type)
	{
		Type = type;
	}
	
	/// <summary>
	/// A bare [SceneBind] picks this overload over the all-optional one, so it creates the object
	/// when it is missing.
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
	
	/// <summary>
	/// The named form. logException: log an error when the path is missing; startActive: find the
	/// object by path even when inactive, and activate it; weak: no warning when not bound;
	/// recursive: as forceToGlobalSearch; isOptional: never create, no warning when absent (so it
	/// folds into createIfNotExist and weak).
	/// </summary>
	public SceneBindAttribute(string path = null, bool createIfNotExist = false, bool forceToGlobalSearch = false,
		bool logException = false, bool startActive = false, bool weak = false, bool recursive = false,
		bool isOptional = false)
	{
		Path = path;
		CreateIfNotExist = createIfNotExist && !isOptional;
		ForceToGlobalSearch = forceToGlobalSearch || recursive;
		LogException = logException;
		StartActive = startActive;
		Weak = weak || isOptional;
	}
	
	/// <summary>
	/// Private setters: only the constructors set these values.
	/// </summary>
	public  string            Path { get; private set; }
	public  bool              CreateIfNotExist { get; private set; }
	public  bool              ForceToGlobalSearch { get; private set; }
	public  Type              Type { get; private set; }
	public  bool              LogException { get; private set; }
	public  bool              StartActive { get; private set; }
	public  bool              Weak { get; private set; }
}

public class SceneBindContainer
{
	/// <summary>
	/// Derived field initializers run before this call and derived constructor bodies after it, so
	/// binding overwrites initializer values.
	/// </summary>
	public SceneBindContainer()
	{
		BindObjects(this);
	}
	
	public static SceneBindAttribute[]  GetAttributes(FieldInfo info)
	{
		// Returns the field's SceneBind attributes, including inherited ones.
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
	
	public static List<UnityEngine.Object>  BindObjects(object o, Transform bindingBase)
	{
		// A null object yields null, not an empty list.
		if (o == null)
		{
			return null;
		}
		var        type = o.GetType();
		var        result = new List<UnityEngine.Object>();
		// Private fields declared in base classes are not returned by GetFields, so they are not
		// bound.
		foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			foreach (var attribute in GetAttributes(field))
			{
				UnityEngine.Object obj;
				// With no type on the attribute, the field's own type is used.
				var        t = attribute.Type;
				if (t == null)
				{
					t = field.FieldType;
				}
				if (!string.IsNullOrEmpty(attribute.Path))
				{
					Transform    item;
					// Search is scene-wide when there is no base or ForceToGlobalSearch is set;
					// otherwise the path is resolved under the base.
					if (bindingBase == null || attribute.ForceToGlobalSearch)
					{
						item = Scene.GetObject(attribute.Path, typeof(Transform)) as Transform;
						// The inactive fallback exists only in the scene-wide branch.
						if (item == null && attribute.StartActive)
						{
							item = FindInactive(attribute.Path);
						}
					}
					else
					{
						item = Scene.GetChild(bindingBase, attribute.Path, typeof(Transform)) as Transform;
					}
					if (item == null)
					{
						// A missing path is skipped: the field is left as it was, and only
						// LogException reports it.
						if (attribute.LogException)
						{
							Log.Error("unable to bind {0} {1}: path '{2}' not found", t.Name, field.Name, attribute.Path);
						}
						continue;
					}
					var        go = item.gameObject;
					// Activates the found object even if it was reached by the normal lookup.
					if (attribute.StartActive)
					{
						go.SetActive(true);
					}
					// With a path, the component is fetched on that object, or added when
					// CreateIfNotExist is set.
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
					// Without a path, the object is found by type, with the base (possibly null)
					// passed to Scene.
					if (attribute.CreateIfNotExist)
					{
						obj = Scene.FindOrCreate(t, bindingBase);
					}
					else
					{
						obj = Scene.Find(t, bindingBase);
					}
				}
				// A null result is written too, clearing any earlier value in the field.
				field.SetValue(o, obj);
				// Reading the field back means the returned list holds what the field actually
				// holds. Unity's null check also treats destroyed objects as null.
				var        value = field.GetValue(o) as UnityEngine.Object;
				if (value != null)
				{
					result.Add(value);
				}
				else if (!attribute.Weak)
				{
					Log.Warning("unable to bind {0} {1}, not found", t.Name, field.Name);
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Transform.Find sees inactive children, so the path is looked for under every active object.
	/// </summary>
	static Transform FindInactive(string path)
	{
		// FindObjectsOfType returns only active objects, so each one is asked for the path below
		// it. The first match wins, and every transform in the scene may be scanned.
		foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			var item = t.Find(path);
			if (item != null)
			{
				return item;
			}
		}
		return null;
	}
}
