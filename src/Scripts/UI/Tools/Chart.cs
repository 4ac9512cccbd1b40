/*
 * Draws the elevation profile of a world-space track into this UI Image through a
 * Kalkin.ShaderChart. SetProfile configures a fresh chart with Init, then runs SettingProfile on
 * the shared CoroutineObject, spreading the work over frames: terrain altitudes, GPS conversion,
 * track length and altitude range, rounding of the Y axis, normalised curve points, then texture
 * creation. GetPointPositionOnCurve maps a fraction of the track to a position inside GraphZone
 * once those points exist.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Chart : MonoBehaviour
{
    Kalkin.ShaderChart m_Chart;
    public Material m_CurveMaterial;
    public int m_Max_X_Divisions = 6;
    public int m_Max_Y_Divisions = 4;
    public RectTransform GraphZone { get; private set; }
    Image m_Image;
    float[] mAltitudes;

    /// <param name="track">tous les éléments du track sont en position mondes</param>
    public void SetProfile(Style pStyle, Vector3[] track)
    {
        // Init runs even when the track is rejected, so each call adds another ShaderChart
        // component and PointerZone child.
        Init(pStyle);

        if (track == null || track.Length < 2)
        {
            return;
        }

        // The coroutine belongs to CoroutineObject, so it keeps running if this object is
        // disabled; the later m_Chart checks guard against the chart being destroyed meanwhile.
        CoroutineObject.GetInstance().StartCoroutine(SettingProfile(track));
    }

    IEnumerator SettingProfile(Vector3[] track)
    {
        mAltitudes = BaseApplication.GetInstance().WorldMng.GetTerrainAltitudeUnder(track);

        //INFO pour mieux repartir le traitement sur les frames
        yield return null;

        GPSCoords[] lGPSCoord = BaseApplication.GetInstance().CoordSystem.WorldToGPS(track);

        //INFO pour mieux repartir le traitement sur les frames
        yield return null;

        float lDist = 0;
        float lMin = mAltitudes[0];
        float lMax = mAltitudes[0];
        for (int i = 1, nb = Mathf.Max(1, lGPSCoord.Length / 500); i < lGPSCoord.Length; i++)
        {
            // Sums segment lengths divided by 1000; the total later labels the X axis in km and
            // normalises X positions. The same loop tracks the lowest and highest altitude.
            lDist += Vector3.Distance(lGPSCoord[i-1].ToVector3(), lGPSCoord[i].ToVector3()) / 1000;///just for nb conversion
            if (lMax < mAltitudes[i])
            {
                lMax = mAltitudes[i];
            }
            if (lMin > mAltitudes[i])
            {
                lMin = mAltitudes[i];
            }
        }
        //INFO pour mieux repartir le traitement sur les frames
        yield return null;


        // Adds a 20% margin of the altitude span on each side, with the bottom never below 0.
        float marge = (lMax - lMin) * 0.2f;

        float YMin = Mathf.Max(0, lMin - marge);
        float YMax = lMax + marge;

        // These three steps round YMin down to a multiple of 50. For example, 1102.8 becomes 110,
        // then 110, then 1100.
        YMin = Mathf.Max(0, Mathf.Floor(YMin /10f));//ignore small altitude mountains
        YMin = Mathf.Max(0, Mathf.Floor(YMin /5f)) * 5;
        YMin *= 10;
        if (YMin > lMin)
        {
            YMin = Mathf.Max(0, YMin - 50);
        }

        // YMax is rounded up to a multiple of 10, then down to a multiple of 50, then raised by 50
        // if that falls below the highest altitude. For example, 2021.2 gives 203, then 200, then
        // 2000.
        YMax = Mathf.Ceil(YMax / 10f);//ignore small altitude mountains
        YMax = Mathf.Floor(YMax /5f) * 5;
        YMax *= 10;
        if (YMax < lMax)
        {
            YMax += 50;
        }


        // A flat track at altitude 0 gives YMin = YMax = 0, so the range falls back to the
        // unrounded margins with a span of at least 50, here 0 to 50.
        if (YMax - YMin <= 0)
        {
            YMin = Mathf.Max(0, lMin - marge);
            YMax = Mathf.Max(lMax + marge, YMin + 50);
        }
        else if (((YMax - YMin) / 2f) % 10f != 0)
        {
            if (YMin + 50 < lMin)
            {
                YMin -= 50;
            }
            else if (YMax - 50 > lMax)
            {
                YMax -= 50;
            }
            else
            {
                YMax += 50;
            }
        }


        if (m_Chart)
        {
            if (m_Image.material != m_Chart.m_Material)
            {
                m_Image.material = m_Chart.m_Material;
            }

            m_Chart.m_Positions.Clear();
            float lX = 0;
            float lHeightAmp = YMax - YMin;
            // Y is normalised so that YMin maps to 0 and YMax maps to 1.
            m_Chart.m_Positions.Add(new Vector2(0, (mAltitudes[0] - YMin) / lHeightAmp));

            for (int i = 1, nb = Mathf.Max(1, lGPSCoord.Length / 500); i < lGPSCoord.Length; i++)
            {
                // X is the cumulative distance divided by the total, so the last point lands at x
                // = 1.
                lX += Vector3.Distance(lGPSCoord[i - 1].ToVector3(), lGPSCoord[i].ToVector3()) / 1000 / lDist;///just for nb conversion
                m_Chart.m_Positions.Add(new Vector2(lX, (mAltitudes[i] - YMin) / lHeightAmp));
            }

            m_Chart.SetAmplitud(0, lDist, YMin, YMax, m_Max_X_Divisions, m_Max_Y_Divisions);
            m_Chart.DrawCaptions("km", "m");

            // A missing Markers child makes Find return null. The resulting exception is
            // swallowed, so that child is optional.
            try
            {
                RectTransform lMarkersZone = transform.Find("Markers").GetComponent<RectTransform>();
                lMarkersZone.anchorMin = Vector2.zero;
                lMarkersZone.anchorMax = Vector2.one;
                lMarkersZone.offsetMin = Vector2.zero;
                lMarkersZone.offsetMax = Vector2.zero;
            }
            catch { }
        }

        //INFO pour mieux repartir le traitement sur les frames
        yield return null;


        if (m_Chart)
        {
            //generate texture from render
            m_Chart.CreateTexture();
            if (m_Image)
            {
                m_Image.SetAllDirty();
            }
        }
    }

    void Init(Style pStyle)
    {
        // Copies the material so the colours set below stay local to this chart and leave the
        // shared asset untouched.
        m_CurveMaterial = new Material(m_CurveMaterial);

        m_Chart = gameObject.AddComponent<Kalkin.ShaderChart>();

        m_Chart.m_Material = m_CurveMaterial;
        m_Chart.m_LineType = Kalkin.ShaderChart.LineType.Segments;
        m_Chart.m_UseTransparency = true;
        m_Chart.m_XRes = 4096;
        m_Chart.m_YRes = 4096;

        m_Chart.m_TextDeltaX = 0.1f;
        m_Chart.m_TextDeltaY = 0.06f;

        m_Chart.m_RotX = 0;
        m_Chart.m_RenderingZone = GetComponent<RectTransform>();

        m_Image = GetComponent<Image>();

        m_CurveMaterial.SetColor("_CurveColor", pStyle.GetColor(ProfilElevationStyle.mainColor));
        m_CurveMaterial.SetColor("_BottomColorA", pStyle.GetColor(ProfilElevationStyle.bottomColorA));
        m_CurveMaterial.SetColor("_BottomColorB", pStyle.GetColor(ProfilElevationStyle.bottomColorB));
        
        m_Chart.markersLabelsFontColor = pStyle.GetColor(ProfilElevationStyle.labelColor);

        Rect lPixelRect = m_Image.GetPixelAdjustedRect();
        // Passes the Image's pixel size and its reciprocal to the shader.
        m_CurveMaterial.SetVector("_ImageTexelSize", new Vector4(1f / lPixelRect.width, 1f / lPixelRect.height, lPixelRect.width, lPixelRect.height));

        // These fractions of the Image rect give the plotting area: x from 0.065 to 0.935 and y
        // from 0.2 to 0.81. GraphZone is anchored to this area.
        const float BORDER_RIGHT = 0.935f;//top right corner of the graph
        const float BORDER_LEFT = BORDER_RIGHT - 0.87f;//bottom left corner of the graph
        const float BORDER_BOTTOM = 0.2f;//bottom left corner of the graph
        const float BORDER_TOP = BORDER_BOTTOM + 0.61f;//top right corner of the graph

        GameObject lPointerZone = new GameObject("PointerZone");
        lPointerZone.transform.SetParent(transform);
        GraphZone = lPointerZone.AddComponent<RectTransform>();
        GraphZone.anchorMin = new Vector2(BORDER_LEFT, BORDER_BOTTOM);
        GraphZone.anchorMax = new Vector2(BORDER_RIGHT, BORDER_TOP);
        GraphZone.offsetMin = Vector2.zero;
        GraphZone.offsetMax = Vector2.zero;
    }

    public Vector2 GetPointPositionOnCurve(float percent)
    {
        // Defaults to the last point, used when percent lies beyond every x. An empty list gives
        // index 0, which fails the check below and returns zero.
        int _lIndLeft = Mathf.Max(0, m_Chart.m_Positions.Count - 1);
        for (int ind = 0; ind < m_Chart.m_Positions.Count; ind++)
        {
            if (percent <= m_Chart.m_Positions[ind].x)
            {
                _lIndLeft = ind;
                break;
            }
        }

        if (_lIndLeft < m_Chart.m_Positions.Count)
        {
            Vector2 lGPRight = m_Chart.m_Positions[_lIndLeft];
            if (_lIndLeft != 0)
            {
                Vector2 lGPLeft = m_Chart.m_Positions[_lIndLeft - 1];
                // Interpolates between the two points around percent. For example, with x 0.4→1
                // and y 0.6→0.4, a percent of 0.7 gives t = 0.5 and y = 0.5. Mathf.Lerp clamps t,
                // so a percent past the end keeps the last y.
                float lPercLeftRight = (percent - lGPLeft.x) / (lGPRight.x - lGPLeft.x);
                lGPRight.x = percent;
                lGPRight.y = Mathf.Lerp(lGPLeft.y, lGPRight.y, lPercLeftRight);
            }

            // Scales the normalised point by GraphZone's size, giving an offset from its
            // lower-left corner.
            float lRelativeX = GraphZone.rect.width * lGPRight.x;
            float lRelativeY = GraphZone.rect.height * lGPRight.y;
            return new Vector2(lRelativeX, lRelativeY);
        }

        return Vector2.zero;//Problem here
    }
}
