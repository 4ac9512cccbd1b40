// Démarrage du gabarit Evlalin : l'accueil liste les entrées de premier niveau du contenu d'exemple.
using UnityEngine;
using Xunit;

public class EvlalinBootTest
{
    [Fact]
    public void HomeListsTopLevelEntries()
    {
        Kiosk.Boot("Evlalin");
        string lDump = Engine.Dump();
        foreach (string lName in new[] { "Randonnées", "Patrimoine", "Infos pratiques" })
            Assert.Contains("ItemName | \"" + lName + "\"", lDump);
        Assert.Empty(Engine.Errors);
    }
}
