// Gabarit Departemental : l'accueil liste le département et les offices du contenu d'exemple.
using UnityEngine;
using Xunit;

public class DepartementalBootTest
{
    [Fact]
    public void HomeListsDepartementAndOffices()
    {
        Kiosk.Boot("Departemental");
        string lHome = Engine.Dump();
        foreach (string lName in new[] { "Le département", "Office du lac", "Office de la montagne" })
            Assert.Contains("\"" + lName + "\"", lHome);
        Assert.Empty(Engine.Errors);
    }
}
