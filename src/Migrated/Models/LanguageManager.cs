/*
 * Holds the UI translations read once from Traductions.csv in streamingAssets, along with the
 * current language, which starts as "fr". GetValue looks a key up in the current language.
 * SetLanguage switches language by deactivating every module, changing the language, and then
 * reactivating the modules and refreshing them and the menu.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LanguageManager
{
    private static LanguageManager mInstance;
    private Dictionary<string, Dictionary<string, string>> mKeyAndTradByLanguage = new Dictionary<string, Dictionary<string, string>>();

    public static LanguageManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new LanguageManager();
        }
        return mInstance;
    }

    /// <summary>
    /// Each line is split on ';'. The row whose first cell is "Key" names the language columns, and
    /// every other row with at least two cells adds its first cell as a key in each language.
    /// Example: "Key;fr;en" followed by "hi;Salut;Hello" gives fr["hi"] = "Salut". The header must
    /// come before the data rows, and a duplicate language or key makes Add throw.
    /// </summary>
    private LanguageManager()
    {
        string[] lines = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Traductions.csv"));
        Dictionary<int, string> lLanguageIndex = new Dictionary<int, string>();

        for (int i = 0; i < lines.Length; ++i)
        {
            string[] lValues = lines[i].Split(';');
            if (lValues.Length > 1)
            {
                if (lValues[0] == "Key")
                {
                    for (int j = 1; j < lValues.Length; j++)
                    {
                        mKeyAndTradByLanguage.Add(lValues[j], new Dictionary<string, string>());
                        lLanguageIndex.Add(j, lValues[j]);
                    }
                }
                else
                {
                    for (int j = 1; j < lValues.Length; j++)
                    {
                        mKeyAndTradByLanguage[lLanguageIndex[j]].Add(lValues[0], lValues[j]);
                    }
                }
            }
        }
    }

    public static string CurrentLanguage
    {
        get { return GetInstance().mCurrentLanguage; }
    }

    private string mCurrentLanguage = "fr";

    /// <summary>
    /// Returns "" for an unknown key; when the current language has no column, it logs an error and
    /// returns "".
    /// </summary>
    public static string GetValue(string pKey)
    {
        if (GetInstance().mKeyAndTradByLanguage.ContainsKey(CurrentLanguage))
        {
            if (GetInstance().mKeyAndTradByLanguage[CurrentLanguage].ContainsKey(pKey))
            {
                return GetInstance().mKeyAndTradByLanguage[CurrentLanguage][pKey];
            }
            return "";
        }
        else
        {
            Debug.LogError("La langue n'est pas définie ! " + CurrentLanguage);
            return "";

        }
    }

    /// <summary>
    /// Does nothing when the language is already current unless pForce is set, or when the language
    /// is missing from the CSV or from the configuration.
    /// </summary>
    public void SetLanguage(string language, bool pForce = false)
    {
        if (language == CurrentLanguage && !pForce)
        {
            return;
        }

        if (mKeyAndTradByLanguage.ContainsKey(language) && ConfigurationManager.GetLanguages().Contains(language))
        {
            foreach (var module in BaseApplication.GetInstance().GetModules())
            {
                module.Deactivate();
            }

            mCurrentLanguage = language;

            foreach (var modules in BaseApplication.GetInstance().GetModules())
            {
                modules.Activate();
                modules.UpdateLanguage();
                // DownloadModule is activated for its language update and then deactivated again.
                if(modules is DownloadModule)
                {
                    modules.Deactivate();
                }
            }
            BaseApplication.GetInstance().MenuMgr.UpdateLanguage();

            Debug.Log("new language used is : " + language);

        }
    }
}
