// Stand-in for Unity's orthographic Camera: screen/viewport/world conversions from its transform's position.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Color backgroundColor;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var go in EngineHost.AllObjects())
				{
					var c = go.GetComponent<Camera>();
					if (c == null || !c.enabled || !go.activeInHierarchy) continue;
					// Unity finds only cameras tagged MainCamera, else null; here the name counts
					// too and the first enabled camera is the fallback.
					if (go.tag == "MainCamera" || go.name == "MainCamera" || go.name == "Main Camera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2 * orthographicSize, p.z + v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 p = transform.position;
			return new Vector3(((w.x - p.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width, ((w.y - p.y) / (2 * orthographicSize) + 0.5f) * Screen.height, w.z - p.z);
		}
	}
}
