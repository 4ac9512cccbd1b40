// Gabarit Jalrobex : l'accueil liste les rubriques de la saison (/ete), une rubrique ouvre son onglet, le sélecteur de langue passe en anglais.
using UnityEngine;
using Xunit;

public class JalrobexBootTest
{
    static string Show(string pClick)
    {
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
        Show("LanguageSelector/InvisibleButton");
        Kiosk.AssertReadable(GameObject.Find("JalrobexCanvas(Clone)/LanguageSelector").transform);
        lHome = Show("LanguageSelector/Languages/Button(Clone)");
        Assert.Contains("ItemName | \"Hikes\"", lHome);
        Assert.Contains("ItemName | \"Heritage\"", lHome);
        Assert.Contains("Summer | \"SUMMER\"", lHome);
        Assert.Empty(Engine.Errors);
    }
}
