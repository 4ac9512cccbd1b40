// Stands in for the Kalkin ShaderChart chart asset (shader-drawn line chart): holds what Chart.cs gives it, draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Kalkin
{
    public class ShaderChart : MonoBehaviour
    {
        public enum LineType { Segments }

        public Material m_Material;
        public LineType m_LineType;
        public bool m_UseTransparency;
        public int m_XRes, m_YRes;
        public float m_TextDeltaX, m_TextDeltaY, m_RotX;
        public RectTransform m_RenderingZone;
        public Color markersLabelsFontColor;
        public List<Vector2> m_Positions = new List<Vector2>();

        public Texture2D m_Texture;
        internal (float xMin, float xMax, float yMin, float yMax, int xDivisions, int yDivisions) m_Amplitud;
        internal (string x, string y) m_Captions;

        public void SetAmplitud(float xMin, float xMax, float yMin, float yMax, int xDivisions, int yDivisions) =>
            m_Amplitud = (xMin, xMax, yMin, yMax, xDivisions, yDivisions);

        public void DrawCaptions(string xCaption, string yCaption) => m_Captions = (xCaption, yCaption);

        public void CreateTexture()
        {
            m_Texture = new Texture2D(m_XRes, m_YRes, TextureFormat.RGBA32, false);
            if (m_Material != null) m_Material.mainTexture = m_Texture;
        }
    }
}
