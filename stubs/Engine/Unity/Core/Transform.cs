// Stand-in for UnityEngine.Transform: the parent/children hierarchy with local position, rotation and scale kept as
// plain values; world values are composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform m_parent;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		internal Transform() { }

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		internal Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		internal Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }
		internal Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Inverse(m_parent.rotation) * value; }
		}
		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, localPosition); }
			set { localPosition = m_parent == null ? value : Divide(Inverse(m_parent.rotation) * (value - m_parent.position), m_parent.lossyScale); }
		}

		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (newParent == m_parent || destroyed) return;
			GameObject go = gameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			Detach();
			m_parent = newParent;
			if (newParent != null) newParent.children.Add(this);
			else if (go.inScene) EnginePlayer.roots.Add(go);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = m_parent == null ? scale : Divide(scale, m_parent.lossyScale);
			}
			if (wasActive != go.activeInHierarchy) EnginePlayer.Activation(go, !wasActive);
		}

		internal void Detach()
		{
			if (m_parent != null) m_parent.children.Remove(this);
			else EnginePlayer.roots.Remove(gameObject);
			m_parent = null;
		}
	}
}
