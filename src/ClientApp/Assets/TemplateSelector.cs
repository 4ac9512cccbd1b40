/*
 * On Awake, loads the scene named by the configured template plus "App", logging an error if
 * loading throws.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class TemplateSelector: MonoBehaviour
{
    private void Awake()
    {
        string template = ConfigurationManager.GetTemplate();
        try
        {
            SceneManager.LoadScene(template + "App");
        }
        catch { Debug.LogError("Fail : template isn't defined in config.json : " + template); }
    }
}
