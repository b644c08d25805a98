// Stand-in for the Anima2D package: a sprite mesh asset (a blank placeholder, as art is not made)
// and the component that draws it, which keeps its colour, sorting layer and mesh.
using UnityEngine;

namespace Anima2D
{
	public class SpriteMesh : Object
	{
	}

	public class SpriteMeshInstance : MonoBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private int m_SortingLayerID;
		[SerializeField] private SpriteMesh m_SpriteMesh;

		public Color color { get { return m_Color; } set { m_Color = value; } }

		public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }

		public SpriteMesh spriteMesh { get { return m_SpriteMesh; } set { m_SpriteMesh = value; } }
	}
}
