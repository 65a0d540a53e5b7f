// Stand-in for Unity's Instantiate (UnityEngine): a deep copy of a hierarchy with its components. Scripts
// keep their serialized fields (public or [SerializeField]) and start the rest from their initialisers, as a
// Unity prefab does; references into the copied hierarchy are pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject source = comp != null ? comp.gameObject : original as GameObject;
			if (source == null) return original.CloneAsset();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(source.transform, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);

			root.name = source.name + "(Clone)";
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			if (root.activeInHierarchy && !root.m_isAsset) Host.ActivationChanged(root, false);
			return comp != null ? map[comp] : root;
		}

		private static GameObject CopyTree(Transform src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject s = src.gameObject;
			GameObject d = new GameObject(s.name);
			d.m_activeSelf = parent == null ? false : s.m_activeSelf;
			d.tag = s.tag;
			d.layer = s.layer;
			Transform dt = d.transform;
			if (parent != null)
			{
				dt.m_parent = parent;
				parent.m_children.Add(dt);
			}
			dt.m_localPosition = src.m_localPosition;
			dt.m_localRotation = src.m_localRotation;
			dt.m_localScale = src.m_localScale;
			map[s] = d;
			map[src] = dt;
			foreach (Component c in s.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				d.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.m_children) CopyTree(child, dt, map);
			if (parent == null) d.m_activeSelf = s.m_activeSelf;
			return d;
		}

		private static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!engine && !IsSerialized(f)) continue;
					object value;
					if (TryConvert(f.GetValue(src), f.FieldType, map, engine, out value)) f.SetValue(dst, value);
				}
			}
			if (src is Behaviour) ((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
		}

		private static bool IsSerialized(FieldInfo f)
		{
			if (f.IsPublic) return true;
			return f.GetCustomAttribute<SerializeField>() != null;
		}

		private static bool TryConvert(object value, Type type, Dictionary<Object, Object> map, bool engine, out object result)
		{
			result = value;
			// A null is kept null here, whereas Unity's serializer gives the copy a new default
			// instance for a null field of a custom serializable class.
			if (value == null) return true;
			Type vt = value.GetType();
			if (vt.IsPrimitive || vt.IsEnum || value is string || vt.IsValueType) return true;
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				if (map.TryGetValue(obj, out mapped)) result = mapped;
				return true;
			}
			if (vt.IsArray)
			{
				Array a = (Array)value;
				Array copy = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (TryConvert(a.GetValue(i), vt.GetElementType(), map, engine, out e)) copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(vt);
				Type et = vt.GetGenericArguments()[0];
				foreach (object item in (IList)value)
				{
					object e;
					if (TryConvert(item, et, map, engine, out e)) list.Add(e);
				}
				result = list;
				return true;
			}
			if (vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt) && vt.GetConstructor(Type.EmptyTypes) != null)
			{
				// The copy takes the value's runtime type, whereas Unity serializes such a field
				// as its declared type, so a derived instance comes back as the base type there.
				object copy = Activator.CreateInstance(vt, true);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Fields))
					{
						if (f.IsNotSerialized || (!engine && !IsSerialized(f))) continue;
						object e;
						if (TryConvert(f.GetValue(value), f.FieldType, map, engine, out e)) f.SetValue(copy, e);
					}
				result = copy;
				return true;
			}
			return engine;
		}
	}
}
