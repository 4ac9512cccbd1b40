// Programme de démarrage : fait la part du lecteur Unity (les scènes SelectTemplate et <Template>App, la boucle de frames).
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    public static readonly string[] Templates = { "DemoCom", "Evlalin", "Departemental", "Empty", "Jalrobex" };

    // Enregistre les scènes du build comme le ferait le lecteur, puis charge la scène de démarrage.
    // Le dossier courant est celui du projet (le parent de Assets), comme dans l'éditeur Unity.
    public static void Boot()
    {
        Environment.CurrentDirectory = Path.GetDirectoryName(Application.dataPath);
        // Le serveur de courrier local (stubs/Servers) présente un certificat auto-signé pour 127.0.0.1 : on s'y fie (SmtpClient le consulte).
#pragma warning disable SYSLIB0014
        ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => e == SslPolicyErrors.None || (e == SslPolicyErrors.RemoteCertificateChainErrors && c.Subject == "CN=127.0.0.1");
#pragma warning restore SYSLIB0014
        Engine.RegisterScene("SelectTemplate", () => new GameObject("TemplateSelector").AddComponent<TemplateSelector>());
        foreach (string lTemplate in Templates)
        {
            // Templates without a <Template>App class in the application assembly get no scene.
            // Each pass has its own lTemplate and lApp, so every registered scene builds its own
            // application.
            Type lApp = typeof(BaseApplication).Assembly.GetType(lTemplate + "App");
            if (lApp != null)
                Engine.RegisterScene(lTemplate + "App", () => new GameObject(lTemplate + "App").AddComponent(lApp));
        }
        SceneManager.LoadScene("SelectTemplate");
    }

    // Démarre avec la configuration d'un autre gabarit (config/<Gabarit>/config.json et styles.json), comme un univers DemoCom.
    public static void UseTemplate(string pTemplate)
    {
        Environment.CurrentDirectory = Path.GetDirectoryName(Application.dataPath);
        string lFolder = Path.Combine(Application.streamingAssetsPath, "config", pTemplate);
        bool lOwn = Directory.Exists(lFolder);
        ConfigurationManager.ChangeConfiguration(lOwn ? Path.Combine(lFolder, "config.json") : "");
        Style.Reset(lOwn ? Path.Combine(lFolder, "styles.json") : "");
    }

    // Joue les frames jusqu'à la fermeture de l'écran de chargement (écrit chaque étape affichée si pLog),
    // puis deux secondes, le temps que l'accueil s'anime.
    public static bool RunBoot(int pMaxFrames, bool pLog)
    {
        // lSeen keeps the check from passing before the loading screen has appeared: it must show,
        // then be gone.
        bool lSeen = false;
        string lLast = null;
        bool lBooted = Engine.RunUntil(() =>
        {
            GameObject lLoading = GameObject.Find("LoadingManager");
            string lInfo = lLoading != null ? lLoading.GetComponentInChildren<Text>().text : null;
            if (pLog && lInfo != null && lInfo != lLast)
                Console.WriteLine("[Chargement] " + lInfo);
            // The last text survives frames without the screen, so the same message is not printed
            // twice.
            lLast = lInfo ?? lLast;
            lSeen |= lLoading != null;
            return lSeen && lLoading == null;
        }, pMaxFrames);
        Engine.Run(60);
        return lBooted;
    }

    // Arguments : [nombre de frames après le démarrage (par défaut sans fin)] [gabarit]
    static void Main(string[] pArgs)
    {
        // A non-numeric first argument makes long.Parse throw.
        long lFrames = pArgs.Length > 0 ? long.Parse(pArgs[0]) : long.MaxValue;
        // The template is applied before Boot so its configuration and styles are in place when
        // the first scene loads.
        if (pArgs.Length > 1)
            UseTemplate(pArgs[1]);
        Boot();
        RunBoot(100000, true);
        Console.WriteLine(Engine.Dump());
        for (long i = 0; i < lFrames; i++)
            Engine.Step();
    }
}
