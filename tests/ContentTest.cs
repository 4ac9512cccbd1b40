/*
 * Writes a small data set into temporary files, runs DataManager.Setup through the frame engine
 * and checks the node tree it builds: urls made from ids, child order, names, behaviours with
 * their styles, and copies made by copy_id in each language.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class ContentTest
{
    // Configuration et styles des données de test, puis DataManager.Setup joué jusqu'au bout
    static void Load()
    {
        // Reloads the configuration from the temporary files and clears the styles and DataManager
        // state left by an earlier test.
        ConfigurationManager.ChangeConfiguration("");
        Style.Reset();
        DataManager.GetInstance().Reset();
        bool lDone = false;
        IEnumerator Run() { yield return DataManager.GetInstance().Setup(); lDone = true; }
        CoroutineObject.GetInstance().StartCoroutine(Run());
        // Fails if Setup has not finished within 1000 frames.
        Assert.True(Engine.RunUntil(() => lDone, 1000));
    }

    [Fact]
    public void BuildsTheNodeTree()
    {
        using TempData lData = new TempData("config/terrainData.txt", "#", "config/config.json", "{\"template\":\"Empty\",\"languages\":[\"fr\"]}",
            "config/styles.json", "[{\"ref\":\"default\"},{\"ref\":\"S\",\"k\":\"v\"}]", "styles/EmptyDefault_base.json", "[]",
            "json-fr/test.json", "{\"menu\":[{\"id\":\"a\",\"name\":\"A\",\"behaviour\":{\"main\":\"EvlalinRandoFiche\",\"menu_item\":{\"template\":\"T\",\"style\":\"S\"}}," +
            "\"menu\":[{\"id\":\"b\",\"nom\":\"B\"}],\"fiches\":[{\"id\":\"c\",\"name\":\"C\"}]}]}");
        Load();
        DataNode lA = DataManager.GetInstance().GetNode("a", "fr");
        Assert.Equal("/a", lA.Url);
        // Entries under "menu" come before those under "fiches", so the order is /a/b then /a/c.
        Assert.Equal(new[] { "/a/b", "/a/c" }, lA.Children.ConvertAll(n => n.Url));
        // Node b gives its name under the key "nom", and it is still read as B.
        Assert.Equal("B", DataManager.GetInstance().GetNode("/a/b", "fr").Name);
        Assert.Equal("EvlalinRandoFiche", lA.Behaviour.MainTemplate);
        Assert.Equal("T", lA.Behaviour.MenuItemTemplate);
        // The menu_item style ref S resolves to the styles.json entry whose k is v.
        Assert.Equal("v", lA.Behaviour.MenuItemStyle.GetRaw("k"));
        // A node with no behaviour gets SimpleListMenu as its main template.
        Assert.Equal("SimpleListMenu", lA.Children[0].Behaviour.MainTemplate);
    }

    // Une copie (copy_id) reprend le nœud de sa propre langue ; une copie d'un nœud absent est passée et le chargement continue
    [Fact]
    public void CopiesTakeTheNodeOfTheirLanguage()
    {
        string Menu(string pLake, string pEnd) => "{\"menu\":[{\"id\":\"a\",\"name\":\"" + pLake + "\"},{\"copy_id\":\"a\"},{\"copy_id\":\"absent\"},{\"id\":\"z\",\"name\":\"" + pEnd + "\"}]}";
        using TempData lData = new TempData("config/terrainData.txt", "#", "config/config.json", "{\"template\":\"Empty\",\"languages\":[\"fr\",\"en\"]}",
            "config/styles.json", "[{\"ref\":\"default\"}]", "styles/EmptyDefault_base.json", "[]", "json-fr/test.json", Menu("Lac", "Fin"), "json-en/test.json", Menu("Lake", "End"));
        Load();
        // The copy of a gets the url /a_ and takes its name from its own language file.
        Assert.Equal("Lac", DataManager.GetInstance().GetNode("/a_", "fr").Name);
        Assert.Equal("Lake", DataManager.GetInstance().GetNode("/a_", "en").Name);
        Assert.Equal("End", DataManager.GetInstance().GetNode("z", "en").Name);
    }
}
