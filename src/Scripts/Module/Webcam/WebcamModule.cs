/*
 * Adds a top-right toggle button that shows or hides the webcam pins held under the "webcams" data
 * node. Setup builds the button only when that node exists and has children, and registers those
 * children as a display group. OnClick flips isDisplaying, asks the 3D display to show or hide
 * that group, and swaps the button between its on and off sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;

public class WebcamModule : MonoBehaviour, IModule
{
    private Button mButton;
    private Image mImg;
    /// <summary>
    /// Tracks whether the pins are shown; it starts false, matching the off sprite set in Setup.
    /// </summary>
    private bool isDisplaying;
    private Sprite webcamOn;
    private Sprite webcamOff;

    #region IModule implementation

    public void Activate() { }

    public void Deactivate() { }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        DataNode list = DataManager.GetInstance().GetNode("webcams");

        if (list != null && list.Children.Count > 0)
        {
            webcamOn = pStyle.GetSprite(WebcamModuleStyle.IconOn);
            webcamOff = pStyle.GetSprite(WebcamModuleStyle.IconOff);

            GameObject lUGO = new GameObject("Webcams");
            // Layer 5 is Unity's built-in UI layer.
            lUGO.layer = 5;
            mImg = lUGO.AddComponent<Image>();
            mImg.sprite = webcamOff;
            mButton = lUGO.AddComponent<Button>();
            mButton.targetGraphic = mImg;
            mButton.onClick.AddListener(() => { OnClick(); });
            lUGO.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);

            RectTransform lBtnRT = mImg.rectTransform;
            // With anchors and pivot at (1,1), the button is placed against the canvas's top-right
            // corner, so the style position is an offset from that corner.
            lBtnRT.anchorMin = lBtnRT.anchorMax = lBtnRT.pivot = Vector3.one;
            Vector2 size = pStyle.GetVec2(WebcamModuleStyle.Size);
            mImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            mImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

            mImg.rectTransform.anchoredPosition3D = pStyle.GetVec3(WebcamModuleStyle.Position);

            // The group is registered here so that OnClick can later show or hide it under the
            // "webcams" name.
            BaseApplication.GetInstance().Disp3D.AddGroup("webcams", list.Children);
        }
        yield break;
    }

    private void OnClick()
    {
        // The node is fetched again on each click rather than cached; if it is missing, the click
        // does nothing.
        DataNode list = DataManager.GetInstance().GetNode("webcams");
        if (list != null)
        {
            if (!isDisplaying)
            {
                isDisplaying = true;
                BaseApplication.GetInstance().Disp3D.ShowData(list.Children, "webcams");
                mImg.sprite = webcamOn;
            }
            else
            {
                isDisplaying = false;
                BaseApplication.GetInstance().Disp3D.HideData(list.Children, "webcams");
                mImg.sprite = webcamOff;
            }
        }
    }

    public void UpdateModule()
    {
    }

    public void UpdateLanguage() { }

    #endregion
}
