// Zones (ZoneModule) sur Jalrobex : découpe dans les dalles du terrain, choix par point, état de sélection des en-têtes, tap sur la carte, sélection en anglais.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ZoneTest
{
    static void Click(GameObject pTarget)
    {
        // A click that hits nothing fails the test; the 30 steps let the UI react.
        Assert.True(Engine.Click(pTarget));
        Engine.Run(30);
    }

    // État (1 sélectionnée, 2 normale) et couleur de la zone dans les en-têtes de la tuile, après la notification du monde
    static int HeaderState(ZoneModule pModule, string pTile)
    {
        // Notifies the module that only pTile is active, which rebuilds its headers for that tile;
        // exactly one zone must be listed there.
        pModule.UpdateActiveNodes(new List<string> { pTile });
        Assert.Equal(1, pModule.GetNbOfZonesToReadInHeader(pTile));
        // Each zone takes four header entries; the fourth packs colour 3 shifted left by two with
        // the state in the low two bits, giving 13 when selected and 14 when normal.
        return pModule.headersBuffer[pModule.GetOffsetOf1stZoneInHeader(pTile) * 4 + 3];
    }

    [Fact]
    public void MapTapSelectsTheZoneUnderIt()
    {
        Kiosk.Boot("Jalrobex");
        Click(TrackTest.HomeEntry("Patrimoine"));
        IWorldManager lWorld = BaseApplication.GetInstance().WorldMng;
        // The lake's point, scaled by 1/128, is about (14.06, 0, 23.44); its y is then set to the
        // ground height.
        Vector3 lCenter = new Vector3(1800, 0, 3000) / 128;
        lCenter.y = lWorld.GetTerrainAltitudeUnder(lCenter);
        TrackTest.TapOnMap(lCenter);
        Assert.True(TrackTest.Entry("Lac des Aigles").IsSelected);

        // La dalle touchée a reçu l'état "sélectionnée" par la notification du monde
        Assert.True(lWorld.RaycastOnTerrain(new Ray(lCenter + Vector3.up * 100, Vector3.down), out Vector3 lGround, out GameObject lTile));
        Assert.True(BaseApplication.GetModule(out ZoneModule lModule));
        Assert.Equal(1, lModule.GetNbOfZonesToReadInHeader(lTile.name));
        Assert.Equal((3 << 2) | 1, lModule.headersBuffer[lModule.GetOffsetOf1stZoneInHeader(lTile.name) * 4 + 3]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EnglishEntrySelectsTheZonePickedOnTheMap()
    {
        Kiosk.Boot("Jalrobex");
        Click(GameObject.Find("JalrobexCanvas(Clone)/LanguageSelector/InvisibleButton"));
        // Choosing the listed language switches the labels to English, as "Heritage" and "Eagle
        // lake" below show.
        Click(GameObject.Find("JalrobexCanvas(Clone)/LanguageSelector/Languages/Button(Clone)"));
        Click(TrackTest.HomeEntry("Heritage"));
        Click(TrackTest.Entry("Eagle lake").gameObject);
        DataNode lLake = DataManager.GetInstance().GetNode("/ete/patrimoine/lac", "en");
        Assert.True(BaseApplication.GetModule(out ZoneModule lModule));
        Assert.Same(lModule, lLake.MapObject.RefModule);
        BaseApplication.GetInstance().Disp3D.ShowData(lLake);
        Assert.Equal((3 << 2) | 1, HeaderState(lModule, "0"));
        Assert.True(lModule.dataBufferLen > 0);

        // A query at the lake's point on tile "0" returns just the lake, while (5, 0, 5) returns
        // nothing.
        DataNode[] lPicked = lModule.GetHorizontallyNearestZoneFromWorldPoint(new Vector3(1800, 0, 3000) / 128, "0", 0);
        Assert.Equal("/ete/patrimoine/lac", Assert.Single(lPicked).Url);
        Assert.Empty(lModule.GetHorizontallyNearestZoneFromWorldPoint(new Vector3(5, 0, 5), "0", 0));

        // Mode 0 turns the header state back to normal, which is 14.
        lLake.MapObject.SetMode(0);
        Assert.Equal((3 << 2) | 2, HeaderState(lModule, "0"));
        BaseApplication.GetInstance().Disp3D.HideData(lLake);
        // After the lake is hidden, the next notification leaves the headers buffer empty.
        lModule.UpdateActiveNodes(new List<string> { "0" });
        Assert.Equal(0, lModule.headersBufferLen);
        Assert.Empty(Engine.Errors);
    }
}
