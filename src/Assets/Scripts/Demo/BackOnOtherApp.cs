/*
 * Persistent back button that turns data downloading back on and switches the application with
 * empty config and style paths.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackOnOtherApp : MonoBehaviour
{
    public void Init()
    {
        DontDestroyOnLoad(gameObject);
        GetComponentInChildren<Button>().onClick.AddListener(() => BackOnMainApp());
    }

    private void BackOnMainApp()
    {
        DataDownloader.ignoreDownload = false;
        BaseApplication.GetInstance().SwitchApplication("", "");
    }
}
