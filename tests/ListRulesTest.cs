// Règles des listes : regroupements et tris de SimpleListMenu, mémoire du défilement, sélection, barre de pages au-delà de 11 pages, grille.
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ListRulesTest
{
    // Un nœud de liste et ses fiches, comme DataManager les construit.
    static DataNode List(string pJson)
    {
        JSONNode lJson = JSON.Parse(pJson);
        // The root gets name "l" and url "/l"; each entry of "fiches" becomes a child named by its
        // id with url "/l/" plus that id, so the rendered rows read as the ids themselves.
        DataNode lList = new DataNode("l", "/l", lJson, "Liste");
        for (int i = 0; i < lJson["fiches"].Count; i++)
            lList.AddChild(new DataNode(lJson["fiches"][i]["id"], "/l/" + lJson["fiches"][i]["id"], lJson["fiches"][i], lJson["fiches"][i]["id"]));
        return lList;
    }

    // Ouvre la liste dans une vue défilante de 300 px de haut et rend ses lignes dans l'ordre (séparateurs compris).
    static IMenu<InfosEnum, InfosEnum> Open(DataNode pNode, ScrollRect pView)
    {
        IMenu<InfosEnum, InfosEnum> lMenu = BaseApplication.GetInstance().MenuMgr.CreateMenu(pNode, pView.transform);
        // Before OnOpen the new menu sits one view width (500 px, from View) to the left;
        // ScrollIsKeptPerNodeAndSelectHighlights checks it is back at 0 once opened.
        Assert.Equal(-500, lMenu.RectTr.offsetMin.x);
        pView.content = lMenu.RectTr;
        // The opening coroutine runs on the ScrollRect's object, and the 20 frames let it finish
        // before any row is read.
        pView.StartCoroutine(lMenu.OnOpen());
        Engine.Run(20);
        return lMenu;
    }

    /// <summary>
    /// Only direct children of the menu are taken, each through its first Text, so group headers
    /// appear between the fiches in display order.
    /// </summary>
    static string Rows(IMenu<InfosEnum, InfosEnum> pMenu) =>
        string.Join(",", pMenu.RectTr.Cast<Transform>().Select(t => t.GetComponentInChildren<Text>().text));

    static ScrollRect View()
    {
        Kiosk.Boot("Jalrobex");
        RectTransform lView = new GameObject("Vue").AddComponent<RectTransform>();
        lView.SetParent(GameObject.Find("JalrobexCanvas(Clone)").transform);
        // 500 x 300 px: 500 is the width the closed menu is shifted by and the page width the
        // paging test counts in.
        lView.sizeDelta = new Vector2(500, 300);
        return lView.gameObject.AddComponent<ScrollRect>();
    }

    /// <summary>
    /// c has no type and d has only type "autre"; the expected orders below put fiches lacking the
    /// sort or pack key, or whose value is outside type_desc, first and ungrouped.
    /// </summary>
    const string Fiches = "\"fiches\":[{\"id\":\"a\",\"type\":\"eglise\",\"commune\":\"Thônes\",\"duration\":\"3h\",\"km\":12},{\"id\":\"b\",\"type\":\"musee\",\"commune\":\"Annecy\",\"duration\":\"5h\",\"km\":3},"
        + "{\"id\":\"c\",\"commune\":\"Annecy\",\"duration\":\"45min\",\"km\":7.5},{\"id\":\"d\",\"type\":\"autre\"}]";

    [Fact]
    public void PackModesGroupUnderSeparatorsAndKeyOrderSorts()
    {
        ScrollRect lView = View();
        Assert.Equal("a,b,c,d", Rows(Open(List("{" + Fiches + "}"), lView)));
        // Durations are compared as times, not as text: 45min < 3h < 5h gives c,a,b, where text
        // order would give a,c,b.
        Assert.Equal("d,c,a,b", Rows(Open(List("{\"key_order\":\"duration\"," + Fiches + "}"), lView)));
        // km is compared as a number: 3 < 7.5 < 12 gives b,c,a, where text order would give a,b,c.
        Assert.Equal("d,b,c,a", Rows(Open(List("{\"key_order\":\"km\"," + Fiches + "}"), lView)));
        // Groups follow the order of type_desc (Musées before Églises), each header followed by
        // its fiches.
        Assert.Equal("c,d,Musées,b,Églises,a", Rows(Open(List("{\"pack_mode\":{\"pack_type\":\"enum\",\"key\":\"type\",\"type_desc\":{\"Musées\":\"musee\",\"Églises\":\"eglise\"}}," + Fiches + "}"), lView)));
        // String groups come in order of first appearance (Thônes from a, then Annecy), not
        // alphabetically.
        Assert.Equal("d,Thônes,a,Annecy,b,c", Rows(Open(List("{\"pack_mode\":{\"pack_type\":\"string\",\"key\":\"commune\"}," + Fiches + "}"), lView)));
        // Duration buckets: 45min falls under 2h, 3h between 2h and 4h, 5h at 4h and more.
        Assert.Equal("d,Jusqu'à 2h,c,Entre 2h et 4h,a,4h et plus,b", Rows(Open(List("{\"pack_mode\":{\"pack_type\":\"duree\"}," + Fiches + "}"), lView)));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ScrollIsKeptPerNodeAndSelectHighlights()
    {
        ScrollRect lView = View();
        DataNode lList = List("{\"fiches\":[" + string.Join(",", Enumerable.Range(1, 12).Select(i => "{\"id\":\"f" + i + "\"}")) + "]}");
        IMenu<InfosEnum, InfosEnum> lMenu = Open(lList, lView);
        // 12 rows in 720 px is 60 px per row, more than the 300 px view, so there is room to
        // scroll.
        Assert.Equal(720, lMenu.RectTr.rect.height);
        lView.verticalNormalizedPosition = 0.25f;
        lView.StartCoroutine(lMenu.OnClose());
        Engine.Run(10);
        lMenu = Open(lList, lView);
        // Closing and reopening the same node restores its scroll position, to two decimals.
        Assert.Equal(0.25f, lView.verticalNormalizedPosition, 2);
        Assert.Equal(0, lMenu.RectTr.offsetMin.x, 0);

        // Children[3] is f4; its row, the fourth child of the menu, takes the style's highlight
        // colour while the row before it stays white.
        lMenu.Select(lList.Children[3]);
        Button lItem = lMenu.RectTr.GetChild(3).GetComponent<Button>();
        Assert.Equal(Style.GetStyle("SimpleMenuItem").GetColor(SimpleMenuItemStyle.HighlightColor), lItem.colors.normalColor);
        Assert.Equal(Color.white, lMenu.RectTr.GetChild(2).GetComponent<Button>().colors.normalColor);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PageBarShowsEndsAndDotsOverElevenPages()
    {
        ScrollRect lView = View();
        lView.content = new GameObject("Pages").AddComponent<RectTransform>();
        lView.content.SetParent(lView.transform);
        // 15 pages, each one view width (500 px) wide.
        lView.content.sizeDelta = new Vector2(500 * 15, 300);
        lView.horizontalNormalizedPosition = 0;
        Paging lPaging = new GameObject("Paging").AddComponent<RectTransform>().gameObject.AddComponent<Paging>();
        List<int> lAsked = new List<int>();
        lPaging.BeforeGoto = p => lAsked.Add(p);
        lPaging.AfterGoto = () => { };
        lPaging.SetPages((RectTransform)lView.transform, lView, 15, null, Color.red);
        Engine.Run(2);
        string Shown() => string.Join(" ", lPaging.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponentInChildren<Text>().text));
        Assert.Equal("1 2 3 4 5 … 11 12 13 14 15", Shown());

        lPaging.GoToPage(8);
        Engine.Run(10);
        // BeforeGoto receives a zero-based index, so page 8 arrives as 7, and 7 out of 0..14 gives
        // the normalized position 0.5.
        Assert.Equal(new[] { 7 }, lAsked);
        Assert.Equal(0.5f, lView.horizontalNormalizedPosition, 2);
        // Here the bar shows the five pages centred on 8, keeps the first and last pages, and puts
        // dots in both gaps.
        Assert.Equal("1 … 6 7 8 9 10 … 15", Shown());
    }

    [Fact]
    public void GridPositionsGoRowByRow()
    {
        // Cells of 100 x 50, spacing 10 x 5, 2 columns and a left padding of 7 (Vector4 x): x = 7
        // + column * 110 and y = -row * 55, so the fifth item opens the third row at (7, -110).
        List<Vector2> lPositions = GridUtils.GetPositionForItems(5, new GridUtils.GridParameters(new Vector2(100, 50), new Vector2(10, 5), 2, new Vector4(7, 0, 0, 0)));
        Assert.Equal(new[] { new Vector2(7, 0), new Vector2(117, 0), new Vector2(7, -55), new Vector2(117, -55), new Vector2(7, -110) }, lPositions);
    }
}
