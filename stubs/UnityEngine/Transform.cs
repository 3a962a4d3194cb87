// Stand-in for Unity's Transform and RectTransform: parent/child hierarchy, local and world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return parentT; } set { SetParent(value); } }
		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		internal Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		internal Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentT == null ? p : parentT.TransformPoint(p);
		}
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			return Vector3.Scale(Inv(localScale), Quaternion.Inverse(localRotation) * (p - localPosition));
		}
		static Vector3 Inv(Vector3 s) { return new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			Detach(); Attach(p);
			if (p == null) EngineHost.roots.Add(gameObject);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				localScale = p == null ? scale : Vector3.Scale(scale, Inv(p.lossyScale));
			}
			bool now = gameObject.activeInHierarchy;
			if (EngineHost.deferActivation == 0 && was != now) { if (now) GameObject.Activate(gameObject); else GameObject.Deactivate(gameObject); }
		}
		internal void Attach(Transform p) { parentT = p; if (p != null) p.children.Add(this); }
		internal void Detach() { if (parentT != null) parentT.children.Remove(this); else EngineHost.roots.Remove(gameObject); parentT = null; }
		internal void Replace(Transform t)
		{
			localPosition = t.localPosition; localRotation = t.localRotation; localScale = t.localScale;
			parentT = t.parentT; children.AddRange(t.children);
			foreach (var c in children) c.parentT = this;
			if (parentT != null) parentT.children[parentT.children.IndexOf(t)] = this;
		}

		public void SetAsFirstSibling()
		{
			if (parentT == null) { EngineHost.roots.Remove(gameObject); EngineHost.roots.Insert(0, gameObject); }
			else { parentT.children.Remove(this); parentT.children.Insert(0, this); }
		}
		public void SetAsLastSibling()
		{
			if (parentT == null) { EngineHost.roots.Remove(gameObject); EngineHost.roots.Add(gameObject); }
			else { parentT.children.Remove(this); parentT.children.Add(this); }
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (var part in n.Split('/'))
			{
				Transform f = null;
				foreach (var c in t.children) if (!c.destroyed && c.gameObject.name == part) { f = c; break; }
				if (f == null) return null;
				t = f;
			}
			return t;
		}

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	public class RectTransform : Transform
	{
		public Rect rect;
		/// <summary>
		/// These are plain fields with no link to localPosition or position, whereas in Unity the
		/// anchored position and offsets move the rect and rect is computed from them.
		/// </summary>
		public Vector2 anchoredPosition, offsetMin, offsetMax;
	}
}
