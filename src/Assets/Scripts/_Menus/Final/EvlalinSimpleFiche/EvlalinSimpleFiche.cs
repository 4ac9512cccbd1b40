/*
 * Builds and animates a popup detail sheet for one DataNode. Init fills a left column (title,
 * address, phone, and a QR code of the web link) and a right column (text blocks and an image
 * viewer) from the node's content, hiding any part whose value is empty. Image links come from the
 * Images list, or else from each Medias entry's URL. With two or more links, the Diaporama
 * coroutine and the Next, Previous and chip buttons all move the same currentIndex and go through
 * ChangeImage, which cross-fades two RawImages that swap roles. The mChangeImage flag keeps
 * transitions from overlapping, and each finished transition schedules the next slide. OnOpen
 * slides the sheet in from one screen width to the right; OnClose stops coroutines, destroys the
 * shown textures, slides it out and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EvlalinSimpleFiche : MonoBehaviour, IMenu<EvlalinSimpleFicheStyle, EvlalinSimpleFicheData>
{
    public DataNode CurrentData { get; set; }
    /// <summary>
    /// Fixed references to the two stacked image slots; currentImage and otherImage point at these
    /// and swap after every transition.
    /// </summary>
    private RawImage mImage;
    private RawImage mImage2;
    private Style mCurrentStyle;
    private RectTransform mImagesButtonsBlock;
    private Coroutine DiaporamaCorout;
    /// <summary>
    /// Index into mTextures of the shown image; it starts at 0 and wraps in both directions.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// The RawImage that is visible now; otherImage is the one faded in by the next transition.
    /// </summary>
    private RawImage currentImage;
    private RawImage otherImage;

    public RectTransform RectTr { get; set; }
    public bool IsSelected { get; set; }
    /// <summary>
    /// The sheet always reports itself as a popup.
    /// </summary>
    public bool IsPopup { get { return true; } }

    /// <summary>
    /// One chip per image link, capped at 20, so chip i matches mTextures[i].
    /// </summary>
    List<Image> imagesChips = new List<Image>();

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        mCurrentStyle = pStyle;

        // The layout group stays disabled while the content is filled and is enabled again at the
        // end of Init, followed by a forced rebuild.
        VerticalLayoutGroup lVLGroup = GetComponentInChildren<VerticalLayoutGroup>();
        lVLGroup.enabled = false;
        CurrentData = pDesc;

        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);

        // On prend les mêmes caractéristiques que le menu principal
        RectTransform lMainMenu = transform.parent.Find("MainMenu/DynamicMenu").GetComponent<RectTransform>();
        RectTr.anchorMin = lMainMenu.anchorMin;
        RectTr.anchorMax = lMainMenu.anchorMax;
        RectTr.pivot = lMainMenu.pivot;
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;
        // The sheet starts one full screen width to the right of the main menu, off screen; OnOpen
        // later animates it to the menu's own position.
        RectTr.anchoredPosition3D = lMainMenu.anchoredPosition3D + new Vector3(Screen.width, 0, 0);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lMainMenu.rect.width);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lMainMenu.rect.height);

        // The left foreground colour is shared by the title, both icons and their texts.
        Color c = mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.LeftForegroundColor);

        transform.Find("BgLeft").GetComponent<Image>().color = mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.LeftBackgroundColor);
        GetComponent<Image>().color = mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.BackgroundColor);

        transform.Find("RightPart/Scrollbar/Sliding Area/Handle").GetComponent<Image>().color = mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.ScrollColor);
        transform.Find("RightPart/Scrollbar").GetComponent<Image>().color = mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.ScrollBackgroundColor);

        Text lHeadTitle = transform.Find("BgLeft/Title").GetComponent<Text>();
        lHeadTitle.text = CurrentData.Name;
        lHeadTitle.color = c;

        transform.Find("BgLeft/Icon_GPS").GetComponent<Image>().sprite = mCurrentStyle.GetSprite(EvlalinSimpleFicheStyle.GPSIcon);
        transform.Find("BgLeft/Icon_GPS").GetComponent<Image>().color = c;
        Text lAddressNode = transform.Find("BgLeft/Icon_GPS").GetComponentInChildren<Text>();
        lAddressNode.text = CurrentData.ContentNode[EvlalinSimpleFicheData.address.Value];
        lAddressNode.color = c;
        // An empty address hides the whole GPS icon row, not just its text.
        if (string.IsNullOrEmpty(lAddressNode.text))
        {
            lAddressNode.transform.parent.gameObject.SetActive(false);
        }

        transform.Find("BgLeft/Icon_Phone").GetComponent<Image>().sprite = mCurrentStyle.GetSprite(EvlalinSimpleFicheStyle.PhoneIcon);
        transform.Find("BgLeft/Icon_Phone").GetComponent<Image>().color = c;
        Text lPhoneNode = transform.Find("BgLeft/Icon_Phone").GetComponentInChildren<Text>();
        lPhoneNode.text = CurrentData.ContentNode[EvlalinSimpleFicheData.phone.Value];
        lPhoneNode.color = c;
        if (string.IsNullOrEmpty(lPhoneNode.text))
        {
            lPhoneNode.transform.parent.gameObject.SetActive(false);
        }

        // QR Code
        transform.Find("BgLeft/Icon_Web").GetComponent<Image>().sprite = mCurrentStyle.GetSprite(EvlalinSimpleFicheStyle.WebIcon);
        Image lImageQRCode = transform.Find("BgLeft/Icon_Web/QRCode").GetComponent<Image>();
        Image lImageQRCodeBackGroud = transform.Find("BgLeft/Icon_Web/QRCode_Bg").GetComponent<Image>();
        lImageQRCodeBackGroud.sprite = mCurrentStyle.GetSprite(EvlalinSimpleFicheStyle.QrBackgroundIcon);
        lImageQRCodeBackGroud.color = mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.QrBackground);
        // The QR code encodes the raw web value at 512 with the style's QR colours; without a
        // value, the whole Icon_Web row is hidden.
        if (!string.IsNullOrEmpty(CurrentData.ContentNode[EvlalinSimpleFicheData.web.Value]))
        {
            string lWebLink = CurrentData.ContentNode[EvlalinSimpleFicheData.web.Value];

            lImageQRCode.sprite = Utils.StringToQRCode(lWebLink,
                mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.QrBackground),
                mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.QrForeground), encodeSize: 512);
        }
        else
        {
            lImageQRCode.transform.parent.gameObject.SetActive(false);
        }

        string BlocsPath = "RightPart/ScrollInfos/VerticalGroup/";
        SetBloc(LanguageManager.GetValue("Fiche_Description"), BlocsPath + "Description", EvlalinSimpleFicheData.DescriptionCard, true);
        // SetBloc deactivates a block whose value is missing or empty, so an inactive block here
        // means DescriptionCard had nothing, and the same block is filled again from
        // DescriptionFallBack.
        if (!transform.Find(BlocsPath + "Description").gameObject.activeSelf)
        {
            SetBloc(LanguageManager.GetValue("Fiche_Description"), BlocsPath + "Description", EvlalinSimpleFicheData.DescriptionFallBack, true);
        }

        SetBloc(LanguageManager.GetValue("FicheService_Language"), BlocsPath + "Langues", EvlalinSimpleFicheData.languages);
        SetBloc(LanguageManager.GetValue("FicheService_Service"), BlocsPath + "Services", EvlalinSimpleFicheData.services);
        SetBloc(LanguageManager.GetValue("FicheService_Equipment"), BlocsPath + "Equipement", EvlalinSimpleFicheData.equipment);
        // Blocks passed true read the node as one string; the others read each child as a list
        // item.
        SetBloc(LanguageManager.GetValue("FicheService_Prices"), BlocsPath + "Tarifs", EvlalinSimpleFicheData.prices, true);
        SetBloc(LanguageManager.GetValue("FicheService_Payment"), BlocsPath + "Paiement", EvlalinSimpleFicheData.payment);
        SetBloc(LanguageManager.GetValue("FicheService_Opening"), BlocsPath + "Ouvertures", EvlalinSimpleFicheData.opening, true);

        // IMAGES
        mImagesButtonsBlock = transform.Find("RightPart/ImagesButtons").GetComponent<RectTransform>();

        Image lNextButton = mImagesButtonsBlock.Find("NextButton").GetComponent<Image>();
        Image lPreviousButton = mImagesButtonsBlock.Find("PreviousButton").GetComponent<Image>();
        lNextButton.sprite = mCurrentStyle.GetSprite(EvlalinSimpleFicheStyle.NextImage);
        lPreviousButton.sprite = mCurrentStyle.GetSprite(EvlalinSimpleFicheStyle.PreviousImage);
        lNextButton.color = lPreviousButton.color = mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.NextPreviousColor);
        lNextButton.GetComponent<Button>().onClick.AddListener(NextImageClicked);
        lPreviousButton.GetComponent<Button>().onClick.AddListener(PreviousImageClicked);

        mImage = transform.Find("RightPart/Mask/FullImage").GetComponentInChildren<RawImage>();
        mImage2 = transform.Find("RightPart/Mask/FullImage2").GetComponentInChildren<RawImage>();
        currentImage = mImage;
        otherImage = mImage2;

        // mTextures holds link strings, not textures; a texture is fetched from MediaManager only
        // when a link is shown.
        mTextures.Clear();

        // Images takes priority; Medias is read only when Images is null or empty, and from each
        // media entry only its Medias_URL value is used.
        if (CurrentData.ContentNode[EvlalinSimpleFicheData.Images.Value] != null && CurrentData.ContentNode[EvlalinSimpleFicheData.Images.Value].Count >= 1)
        {
            for (int i = 0; i < CurrentData.ContentNode[EvlalinSimpleFicheData.Images.Value].Count; i++)
            {
                string lImageLink = CurrentData.ContentNode[EvlalinSimpleFicheData.Images.Value][i];
                mTextures.Add(lImageLink);
            }
        }
        else if (CurrentData.ContentNode[EvlalinSimpleFicheData.Medias.Value] != null && CurrentData.ContentNode[EvlalinSimpleFicheData.Medias.Value].Count >= 1)
        {
            for (int i = 0; i < CurrentData.ContentNode[EvlalinSimpleFicheData.Medias.Value].Count; i++)
            {
                string lImageLink = CurrentData.ContentNode[EvlalinSimpleFicheData.Medias.Value][i][EvlalinSimpleFicheData.Medias_URL.Value].Value;
                mTextures.Add(lImageLink);
            }
        }

        if (mTextures.Count > 0)
        {
            currentImage.texture = MediaManager.GetInstance().GetTexture(mTextures[0]);
            mImagesButtonsBlock.gameObject.SetActive(true);

            // Buttons, chips and the slideshow exist only when there is more than one image; a
            // single image stays static.
            if (mTextures.Count > 1)
            {
                mImagesButtonsBlock.gameObject.SetActive(true);
                CreateImagesButton();
                DiaporamaCorout = StartCoroutine(Diaporama());
            }
            else
            {
                mImagesButtonsBlock.gameObject.SetActive(false);
            }
        }
        else
        {
            // With no link at all, the style's NoImage texture is shown and navigation is hidden.
            currentImage.texture = mCurrentStyle.GetTexture2D(EvlalinSimpleFicheStyle.NoImage);
            mImagesButtonsBlock.gameObject.SetActive(false);
        }

        Utils.FitRectTr(currentImage, transform.Find("RightPart/Mask") as RectTransform);

        // On réactive le layoutGroup pour pouvoir redimensionner
        lVLGroup.enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
        LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr.Find("RightPart") as RectTransform);

        StartCoroutine(Hack());
    }

    /// <summary>
    /// This is initialised with the object, so it exists before Init clears it.
    /// </summary>
    List<string> mTextures = new List<string>();

    private void CreateImagesButton()
    {
        imagesChips.Clear();
        Transform lChipsParent = mImagesButtonsBlock.Find("ImagesChipParent");
        // With 25 links, only indices 0 to 19 get chips; while images 20 to 24 are shown, no chip
        // is highlighted, because ChangeImage colours chips only by position.
        for (int i = 0; i < mTextures.Count && i < 20; i++) // On limite à 20 images pour des raisons de place
        {
            imagesChips.Add(CreateImageChip(lChipsParent, i));
        }
    }

    private Image CreateImageChip(Transform lParent, int refIndex)
    {
        GameObject lNewImage = new GameObject("Chip");
        lNewImage.transform.SetParent(lParent);
        Image img1 = lNewImage.AddComponent<Image>();
        img1.sprite = mCurrentStyle.GetSprite(EvlalinSimpleFicheStyle.ChipImage);
        img1.color = mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.ChipImageColor);

        // currentIndex is 0 during Init, so the first chip starts highlighted.
        if (refIndex == currentIndex)
        {
            img1.color = mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.ChipImageColorSelected);
        }

        // refIndex is a parameter, so each lambda keeps its own index.
        lNewImage.AddComponent<Button>().onClick.AddListener(() => { OnItemClicked(refIndex); });
        img1.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 20);
        img1.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 20);
        return img1;
    }

    /// <summary>
    /// The four toggles run on four successive frames, so each frame lays out the vertical group
    /// with a changed setting; it ends with childForceExpandHeight true.
    /// </summary>
    private IEnumerator Hack()
    {
        yield return null;
        (transform.Find("RightPart/ScrollInfos/VerticalGroup").GetComponent<VerticalLayoutGroup>()).childForceExpandHeight = false;
        yield return null;
        (transform.Find("RightPart/ScrollInfos/VerticalGroup").GetComponent<VerticalLayoutGroup>()).childForceExpandHeight = true;
        yield return null;
        (transform.Find("RightPart/ScrollInfos/VerticalGroup").GetComponent<VerticalLayoutGroup>()).childForceExpandHeight = false;
        yield return null;
        (transform.Find("RightPart/ScrollInfos/VerticalGroup").GetComponent<VerticalLayoutGroup>()).childForceExpandHeight = true;
    }


    /// <summary>
    /// Looks up the block by path and fills it from the node's value at data. A null node, an empty
    /// list or a single empty string leaves the block inactive. The block's layout is rebuilt at
    /// once so its height is current before the parent rebuild at the end of Init.
    /// </summary>
    private void SetBloc(string pTitle, string lGoPath, EvlalinSimpleFicheData data, bool pIsSimpleText = false)
    {
        EvlalinBloc lBloc = transform.Find(lGoPath).GetComponent<EvlalinBloc>();

        var node = CurrentData.ContentNode[data.Value];
        if (node != null)
        {
            string[] lVals = new string[] { node.Value };
            if (!pIsSimpleText)
            {
                lVals = new string[node.Count];
                for (int j = 0; j < node.Count; j++)
                {
                    lVals[j] = node[j].Value;
                }
            }

            lBloc.SetValues(pTitle, lVals, null, mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.DotColor), mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.TitleColor));

            if (lVals.Length == 0 || (lVals.Length == 1 && string.IsNullOrEmpty(lVals[0])))
            {
                lBloc.gameObject.SetActive(false);
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(lBloc.transform as RectTransform);
        }
        else
        {
            lBloc.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With 3 links, index 2 wraps to 0.
    /// </summary>
    private void IncrementImageIndex()
    {
        currentIndex++;
        if (currentIndex >= mTextures.Count)
        {
            currentIndex = 0;
        }
    }

    /// <summary>
    /// With 3 links, index 0 wraps back to 2.
    /// </summary>
    private void DecrementIndex()
    {
        currentIndex--;
        if (currentIndex < 0)
        {
            currentIndex = mTextures.Count - 1;
        }
    }

    private void NextImageClicked()
    {
        // Clicks are ignored during a transition. Otherwise the pending 5-second wait is stopped
        // and a quick 0.1 s fade runs; when it ends, ChangeImage restarts the slideshow.
        if (!mChangeImage)
        {
            StopCoroutine(DiaporamaCorout);
            IncrementImageIndex();
            StartCoroutine(ChangeImage(0.1f));
        }
    }

    private void PreviousImageClicked()
    {
        if (!mChangeImage)
        {
            StopCoroutine(DiaporamaCorout);
            DecrementIndex();
            StartCoroutine(ChangeImage(0.1f));
        }
    }

    private void OnItemClicked(int pIndex)
    {
        if (!mChangeImage)
        {
            StopCoroutine(DiaporamaCorout);
            currentIndex = pIndex;
            StartCoroutine(ChangeImage(0.1f));
        }
    }

    /// <summary>
    /// Runs one slide: it waits 5 s, advances, then fades over the default 0.5 s. The loop
    /// continues because ChangeImage starts a new Diaporama when it finishes.
    /// </summary>
    private IEnumerator Diaporama()
    {
        yield return new WaitForSeconds(5f);
        IncrementImageIndex();
        yield return ChangeImage();
    }

    private bool mChangeImage;
    private IEnumerator ChangeImage(float lDuration = 0.5f)
    {
        // A second call during a transition returns at once without changing anything.
        if (mChangeImage)
            yield break;

        mChangeImage = true;

        // The white tint leaves the texture's colours unchanged and only animates alpha.
        var lStartColor = new Color(1, 1, 1, 0);
        var lEndColor = new Color(1, 1, 1, 1);
        otherImage.color = lStartColor;

        yield return null;

        // The new texture is loaded while otherImage is fully transparent, one frame after its
        // alpha was cleared.
        otherImage.texture = MediaManager.GetInstance().GetTexture(mTextures[currentIndex]);
        Utils.FitRectTr(otherImage, transform.Find("RightPart/Mask") as RectTransform);

        // Moving it to the last sibling draws it above currentImage, so it fades in on top.
        otherImage.transform.SetAsLastSibling();

        Color[] startColor = new Color[imagesChips.Count];
        Color[] endColor = new Color[imagesChips.Count];
        Color _chipNormal = mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.ChipImageColor);
        Color _chipSelect = mCurrentStyle.GetColor(EvlalinSimpleFicheStyle.ChipImageColorSelected);

        for (int i = 0; i < imagesChips.Count; i++)
        {
            startColor[i] = imagesChips[i].color;
            endColor[i] = i == currentIndex ? _chipSelect : _chipNormal;
        }

        var lTime = 0.0f;
        var lStartTime = Time.time;

        while (lTime <= 1.0f)
        {
            // Progress runs from 0 to 1 over lDuration. The last pass can exceed 1, but Color.Lerp
            // clamps t, so the final colours are exact.
            lTime = (Time.time - lStartTime) / lDuration;

            otherImage.color = Color.Lerp(lStartColor, lEndColor, lTime);
            // The old image fades only in the second half. With a 0.5 s duration at 0.3 s, lTime
            // is 0.6: the new alpha is 0.6 and the old alpha is Lerp(1,0,0.2), which is 0.8.
            if (lTime > 0.5f)
                currentImage.color = Color.Lerp(lEndColor, lStartColor, (lTime - 0.5f) * 2);

            for (int i = 0; i < imagesChips.Count; i++)
            {
                imagesChips[i].color = Color.Lerp(startColor[i], endColor[i], lTime);
            }

            yield return null;
        }

        // After the swap, currentImage is the visible one and the faded-out image becomes the next
        // target.
        var lNewImage = otherImage;
        otherImage = currentImage;
        currentImage = lNewImage;

        // The flag is cleared only after the next slide is scheduled; DiaporamaCorout always
        // refers to the latest wait that the buttons stop.
        DiaporamaCorout = StartCoroutine(Diaporama());
        mChangeImage = false;
    }

    public IEnumerator OnOpen()
    {
        // The target is the main menu's position, which Init offset by one screen width.
        var lTarget = transform.parent.Find("MainMenu/DynamicMenu").GetComponent<RectTransform>().anchoredPosition3D;
        var lAnim = new UIAnim_GoToPosition(0.2f, RectTr, lTarget);
        yield return lAnim.DoAnimation();
    }

    public IEnumerator OnClose()
    {
        // Stopping coroutines first keeps a running fade or slideshow from touching the textures
        // destroyed next.
        StopAllCoroutines();
        Destroy(mImage.texture);
        Destroy(mImage2.texture);

        // Slides back out by one screen width, then the GameObject is destroyed once the animation
        // ends.
        var lAnim = new UIAnim_GoToPosition(0.2f, RectTr, RectTr.anchoredPosition3D + new Vector3(Screen.width, 0, 0));
        yield return lAnim.DoAnimation();
        Destroy(gameObject);
    }

    /// <summary>
    /// Both interface members do nothing for this sheet.
    /// </summary>
    public void Select(DataNode pNode) { }
    public void Deselect(DataNode pNode) { }
}
