// Engine stand-in: Instantiate (hierarchy copy with reference remapping) and the serialized-field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Copies objects the way the engine's serializer does: a script keeps its serialized fields (public or
	/// [SerializeField], arrays and lists copied, [Serializable] classes deep-copied, references into the copied
	/// hierarchy remapped to the copies); other script fields keep their initial values. Engine components copy all fields.
	/// </summary>
	internal static class Cloner
	{
		const int MaxDepth = 7;
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, (Vector3 position, Quaternion rotation)? place)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go)
				return CloneGameObject(go, place, out _);
			if (original is Component component)
			{
				CloneGameObject(component.gameObject, place, out var map);
				return map[component];
			}
			var copy = original.ShallowCopy();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CloneGameObject(GameObject original, (Vector3 position, Quaternion rotation)? place, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			var root = CopyTree(original, null, map, pairs);
			root.name = original.name + "(Clone)";
			root.transform.position = place?.position ?? original.transform.position;
			root.transform.rotation = place?.rotation ?? original.transform.rotation;
			foreach (var (from, to) in pairs)
				CopyFields(from, to, map);
			if (root.activeInHierarchy)
				EngineLoop.Activate(root);
			return root;
		}

		static GameObject CopyTree(GameObject source, GameObject parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(source.name);
			map[source] = go;
			go.tag = source.tag;
			go.layer = source.layer;
			go.hideFlags = source.hideFlags;
			go.SetActive(source.activeSelf);
			var from = source.transform;
			var to = go.transform;
			if (from is RectTransform rectFrom)
			{
				// Only anchorMin, anchorMax and sizeDelta carry over to the new RectTransform,
				// beside the local pose copied below; the pivot and other rect settings keep their
				// defaults in this stub, unlike Unity, which copies the whole RectTransform.
				var rectTo = (RectTransform)go.ReplaceTransform(typeof(RectTransform));
				rectTo.anchorMin = rectFrom.anchorMin;
				rectTo.anchorMax = rectFrom.anchorMax;
				rectTo.sizeDelta = rectFrom.sizeDelta;
				to = rectTo;
			}
			map[from] = to;
			if (parent != null)
				to.SetParent(parent.transform, false);
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			foreach (var c in source.ComponentList)
			{
				if (c is Transform || c._destroyed)
					continue;
				var copy = go.CreateComponent(c.GetType());
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (Transform child in from)
				CopyTree(child.gameObject, go, map, pairs);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b)
				((Behaviour)to).enabled = b.enabled;
			bool script = from is MonoBehaviour;
			for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (script && !IsSerialized(f))
						continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
				}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out var mapped) ? mapped : o;
				case string _:
				// Any struct is returned as it stands, so object references inside it still point
				// at the originals, unlike Unity, which copies a [Serializable] struct field by
				// field and remaps those references.
				case ValueType _:
					return value;
				case Array array:
					var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++)
						newArray.SetValue(CopyValue(array.GetValue(i), map, depth), i);
					return newArray;
			}
			var type = value.GetType();
			if (IsList(type))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value)
					list.Add(CopyValue(item, map, depth));
				return list;
			}
			// The copy takes the value's runtime type, and a null list or array element stays
			// null; Unity serializes by the declared field type and puts new instances in place of
			// such nulls.
			if (IsSerializableClass(type) && depth < MaxDepth)
			{
				var copy = CreateInstance(type);
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (var f in t.GetFields(Fields))
						if (IsSerialized(f))
							f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}

		/// <summary>After AddComponent: null serialized arrays, lists and [Serializable] class fields of a script get empty instances.</summary>
		internal static void FillSerializedNulls(Component component)
		{
			if (component is MonoBehaviour)
				for (var t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					FillNulls(component, t, 0);
		}

		static void FillNulls(object target, Type declaring, int depth)
		{
			foreach (var f in declaring.GetFields(Fields))
			{
				if (!IsSerialized(f) || f.GetValue(target) != null)
					continue;
				var type = f.FieldType;
				if (type.IsArray)
					f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
				else if (IsList(type))
					f.SetValue(target, Activator.CreateInstance(type));
				else if (IsSerializableClass(type) && depth < MaxDepth)
				{
					var value = CreateInstance(type);
					for (var t = type; t != null && t != typeof(object); t = t.BaseType)
						FillNulls(value, t, depth + 1);
					f.SetValue(target, value);
				}
			}
		}

		static bool IsSerialized(FieldInfo f) =>
			(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral
			&& IsSerializableType(f.FieldType, true);

		static bool IsSerializableType(Type type, bool allowCollection)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType || typeof(Object).IsAssignableFrom(type))
				return true;
			if (type.IsArray)
				return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
			if (IsList(type))
				return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
			return IsSerializableClass(type);
		}

		static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

		static bool IsSerializableClass(Type type) =>
			type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
			&& !typeof(Delegate).IsAssignableFrom(type) && !typeof(Object).IsAssignableFrom(type)
			&& !(type.Namespace ?? "").StartsWith("System");

		static object CreateInstance(Type type) =>
			type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
	}
}
