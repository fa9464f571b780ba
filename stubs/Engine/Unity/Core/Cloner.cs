// Stand-in for Unity's object serialisation as Instantiate uses it: a deep copy of a GameObject hierarchy whose
// component fields are copied the way Unity serialises them (public or [SerializeField], of a serialisable type;
// for the stand-ins' own types, every field but delegates), with references into the copied hierarchy remapped to
// the copies (also inside arrays, lists and [Serializable] classes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly Engine = typeof(Object).Assembly;

		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map;
			return Clone(original, out map);
		}

		internal static Component Clone(Component original)
		{
			Dictionary<Object, Object> map;
			Clone(original.gameObject, out map);
			return (Component)map[original];
		}

		static GameObject Clone(GameObject original, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool saved = EnginePlayer.buildingTemplate;
			EnginePlayer.buildingTemplate = true;
			GameObject root;
			try { root = Copy(original, null, map); }
			finally { EnginePlayer.buildingTemplate = saved; }
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			root.name = original.name + "(Clone)";
			foreach (Object o in map.Values) if (o is GameObject) ((GameObject)o).inScene = true;
			EnginePlayer.roots.Add(root);
			if (root.activeInHierarchy) EnginePlayer.Activation(root, true);
			return root;
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.layer = source.layer;
			go.self = source.self;
			map[source] = go;
			map[source.transform] = go.transform;
			Transform s = source.transform, t = go.transform;
			if (parent != null) t.SetParent(parent, false);
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(go);
				if (c is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
				map[c] = copy;
			}
			foreach (Transform child in s.children) Copy(child.gameObject, t, map);
			return go;
		}

		// The fields Unity would serialise (game types), or all state fields (the stand-ins' own types).
		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			if (f.DeclaringType.Assembly == Engine) return true;
			return (f.IsPublic || f.CustomAttributes.Any(a => a.AttributeType.Name == "SerializeField")) && Serializable(f.FieldType);
		}

		internal static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == Engine) return true;
			return t.IsSerializable && !t.IsGenericType && !t.IsAbstract && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					yield return f;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
				if (Serialized(f)) f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (t.IsArray || IsList(t))
			{
				List<object> items = new List<object>();
				foreach (object item in (IList)v) items.Add(CopyValue(item, map, depth));
				return Resources.Sequence(t, items);
			}
			if (depth > 6 || !Serializable(t)) return v;
			object clone = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, clone, map, depth + 1);
			return clone;
		}
	}
}
