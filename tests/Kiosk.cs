// Démarrage du kiosque pour les tests : un processus neuf à chaque fois (état statique remis à zéro), serveurs locaux partagés.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Resets the engine and the static state, then boots a template and waits until its opening flight
/// ends.
/// </summary>
public static class Kiosk
{
    static bool mStarted;

    // Les serveurs locaux démarrés par le premier Boot (vide s'ils tournaient déjà)
    public static List<System.IDisposable> LocalServers = new List<System.IDisposable>();

    public static void Boot(string pTemplate, int pMaxFrames = 20000)
    {
        Engine.Reset();
        if (!mStarted)
        {
            // The flag is set before trying, so a failed start is not retried on later boots;
            // LocalServers then stays empty.
            mStarted = true;
            try { LocalServers = Servers.StartAll(Path.Combine(Engine.DataPath, "StreamingAssets", "samples")); }
            catch (System.Net.HttpListenerException) { } // les serveurs tournent déjà (dotnet run --project stubs/Servers)
        }
        // Clearing these singletons makes the next GetInstance rebuild language and configuration
        // for this template instead of reusing the previous test's.
        typeof(LanguageManager).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(ConfigurationManager).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // The isochrone cache is cleared too, so results computed under another template are not
        // reused.
        typeof(IsochroneModule).GetField("IsoByRangeAndProfile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DataDownloader.ignoreDownload = false;
        DataManager.GetInstance().Reset();
        WeatherInfos.CurrentWeather = null;
        SimpleListMenu.ClearSavePosition();
        SimpleListMenu.ClearStock();
        DrarimexMenuList.ClearStock();
        DrarimexFicheList.ClearStock();
        Player.UseTemplate(pTemplate);
        Player.Boot();
        // A boot that has not finished within pMaxFrames fails, and the message carries a dump of
        // the screen.
        Assert.True(Player.RunBoot(pMaxFrames, false), "boot of " + pTemplate + " did not end:\n" + Engine.Dump());
        // L'accueil vole jusqu'au « vous êtes ici » (YouAreHerePOI) : la carte est prête une fois le vol fini
        Engine.RunUntil(() => BaseApplication.GetInstance().CameraMgr.Mode != CamMode.GoTo, 2000);
    }

    // Un tap sur un objet de l'écran, puis le temps que l'écran réponde
    public static void Tap(Component pTarget, int pFrames = 30)
    {
        Assert.True(Engine.Click(pTarget.gameObject), pTarget.name);
        Engine.Run(pFrames);
    }

    // Ce que lit un visiteur d'un panneau : ses textes affichés, mesurés comme le moteur les mesure (0,5 × taille un caractère,
    // 1,2 × taille une ligne, placés dans leur rect selon leur alignement), à l'écart l'un de l'autre et des icônes : les images
    // visibles qui ne les portent pas et ne couvrent pas tout leur bloc (un fond). Ce qu'un masque cache ne compte pas.
    public static void AssertReadable(Component pPanel)
    {
        // Only enabled, non-blank texts whose box keeps some area after masking are checked. A
        // text masked away entirely is ignored.
        var lTexts = pPanel.GetComponentsInChildren<Graphic>().Where(g => g.enabled && (g is Text || g is TMP_Text) && Shown(g).Trim() != "")
            .Select(g => (Text: g, Box: Seen(g, Box(g)))).Where(t => t.Box.width > 0 && t.Box.height > 0).ToList();
        // Icons are the enabled images with non-zero alpha, clipped by their masks as well.
        var lIcons = pPanel.GetComponentsInChildren<Image>().Where(i => i.enabled && i.color.a > 0)
            .Select(i => (Icon: i, Box: Seen(i, World(i.rectTransform, i.rectTransform.rect)))).ToList();
        var lFound = new List<string>();
        for (int i = 0; i < lTexts.Count; i++)
        {
            var (lText, lBox) = lTexts[i];
            // The parent's rect is the text's block. A text without a RectTransform parent uses
            // its own rect.
            RectTransform lParent = lText.transform.parent as RectTransform ?? lText.rectTransform;
            Rect lBloc = World(lParent, lParent.rect);
            // Skip(i + 1) reports each pair of texts only once.
            lFound.AddRange(lTexts.Skip(i + 1).Where(t => Cross(lBox, t.Box)).Select(t => Shown(lText) + " " + lBox + " on " + Shown(t.Text) + " " + t.Box));
            // An image the text sits inside, or one covering its whole block, is a background and
            // is not counted.
            lFound.AddRange(lIcons.Where(c => !lText.transform.IsChildOf(c.Icon.transform) && Cross(lBox, c.Box) && !Covers(c.Box, lBloc))
                .Select(c => Shown(lText) + " " + lBox + " under " + c.Icon.name + " " + c.Box));
        }
        Assert.True(lFound.Count == 0, string.Join("\n", lFound));
    }

    // Des libellés peints sur ce qu'ils nomment : chaque texte, mesuré, tient dans le rect de son parent (case, touche, bouton, pastille)
    public static void AssertDrawnOn(params Component[] pLabels)
    {
        var lOff = pLabels.Select(l => (Text: l.GetComponent<Text>(), Parent: (RectTransform)l.transform.parent)).Select(t => (t.Text, t.Parent, Box: Box(t.Text)))
            .Where(t => !Covers(World(t.Parent, t.Parent.rect), t.Box)).Select(t => t.Text.text + " " + t.Box + " off " + t.Parent.name).ToList();
        Assert.True(lOff.Count == 0, string.Join("\n", lOff));
    }

    // La part d'un rect que laissent voir les masques au-dessus de lui
    static Rect Seen(Component pPart, Rect pBox)
    {
        // The walk starts at the part itself, so its own Mask clips it too. Disabled masks are
        // ignored.
        for (Transform lMask = pPart.transform; lMask != null; lMask = lMask.parent)
            if (lMask.GetComponent<Mask>() is Mask lOn && lOn.enabled)
                pBox = Cut(pBox, World((RectTransform)lMask, ((RectTransform)lMask).rect));
        return pBox;
    }

    /// <summary>
    /// This is the intersection of two rects. With no overlap the size is clamped to 0 rather than
    /// going negative: a = (0,0,10,10) and m = (20,0,5,10) give x = 20 and width 0.
    /// </summary>
    static Rect Cut(Rect a, Rect m)
    {
        float x = Mathf.Max(a.xMin, m.xMin), y = Mathf.Max(a.yMin, m.yMin);
        return new Rect(x, y, Mathf.Max(0, Mathf.Min(a.xMax, m.xMax) - x), Mathf.Max(0, Mathf.Min(a.yMax, m.yMax) - y));
    }

    // Ce qu'un visiteur voit d'un objet de l'écran : la part que laissent ses masques, dans l'écran
    public static Rect Seen(Component pPart)
    {
        RectTransform lRect = (RectTransform)pPart.transform;
        // The rect is clipped to the screen before the masks, so a part that is off screen has
        // zero size.
        return Seen(pPart, Cut(World(lRect, lRect.rect), new Rect(0, 0, Screen.width, Screen.height)));
    }

    // Un objet vu, qu'aucune image visible peinte après lui (hors de ses enfants) ne couvre, même en partie
    public static void AssertOnTop(Component pPart)
    {
        Rect lSeen = Seen(pPart);
        Transform lRoot = pPart.transform;
        while (lRoot.parent != null) lRoot = lRoot.parent;
        // Depth-first hierarchy order is taken as paint order. Whatever comes after the part,
        // outside its children, is painted over it.
        Transform[] lOrder = lRoot.GetComponentsInChildren<Transform>();
        // A mask that hides its own graphic paints nothing, so it is not counted.
        var lOver = lOrder.Skip(System.Array.IndexOf(lOrder, pPart.transform) + 1).Where(t => !t.IsChildOf(pPart.transform))
            .SelectMany(t => t.GetComponents<Graphic>()).Where(g => (g is Image || g is RawImage) && g.enabled && g.color.a > 0
                && !(g.GetComponent<Mask>() is Mask m && m.enabled && !m.showMaskGraphic) && Cross(Seen(g), lSeen))
            .Select(g => g.name + " " + Seen(g)).ToList();
        // The check also fails when nothing of the part is on screen.
        Assert.True(lSeen.width > 0 && lSeen.height > 0 && lOver.Count == 0, pPart.name + " " + lSeen + " under " + string.Join(", ", lOver));
    }

    static string Shown(Graphic pText) => pText is Text t ? t.text : ((TMP_Text)pText).text;

    /// <summary>
    /// Covers tolerates 0.5 px on each side, so rounding does not fail it.
    /// </summary>
    static bool Covers(Rect a, Rect b) => a.xMin <= b.xMin + 0.5f && a.yMin <= b.yMin + 0.5f && a.xMax >= b.xMax - 0.5f && a.yMax >= b.yMax - 0.5f;

    /// <summary>
    /// The two rects must overlap by more than 0.5 px on both axes. Edges that only touch are not a
    /// crossing.
    /// </summary>
    static bool Cross(Rect a, Rect b) => Mathf.Min(a.xMax, b.xMax) - Mathf.Max(a.xMin, b.xMin) > 0.5f && Mathf.Min(a.yMax, b.yMax) - Mathf.Max(a.yMin, b.yMin) > 0.5f;

    // La place du texte à l'écran : sa mesure (coupée à la largeur du rect s'il passe à la ligne), au coin, bord ou centre de son alignement.
    public static Rect Box(Graphic pText)
    {
        Rect lRect = pText.rectTransform.rect;
        Text lText = pText as Text;
        TMP_Text lPro = pText as TMP_Text;
        // TextMeshPro texts are always treated as wrapping.
        bool lWrap = lText == null || lText.horizontalOverflow == HorizontalWrapMode.Wrap;
        float lSize = lText != null ? lText.fontSize : lPro.fontSize;
        string lShown = System.Text.RegularExpressions.Regex.Replace(Shown(pText), "<[^>]*>", "");
        TextGenerationSettings lSettings = lText != null ? lText.GetGenerationSettings(lRect.size) : new TextGenerationSettings { fontSize = (int)lSize, lineSpacing = 1, generationExtents = lRect.size };
        // Markup tags are stripped first. Width is 0.5 × font size per character of the longest
        // line, so "Hello" at size 20 is 50 px. Height comes from Unity's text generator.
        float w = lShown.Split('\n').Max(l => l.Length) * 0.5f * lSize, h = new TextGenerator().GetPreferredHeight(lShown, lSettings);
        if (lWrap) w = Mathf.Min(w, lRect.width);
        int lAlign = lText != null ? (int)lText.alignment : (int)lPro.alignment;
        // TextAnchor runs from UpperLeft to LowerRight in rows of three, so % 3 gives the column
        // and / 3 the row. TextMeshPro uses flags instead: 0x2 is centre, 0x4 right, 0x200 middle
        // and 0x400 bottom. Any other value falls to left and top.
        int lColumn = lText != null ? lAlign % 3 : (lAlign & 2) != 0 ? 1 : (lAlign & 4) != 0 ? 2 : 0;
        int lRow = lText != null ? lAlign / 3 : (lAlign & 0x200) != 0 ? 1 : (lAlign & 0x400) != 0 ? 2 : 0;
        // Column 1 adds half the free width and column 2 all of it. For example, rect width 200
        // with w 80, centred, gives an x offset of 60. Rows go down from the top edge the same
        // way.
        return World(pText.rectTransform, new Rect(lRect.xMin + (lRect.width - w) * lColumn / 2f, lRect.yMax - h - (lRect.height - h) * lRow / 2f, w, h));
    }

    static Rect World(RectTransform pTransform, Rect pLocal)
    {
        // Min and Abs keep the size positive when the transform flips the rect or turns it by
        // 180°.
        Vector3 a = pTransform.TransformPoint(pLocal.min), b = pTransform.TransformPoint(pLocal.max);
        return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
    }

    // Evlalin démarre sous son écran d'attente (DynamicScreenModule) : un toucher le cache, comme le ferait un visiteur.
    public static void TapAttractAway() => Assert.True(Engine.Click(GameObject.Find("DynamicScreenCanvas(Clone)/Background/TransparentButton")));
}

// Données d'un test (Engine.DataPath temporaire) : paires chemin sous StreamingAssets, contenu ; remises par défaut à la fin.
public sealed class TempData : System.IDisposable
{
    /// <summary>
    /// Each instance gets a new temporary directory of its own.
    /// </summary>
    public readonly string Root = Directory.CreateTempSubdirectory().FullName;

    public TempData(params string[] pPathsAndContents)
    {
        // Arguments go as path, content pairs, so their count must be even.
        for (int i = 0; i < pPathsAndContents.Length; i += 2)
        {
            string lFile = Path.Combine(Root, "StreamingAssets", pPathsAndContents[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(lFile));
            File.WriteAllText(lFile, pPathsAndContents[i + 1]);
        }
        // The engine is reset before DataPath points here, so the next boot reads these files.
        // Dispose resets again, clears DataPath and deletes the whole tree.
        Engine.Reset();
        Engine.DataPath = Root;
    }

    public void Dispose()
    {
        Engine.Reset();
        Engine.DataPath = null;
        Directory.Delete(Root, true);
    }
}
