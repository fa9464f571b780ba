// Stand-in for UnityEngine.Resources and TextAsset. Text assets are read from <base>/Resources/P.txt|.tsv|.json|.bytes
// (<base> = the running program's folder, where Game.csproj copies src/Resources). A GameObject (or component) at
// path P is a template (kept out of the scene, never updated) built from <base>/Resources/P.prefab if present, else a
// GameObject carrying the component whose type name is P's last segment. Null serialised fields of the game's
// components then get what Unity's deserialisation would give: a child object carrying the field's component type
// (depth-limited, no type twice along a branch), a child GameObject, "" for strings, empty arrays/lists, new
// [Serializable] objects. Any other asset type (art) is a blank placeholder named P.
//
// P.prefab format (JSON). A node is one GameObject: {"$type": "ComponentType", "$name": "...", "$active": false,
//   "$add": ["OtherComponentType", ...], "<field>": value, ...}; fields belong to the $type component (default: P's
//   last segment for the root, the field's type for a nested node). Values: number/string/bool for plain and enum
//   fields; for an array or List field a number N (N default elements) or a JSON array of values; for a
//   GameObject/component field a nested node (a child object) or a string Q (= Resources.Load(Q, field type), i.e.
//   another template), for a component field also "$parent" (that component on the nearest ancestor); for an art
//   field a string Q (placeholder named Q); for a [Serializable] class or struct field an object of its field values;
//   null keeps the field null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object found;
			if (!cache.TryGetValue(key, out found) || !found) cache[key] = found = Create(path, type);
			return found;
		}

		public static void UnloadUnusedAssets() { }

		static Object Create(string path, Type type)
		{
			string last = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = new[] { ".txt", ".tsv", ".json", ".bytes" }.Select(x => Path.Combine(Folder, path + x)).FirstOrDefault(File.Exists);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = last };
				if (type == typeof(TextAsset)) return null;
			}
			bool component = typeof(Component).IsAssignableFrom(type);
			if (type == typeof(GameObject) || type == typeof(Object) || component)
			{
				GameObject go = Build(path, component && !type.IsAbstract ? type : null);
				return go == null ? null : component ? (Object)go.GetComponent(type) : go;
			}
			Object art = (Object)Activator.CreateInstance(type, true);
			art.name = path;
			return art;
		}

		internal static Type FindType(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			IEnumerable<Type> all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } });
			found = all.Where(t => t.FullName == name || t.Name == name).OrderBy(t => typeof(Object).IsAssignableFrom(t) ? 0 : 1).FirstOrDefault();
			if (found != null) types[name] = found;
			return found;
		}

		// Builds the template at path (null when there is neither a prefab file nor a component type to use).
		internal static GameObject Build(string path, Type component)
		{
			string last = path.Substring(path.LastIndexOf('/') + 1);
			string file = Path.Combine(Folder, path + ".prefab");
			bool saved = EnginePlayer.buildingTemplate;
			EnginePlayer.buildingTemplate = true;
			try
			{
				Type type = component ?? FindType(last);
				if (File.Exists(file))
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
						return Node(doc.RootElement, last, type, null, new List<Type>());
				if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
				GameObject go = new GameObject(last);
				Fill(go.AddComponent(type), go, new List<Type> { type }, new HashSet<string>());
				return go;
			}
			finally { EnginePlayer.buildingTemplate = saved; }
		}

		static GameObject Node(JsonElement e, string name, Type type, Transform parent, List<Type> branch)
		{
			JsonElement v;
			GameObject go = new GameObject(e.TryGetProperty("$name", out v) ? v.GetString() : name);
			if (parent != null) go.transform.SetParent(parent, false);
			if (e.TryGetProperty("$active", out v)) go.self = v.GetBoolean();
			if (e.TryGetProperty("$type", out v)) type = Need(v.GetString());
			if (type == null || type == typeof(GameObject)) return go;
			Component main = type == typeof(Transform) ? go.transform : go.AddComponent(type);
			List<Type> path = new List<Type>(branch) { type };
			HashSet<string> given = new HashSet<string>();
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (p.Name.StartsWith("$")) continue;
				FieldInfo f = Cloner.Fields(main.GetType()).FirstOrDefault(x => x.Name == p.Name);
				if (f == null) throw new InvalidDataException(main.GetType().Name + "." + p.Name + " does not exist");
				f.SetValue(main, Value(f.FieldType, p.Value, go, p.Name, path));
				given.Add(p.Name);
			}
			if (e.TryGetProperty("$add", out v))
				foreach (JsonElement extra in v.EnumerateArray())
				{
					Type t = Need(extra.GetString());
					Fill(go.AddComponent(t), go, new List<Type>(branch) { t }, new HashSet<string>());
				}
			Fill(main, go, path, given);
			return go;
		}

		static Type Need(string name)
		{
			Type t = FindType(name);
			if (t == null) throw new InvalidDataException("Unknown type " + name);
			return t;
		}

		static Type Element(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

		static object Value(Type type, JsonElement v, GameObject owner, string name, List<Type> branch)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			bool node = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (typeof(Component).IsAssignableFrom(type) && v.ValueKind == JsonValueKind.String && v.GetString() == "$parent")
				for (Transform t = owner.transform.parent; t != null; t = t.parent)
					if (t.gameObject.GetComponent(type) != null) return t.gameObject.GetComponent(type);
			if (typeof(Object).IsAssignableFrom(type) && v.ValueKind == JsonValueKind.String) return Load(v.GetString(), type);
			if (node)
			{
				GameObject child = Node(v, name, type, owner.transform, branch);
				return type == typeof(GameObject) ? child : type == typeof(Transform) ? child.transform : (object)child.GetComponent(type);
			}
			if (type.IsArray || Cloner.IsList(type))
			{
				Type el = Element(type);
				List<object> items = new List<object>();
				if (v.ValueKind == JsonValueKind.Number)
					for (int i = 0; i < v.GetInt32(); i++) items.Add(Default(el, owner, name + i, branch));
				else
				{
					int i = 0;
					foreach (JsonElement item in v.EnumerateArray()) items.Add(Value(el, item, owner, name + i++, branch));
				}
				return Sequence(type, items);
			}
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
			if (type == typeof(string)) return v.GetString();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsPrimitive) return Convert.ChangeType(v.GetDouble(), type);
			object target = Activator.CreateInstance(type, true);
			foreach (JsonProperty p in v.EnumerateObject())
			{
				FieldInfo f = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f == null) throw new InvalidDataException(type.Name + "." + p.Name + " does not exist");
				f.SetValue(target, Value(f.FieldType, p.Value, owner, p.Name, branch));
			}
			return target;
		}

		internal static object Sequence(Type type, List<object> items)
		{
			if (type.IsArray)
			{
				Array a = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
				return a;
			}
			IList list = (IList)Activator.CreateInstance(type);
			foreach (object item in items) list.Add(item);
			return list;
		}

		// What Unity's deserialisation leaves in a serialised field that the prefab does not set (null: nothing).
		static object Default(Type type, GameObject owner, string name, List<Type> branch)
		{
			if (branch.Count > 6) return null;
			if (type == typeof(GameObject)) return Child(owner, name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || branch.Contains(type)) return null;
				GameObject child = Child(owner, name);
				if (type == typeof(Transform)) return child.transform;
				Component c = child.AddComponent(type);
				Fill(c, child, new List<Type>(branch) { type }, new HashSet<string>());
				return c;
			}
			if (type == typeof(string)) return "";
			if (type.IsArray || Cloner.IsList(type)) return Sequence(type, new List<object>());
			if (type.IsValueType || typeof(Object).IsAssignableFrom(type) || type.IsAbstract || !Cloner.Serializable(type)) return null;
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			return Activator.CreateInstance(type, true);
		}

		static GameObject Child(GameObject owner, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(owner.transform, false);
			return child;
		}

		static void Fill(Component c, GameObject owner, List<Type> branch, HashSet<string> given)
		{
			foreach (FieldInfo f in Cloner.Fields(c.GetType()))
			{
				if (f.DeclaringType.Assembly == typeof(Object).Assembly || given.Contains(f.Name) || !Cloner.Serialized(f)) continue;
				if (f.CustomAttributes.Any(a => a.AttributeType.Name == "HideInInspector") || f.GetValue(c) != null) continue;
				object value = Default(f.FieldType, owner, f.Name, branch);
				if (value != null) f.SetValue(c, value);
			}
		}
	}
}
