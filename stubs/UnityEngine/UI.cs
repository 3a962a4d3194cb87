// Stand-in for Unity UI (UnityEngine.UI, UIBehaviour, UIVertex): components that hold their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public abstract class Graphic : UIBehaviour
	{
		Material m_Material;
		public Color color { get; set; } = Color.white;
		public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
	}

	public class Text : Graphic
	{
		string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor;
	}

	public class Selectable : UIBehaviour
	{
		public ColorBlock colors { get; set; }
	}

	public class Button : Selectable { }

	public class InputField : Selectable
	{
		string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		/// <summary>
		/// Both do nothing, where Unity gives or takes input focus.
		/// </summary>
		public void ActivateInputField() { }
		public void DeactivateInputField() { }
	}

	public class ScrollRect : UIBehaviour
	{
		public float verticalNormalizedPosition { get; set; }
	}

	public class LayoutElement : UIBehaviour
	{
		public float preferredHeight { get; set; } = -1;
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class VertexHelper
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		public int currentVertCount { get { return m_Verts.Count; } }
		public void AddVert(UIVertex v) { m_Verts.Add(v); }
		/// <summary>
		/// Unity fills the stream with one vertex per triangle index, so shared vertices repeat;
		/// this stub has no triangles and returns each added vertex once, in order.
		/// </summary>
		public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(m_Verts); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }
	}
}
