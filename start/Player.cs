// Programme de démarrage : fait la part du lecteur Unity (les scènes SelectTemplate et <Template>App, la boucle de frames).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
    public static readonly string[] Templates = { "DemoCom", "Evlalin", "Departemental", "Empty", "Jalrobex" };

    // Enregistre les scènes du build comme le ferait le lecteur, puis charge la scène de démarrage.
    public static void Boot()
    {
        Engine.RegisterScene("SelectTemplate", () => new GameObject("TemplateSelector").AddComponent<TemplateSelector>());
        foreach (string lTemplate in Templates)
        {
            Type lApp = typeof(BaseApplication).Assembly.GetType(lTemplate + "App");
            if (lApp != null)
                Engine.RegisterScene(lTemplate + "App", () => new GameObject(lTemplate + "App").AddComponent(lApp));
        }
        SceneManager.LoadScene("SelectTemplate");
    }

    // Argument : nombre de frames à jouer (par défaut, sans fin).
    static void Main(string[] pArgs)
    {
        long lFrames = pArgs.Length > 0 ? long.Parse(pArgs[0]) : long.MaxValue;
        Boot();
        for (long i = 0; i < lFrames; i++)
        {
            Engine.Step();
            if (i == 600)
                Console.WriteLine(Engine.Dump());
        }
        Console.WriteLine(Engine.Dump());
    }
}
