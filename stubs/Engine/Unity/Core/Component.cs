// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components attached to a GameObject. The life
// cycle methods (Awake, Start, Update ...) are found by name through reflection and run by EnginePlayer;
// MonoBehaviour also runs coroutines and Invoke timers through it.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject m_gameObject;

		internal void Attach(GameObject go) { m_gameObject = go; go.components.Add(this); }

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string method) { m_gameObject.SendMessage(method); }
		public void SendMessage(string method, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessage(method, value, options); }

		internal void DestroyNow()
		{
			if (destroyed) return;
			if (this is MonoBehaviour) EnginePlayer.Retire((MonoBehaviour)this, m_gameObject.activeInHierarchy);
			destroyed = true;
			m_gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && !destroyed && gameObject.activeInHierarchy)
					EnginePlayer.Call(mb, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EnginePlayer.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string method, object value = null)
		{
			IEnumerator routine = EnginePlayer.Invoke(this, method, value) as IEnumerator;
			return routine == null ? null : EnginePlayer.StartRoutine(this, routine, method);
		}
		public void StopCoroutine(string method) { EnginePlayer.StopRoutines(this, r => r.method == method); }
		public void StopCoroutine(Coroutine routine) { EnginePlayer.StopRoutines(this, r => r == routine); }

		public void Invoke(string method, float delay) { EnginePlayer.AddTimer(this, method, delay); }
		public void CancelInvoke(string method) { EnginePlayer.timers.RemoveAll(t => t.owner == this && t.method == method); }
		public bool IsInvoking(string method) { return EnginePlayer.timers.Exists(t => t.owner == this && t.method == method); }
	}
}
