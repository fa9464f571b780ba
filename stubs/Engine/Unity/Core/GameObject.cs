// Stand-in for UnityEngine.GameObject: a named node of the scene holding a Transform and components, with
// SetActive (Awake/OnEnable/OnDisable propagation), component look-up and SendMessage/BroadcastMessage by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene, keep, dying, self = true;
		readonly Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			inScene = !EnginePlayer.buildingTemplate;
			m_transform = new Transform();
			m_transform.Attach(this);
			if (inScene) EnginePlayer.roots.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return inScene && self && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); } }
		internal bool Live { get { return !destroyed && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (destroyed || self == value) return;
			bool was = activeInHierarchy;
			self = value;
			if (was != activeInHierarchy) EnginePlayer.Activation(this, value);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			if (Live && c is MonoBehaviour) EnginePlayer.Wake((MonoBehaviour)c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Collect<T>(this, false, false); }
		public T GetComponentInChildren<T>() { return First(GetComponentsInChildren<T>(false)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Collect<T>(this, true, includeInactive); }

		static T First<T>(T[] all) { return all.Length > 0 ? all[0] : default(T); }
		static T[] Collect<T>(GameObject go, bool deep, bool inactive)
		{
			List<T> list = new List<T>();
			Gather(go, deep, inactive, list);
			return list.ToArray();
		}
		static void Gather<T>(GameObject go, bool deep, bool inactive, List<T> list)
		{
			if (deep && !inactive && !(go.inScene ? go.activeInHierarchy : go.self)) return;
			foreach (Component c in go.components) if (c is T && !c.destroyed) list.Add((T)(object)c);
			if (deep) foreach (Transform child in go.m_transform.children) Gather(child.gameObject, true, inactive, list);
		}

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) received |= EnginePlayer.Send((MonoBehaviour)c, method, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Console.Error.WriteLine("SendMessage " + method + " has no receiver!");
		}
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in m_transform.children.ToArray())
				if (child.gameObject.activeInHierarchy) child.gameObject.BroadcastMessage(method, value, options);
		}

		internal void DestroyNow()
		{
			if (destroyed || dying) return;
			EnginePlayer.Teardown(this);
			m_transform.Detach();
		}
	}
}
