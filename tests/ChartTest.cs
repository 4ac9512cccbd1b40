// Profil altimétrique (Chart) d'un tracé sur un monde sans relief (Évlalin, NoTerrain) : courbe plate finie, pointeur jusqu'au bout.
using System.Linq;
using UnityEngine;
using Xunit;

public class ChartTest
{
    [Fact]
    public void FlatProfileStaysFiniteAndThePointerReachesTheEnd()
    {
        Kiosk.Boot("Evlalin");
        Chart lChart = Object.Instantiate(Resources.Load<GameObject>("SimulationModule"), BaseApplication.GetInstance().MainCanvas.transform).GetComponent<Chart>();
        lChart.SetProfile(Style.GetStyle("EvlalinRandoFiche"), new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 30) });
        Engine.Run(5);
        var lPositions = lChart.GetComponent<Kalkin.ShaderChart>().m_Positions;
        // The path legs are 10 and 30 long, 40 in all, so the abscissas are 0, 10/40 = 0.25 and
        // 40/40 = 1.
        Assert.Equal(new[] { 0f, 0.25f, 1f }, lPositions.Select(p => p.x), new FloatNear());
        Assert.All(lPositions, p => Assert.Equal(0, p.y));

        Rect lZone = lChart.GraphZone.rect;
        // On a flat profile y stays 0 everywhere, and abscissa 0.5 falls at half the graph zone
        // width.
        Assert.Equal(new Vector2(lZone.width * 0.5f, 0), lChart.GetPointPositionOnCurve(0.5f));
        // Au-delà de la dernière abscisse (la simulation dépasse 1) : le dernier point, pas le premier
        Vector2 lEnd = lChart.GetPointPositionOnCurve(1.0001f);
        Assert.Equal(lZone.width, lEnd.x, 0);
        Assert.Equal(0, lEnd.y);
        Assert.Empty(Engine.Errors);
    }

    class FloatNear : System.Collections.Generic.IEqualityComparer<float>
    {
        /// <summary>
        /// Floats within 1e-4 count as equal. The constant hash keeps near-equal values from ever
        /// hashing apart.
        /// </summary>
        public bool Equals(float a, float b) => Mathf.Abs(a - b) < 1e-4f;
        public int GetHashCode(float f) => 0;
    }
}
