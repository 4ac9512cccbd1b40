// Démarrage du kiosque pour les tests : un processus neuf à chaque fois (état statique remis à zéro), serveurs locaux partagés.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
            mStarted = true;
            try { LocalServers = Servers.StartAll(Path.Combine(Engine.DataPath, "StreamingAssets", "samples")); }
            catch (System.Net.HttpListenerException) { } // les serveurs tournent déjà (dotnet run --project stubs/Servers)
        }
        typeof(LanguageManager).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(ConfigurationManager).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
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

    // Evlalin démarre sous son écran d'attente (DynamicScreenModule) : un toucher le cache, comme le ferait un visiteur.
    public static void TapAttractAway() => Assert.True(Engine.Click(GameObject.Find("DynamicScreenCanvas(Clone)/Background/TransparentButton")));
}

// Données d'un test (Engine.DataPath temporaire) : paires chemin sous StreamingAssets, contenu ; remises par défaut à la fin.
public sealed class TempData : System.IDisposable
{
    public readonly string Root = Directory.CreateTempSubdirectory().FullName;

    public TempData(params string[] pPathsAndContents)
    {
        for (int i = 0; i < pPathsAndContents.Length; i += 2)
        {
            string lFile = Path.Combine(Root, "StreamingAssets", pPathsAndContents[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(lFile));
            File.WriteAllText(lFile, pPathsAndContents[i + 1]);
        }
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
