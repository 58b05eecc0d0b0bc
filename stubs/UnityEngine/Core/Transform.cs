// Stand-in for Unity's UnityEngine.Transform: local position/rotation/scale in a parent chain, world-space math, children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public partial class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 m_Position, m_Scale = Vector3.one;
		Quaternion m_Rotation = Quaternion.identity;

		protected internal Transform() { }

		public bool hasChanged { get; set; } = true;

		public Vector3 localPosition { get => m_Position; set { m_Position = value; hasChanged = true; } }
		public Quaternion localRotation { get => m_Rotation; set { m_Rotation = value; hasChanged = true; } }
		public Vector3 localScale { get => m_Scale; set { m_Scale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get => m_Rotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => m_Parent is null ? m_Position : m_Parent.TransformPoint(m_Position);
			set => localPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => m_Parent is null ? m_Rotation : m_Parent.rotation * m_Rotation;
			set => localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => m_Parent is null ? m_Scale : Vector3.Scale(m_Parent.lossyScale, m_Scale);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

		public Matrix4x4 localToWorldMatrix => m_Parent is null ? Matrix4x4.TRS(m_Position, m_Rotation, m_Scale) : m_Parent.localToWorldMatrix * Matrix4x4.TRS(m_Position, m_Rotation, m_Scale);
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 TransformPoint(Vector3 position) { var p = m_Position + m_Rotation * Vector3.Scale(m_Scale, position); return m_Parent is null ? p : m_Parent.TransformPoint(p); }
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 position) => Unscale(Quaternion.Inverse(m_Rotation) * ((m_Parent is null ? position : m_Parent.InverseTransformPoint(position)) - m_Position));
		public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
		public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
		public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
		public Vector3 InverseTransformDirection(float x, float y, float z) => InverseTransformDirection(new Vector3(x, y, z));
		public Vector3 TransformVector(Vector3 vector) { var v = m_Rotation * Vector3.Scale(m_Scale, vector); return m_Parent is null ? v : m_Parent.TransformVector(v); }
		public Vector3 TransformVector(float x, float y, float z) => TransformVector(new Vector3(x, y, z));
		public Vector3 InverseTransformVector(Vector3 vector) => Unscale(Quaternion.Inverse(m_Rotation) * (m_Parent is null ? vector : m_Parent.InverseTransformVector(vector)));
		public Vector3 InverseTransformVector(float x, float y, float z) => InverseTransformVector(new Vector3(x, y, z));

		Vector3 Unscale(Vector3 v) => new Vector3(Div(v.x, m_Scale.x), Div(v.y, m_Scale.y), Div(v.z, m_Scale.z));
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
		public void Translate(Vector3 translation, Transform relativeTo) => position += relativeTo is null ? translation : relativeTo.TransformDirection(translation);
		public void Translate(float x, float y, float z, Transform relativeTo) => Translate(new Vector3(x, y, z), relativeTo);

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_Rotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => rotation = relativeTo == Space.Self ? rotation * Quaternion.AngleAxis(angle, axis) : Quaternion.AngleAxis(angle, axis) * rotation;

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var f = worldPosition - position;
			if (f != Vector3.zero) rotation = Quaternion.LookRotation(f, worldUp);
		}

		public Transform parent { get => m_Parent; set => SetParent(value); }
		public Transform root { get { var t = this; while (!(t.m_Parent is null)) t = t.m_Parent; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Enumerates a snapshot, so a foreach that reparents children still visits each one; Unity
		/// reads the children live by index, and such a loop skips some.
		/// </summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == null) p = null;
			if (ReferenceEquals(p, m_Parent)) return;
			if (!(p is null) && p.IsChildOf(this)) { Debug.LogError("Cannot parent a transform under its own child."); return; }
			Vector3 wp = position, ws = lossyScale;
			var wr = rotation;
			var scene = root.gameObject.sceneHandle;
			m_Parent?.children.Remove(this);
			m_Parent = p;
			if (p is null) gameObject.sceneHandle = scene;
			else p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				var s = p is null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
			}
			hasChanged = true;
			EngineLoop.Refresh(gameObject);
		}

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.children.Find(c => c.name == part);
				if (t is null) return null;
			}
			return t;
		}

		public bool IsChildOf(Transform parent)
		{
			for (var t = this; !(t is null); t = t.m_Parent) if (ReferenceEquals(t, parent)) return true;
			return false;
		}

		/// <summary>
		/// Gives 0 for a transform without a parent; Unity gives its index among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() => m_Parent is null ? 0 : m_Parent.children.IndexOf(this);
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public void SetSiblingIndex(int index)
		{
			// A transform without a parent is left where it is; Unity reorders it among the
			// scene's root objects.
			if (m_Parent is null) return;
			var l = m_Parent.children;
			l.Remove(this);
			l.Insert(Mathf.Clamp(index, 0, l.Count), this);
		}

		public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null); }

		// Takes the place of the transform it replaces (AddComponent of a Transform subclass).
		internal void TakeOver(Transform old)
		{
			m_Position = old.m_Position; m_Rotation = old.m_Rotation; m_Scale = old.m_Scale;
			m_Parent = old.m_Parent;
			if (!(m_Parent is null)) m_Parent.children[m_Parent.children.IndexOf(old)] = this;
			children.AddRange(old.children);
			foreach (var c in children) c.m_Parent = this;
			old.children.Clear();
		}

		internal void CopyLocal(Transform from) { m_Position = from.m_Position; m_Rotation = from.m_Rotation; m_Scale = from.m_Scale; }
	}
}
