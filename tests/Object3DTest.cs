// Modèles 3D placés (Object3DModule, Object3D) : position, échelle, rotation, "FAIL_<nom>" sans modèle, une copie par langue, taille plafonnée avec la distance.
using UnityEngine;
using Xunit;

public class Object3DTest
{
    [Fact]
    public void ModelsArePlacedOncePerLanguage()
    {
        Kiosk.Boot("Empty");
        GameObject lRefuge = DataManager.GetInstance().GetNode("/lieux/refuge", "fr").MapObject.gameObject;
        GameObject lRefugeEn = DataManager.GetInstance().GetNode("/lieux/refuge", "en").MapObject.gameObject;
        Assert.Equal("chalet", lRefuge.name);
        Assert.Equal("Object3DModule", lRefuge.transform.parent.name);
        // Data coordinates are divided by 128, so (1900, 0, 4700) lands at (14.84375, 0,
        // 36.71875), and the same divisor turns a scale of 2 into 2/128 ≈ 0.0156.
        Assert.Equal(new Vector3(1900, 0, 4700) / 128, lRefuge.transform.position);
        Assert.Equal(Vector3.one * 2 / 128, lRefuge.transform.localScale);
        Assert.Equal(30, lRefuge.transform.eulerAngles.y, 3);
        Assert.Equal(42, lRefuge.GetComponent<MeshFilter>().mesh.triangles.Length);
        Assert.True(lRefuge.activeSelf);
        // Each language gets its own copy of the model; after boot only the French one is active.
        Assert.False(lRefugeEn.activeSelf);

        LanguageManager.GetInstance().SetLanguage("en");
        // ShowAll runs after the language switch and swaps which copy is active, as the next two
        // checks show.
        BaseApplication.GetInstance().Disp3D.ShowAll();
        Assert.False(lRefuge.activeSelf);
        Assert.True(lRefugeEn.activeSelf);

        // Un Mesh sans modèle (donnée du test) : un objet vide "FAIL_<nom>" et une erreur
        var lRuin = new DataNode("ruine", "/lieux/ruine", SimpleJSON.JSON.Parse("{\"behaviour\":{\"world\":{\"geometry\":{\"type\":\"Mesh\",\"coordinates\":[1300,4900]}}}}"), "Ruine");
        Assert.True(BaseApplication.GetModule(out Object3DModule lModule));
        Assert.Equal("FAIL_Ruine", MapObject.CreateMapObject(lRuin.Behaviour.WorldNode, lRuin, lRuin.Behaviour.WorldStyle).CreateGameObject(lModule).name);
        // Creation does not throw: the test expects exactly one logged error naming the node's
        // title.
        Assert.Equal(new[] { "Fail with creation of 3D object: Ruine" }, Engine.Errors);
    }

    [Fact]
    public void ResizedModelFacesTheCameraWithCappedSize()
    {
        Kiosk.Boot("Jalrobex");
        DataNode lNode = DataManager.GetInstance().GetNode("/ete/patrimoine/chalet", "fr");
        GameObject lChalet = lNode.MapObject.gameObject;
        Vector3 lGround = new Vector3(2700, 0, 2200) / 128;
        // The height comes from the terrain under the point, so the model is expected to sit on
        // the ground rather than at y = 0.
        lGround.y = BaseApplication.GetInstance().WorldMng.GetTerrainAltitudeUnder(lGround);
        Assert.Equal(lGround, lChalet.transform.position);
        BaseApplication.GetInstance().Disp3D.ShowData(lNode);
        Transform lCam = BaseApplication.GetInstance().CameraMgr.transform;
        lCam.position = lChalet.transform.position + new Vector3(3, 2, -2);
        lCam.LookAt(lChalet.transform.position);
        // One frame lets the resize and facing logic react to the moved camera.
        Engine.Step();
        Assert.InRange(lChalet.transform.localScale.x, 0.00001f, 0.001f);
        Vector3 lFlatForward = new Vector3(lCam.forward.x, 0, lCam.forward.z).normalized;
        // Only horizontal facing is checked: the camera's forward is flattened onto XZ, and a dot
        // product above 0.999 means within about 2.6 degrees.
        Assert.True(Vector3.Dot(lChalet.transform.forward, lFlatForward) > 0.999f);

        lCam.position = lChalet.transform.position + new Vector3(0, 3000, -10);
        Engine.Step();
        // With the camera 3000 units above, the size stops growing and is capped at 0.1.
        Assert.Equal(0.1f, lChalet.transform.localScale.x, 4);
    }
}
