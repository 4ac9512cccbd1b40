// Gabarit Jalrobex : l'accueil liste les rubriques de la saison (/ete), une rubrique ouvre son onglet, le sélecteur de langue passe en anglais.
using UnityEngine;
using Xunit;

public class JalrobexBootTest
{
    static string Show(string pClick)
    {
        // The path is relative to the instantiated canvas. The click must land, and 30 frames let
        // the screen settle before the dump.
        Assert.True(Engine.Click(GameObject.Find("JalrobexCanvas(Clone)/" + pClick)));
        Engine.Run(30);
        return Engine.Dump();
    }

    [Fact]
    public void HomeListsTheSeasonEntries()
    {
        Kiosk.Boot("Jalrobex");
        Engine.Run(30);
        string lHome = Engine.Dump();
        Assert.Contains("ItemName | \"Randonnées\"", lHome);
        Assert.Contains("ItemName | \"Patrimoine\"", lHome);
        Kiosk.AssertReadable(GameObject.Find("JalrobexCanvas(Clone)/Home").transform);
        Assert.Contains("ItemName | \"Tour du lac\"", Show("Home/FirstMenu/FirstMenuItem(Clone)"));
        Kiosk.AssertReadable(GameObject.Find("JalrobexCanvas(Clone)/Menu/NavigationButtons").transform);
        Show("Menu/NavigationButtons/HomeButton");
        // Going home moves the camera back, so the test waits up to 2000 frames for the Basic
        // mode.
        Assert.True(Engine.RunUntil(() => BaseApplication.GetInstance().CameraMgr.Mode == CamMode.Basic, 2000)); // la caméra revenue à l'accueil
        Transform lSelector = GameObject.Find("JalrobexCanvas(Clone)/LanguageSelector").transform;
        Kiosk.AssertOnTop(lSelector.Find("Languages/Button/Language")); // fermé : FR seul vu, EN coupé
        Assert.Equal(0, Kiosk.Seen(lSelector.Find("Languages/Button(Clone)")).width);
        // The invisible button opens the language list, which makes both buttons readable.
        Show("LanguageSelector/InvisibleButton");
        Kiosk.AssertReadable(lSelector);
        Kiosk.AssertOnTop(lSelector.Find("Languages/Button(Clone)/Language"));
        // The cloned button is the second language, and choosing it relabels the home entries.
        lHome = Show("LanguageSelector/Languages/Button(Clone)");
        Assert.Equal(0, Kiosk.Seen(lSelector.Find("Languages/Button")).width); // EN choisi : FR coupé à son tour
        Assert.Contains("ItemName | \"Hikes\"", lHome);
        Assert.Contains("ItemName | \"Heritage\"", lHome);
        // The season label changes language too.
        Assert.Contains("Summer | \"SUMMER\"", lHome);
        Assert.Empty(Engine.Errors);
    }
}
