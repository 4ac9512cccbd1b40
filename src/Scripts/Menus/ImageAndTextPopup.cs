/*
 * Builds a styled popup that shows a node's name, its description text and the first listed image,
 * then lays invisible buttons over it that navigate to other nodes. ImageAndTextPopupData names
 * the JSON keys read from the node's content, including an array of clickable zones, each with an
 * offset, a target id and a close flag. Init must run first: it fills the texts and the image,
 * applies size, position and paddings from the style, then collapses the background to zero so
 * OnOpen can grow it back to the styled size. OnOpen also wires the hidden close button, and
 * OnClose destroys the popup at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SimpleJSON;
/// <summary>
/// Declares the content keys the popup reads; the clickable-zone fields pass clicZones as parent,
/// which marks them as entries inside each element of that array.
/// </summary>
public class ImageAndTextPopupData : InfosEnum
{
    //INFO DE DATATREE
    public static ImageAndTextPopupData
        DescriptionCard = new ImageAndTextPopupData("description", InfosType.String, "Description"),
        Images = new ImageAndTextPopupData("images", InfosType.ImageArray, "Urls des images à afficher (pour le moment on affiche seulement la première)")
       
        ,clicZones = new ImageAndTextPopupData("clickableZones", InfosType.NodeArray,"Liste des zones clicable sur la popup")
        ,clicZones_offset = new ImageAndTextPopupData("offset", InfosType.Vector4,"(left, top, right, bottom) offset en pixel de la zone clicable par rapport à la taille de la popup", parent: clicZones)
        ,clicZones_targetID = new ImageAndTextPopupData("targetId", InfosType.String, "Identifiant du noeud vers lequel on navigue au clic", clicZones)
        , clicZones_closePopup = new ImageAndTextPopupData("closePopup", InfosType.Boolean, "si vrai on ferme la popup dès qu'on clic sur la zone", clicZones)

        ;
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }
    public override string GetRefClassName() { return "ImageAndTextPopup"; }
    public override MenuType GetMenuType() { return MenuType.Popup; }
    public ImageAndTextPopupData(string name, InfosType type, string desc, InfosEnum parent = null) : base(name, type, desc, parent) { }
}

public class ImageAndTextPopup : MonoBehaviour, IMenu<ImageAndTextPopupStyle, ImageAndTextPopupData>
{
    // déclaration des propriétés d'affichage
    const float openDuration = 0.3f;
    /// <summary>
    /// Default size, overwritten in Init by the style's width and height before it is used for
    /// layout, the open animation and the clickable-zone container.
    /// </summary>
    Vector2 size = new Vector2(900f, 600f);

    // variables des panels sous-jascents
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsPopup { get { return true; } }
    public bool IsSelected { get; set; }



    // propriétés locales
    RectTransform mPopup = null;

    public void Deselect(DataNode pNode)
    {
    }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        // le composant sur lequel est posé le script
        RectTr = GetComponent<RectTransform>();
        // The popup is always parented to the application's main canvas; pParent is not used.
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        // Zeroing both offsets makes the rect exactly cover its anchor area on the canvas.
        RectTr.offsetMax = RectTr.offsetMin = Vector3.zero;
        CurrentData = pDesc;

        // le fond
        mPopup = transform.Find("Background").GetComponent<RectTransform>();
        mPopup.GetComponent<Image>().sprite = pStyle.GetSprite(ImageAndTextPopupStyle.background);

        // texte principal
        Text lTitleText = mPopup.Find("Title").GetComponent<Text>();
        lTitleText.text = CurrentData.Name;
        Style lTitleStyle = Style.GetStyle(pStyle.GetString(ImageAndTextPopupStyle.titleTextStyle));
        if (lTitleStyle != null)
            lTitleStyle.ApplyOnText(lTitleText);

        // texte secondaire
        Text lDescriptionText = mPopup.Find("Description").GetComponent<Text>();
        // Reads the description string from the content node under the key declared by
        // DescriptionCard.
        lDescriptionText.text = CurrentData.ContentNode[ImageAndTextPopupData.DescriptionCard.Value].Value;
        lTitleStyle = Style.GetStyle(pStyle.GetString(ImageAndTextPopupStyle.descriptionTextStyle));
        if (lTitleStyle != null)
            lTitleStyle.ApplyOnText(lDescriptionText);

        // l'image a gouche
        Image lImage = transform.Find("Background/Image").GetComponent<Image>();
        // With an empty images array the image keeps whatever sprite the prefab already had;
        // otherwise only element 0 is loaded.
        if (CurrentData.ContentNode[ImageAndTextPopupData.Images.Value].Count > 0)
        {
            lImage.sprite = MediaManager.GetInstance().GetSprite(CurrentData.ContentNode[ImageAndTextPopupData.Images.Value][0], FilterMode.Trilinear, TextureWrapMode.Repeat);
        }

        // voir si des styles changent ces valeurs
        size.x = pStyle.GetFloat(ImageAndTextPopupStyle.width);
        size.y = pStyle.GetFloat(ImageAndTextPopupStyle.height);
        mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

        // choix de la position qui ne dépend pas de l'objet cliqué mais de l'endroit configuré dans les styles.
        mPopup.anchoredPosition3D = pStyle.GetVec3(ImageAndTextPopupStyle.position);


        // rajoute les paddings configurées
        Vector4 lPad = pStyle.GetVec4(ImageAndTextPopupStyle.padding_image);
        // Padding vectors are (left, top, right, bottom): offsetMin takes left and bottom,
        // offsetMax takes the negated right and top, so padding (10, 20, 30, 40) insets the image
        // 10 from the left, 20 from the top, 30 from the right and 40 from the bottom of its
        // anchor area.
        lImage.rectTransform.offsetMin = new Vector2(lPad.x, lPad.w);
        lImage.rectTransform.offsetMax = new Vector2(-lPad.z, -lPad.y);

        lPad = pStyle.GetVec4(ImageAndTextPopupStyle.padding_title);
        lTitleText.rectTransform.offsetMin = new Vector2(lPad.x, lPad.w);
        lTitleText.rectTransform.offsetMax = new Vector2(-lPad.z, -lPad.y);

        lPad = pStyle.GetVec4(ImageAndTextPopupStyle.padding_description);
        lDescriptionText.rectTransform.offsetMin = new Vector2(lPad.x, lPad.w);
        lDescriptionText.rectTransform.offsetMax = new Vector2(-lPad.z, -lPad.y);

        // mettre la taille de la popup à 0 pour faire l'animation d'apparition à l'ouverture
        mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);
        mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0f);

        //les zones clicables qui peuvent ouvrir d'autres popup
        CreateFakeButtons();
    }


    /// <summary>
    /// Crée les fakes boutons pour les zones clicables de la popup
    /// </summary>
    void CreateFakeButtons()
    {
        // Without a content node no clickable zones are created.
        if (this.CurrentData.ContentNode == null)
            return;

        // One container the size of the popup is placed at the popup's position, so this relies on
        // size and anchoredPosition3D already being set by Init.
        RectTransform rt = new GameObject("ClickableZone").AddComponent<RectTransform>();
        rt.SetParent(transform);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        rt.anchoredPosition3D = mPopup.anchoredPosition3D;

        JSONNode lChildrenNode = this.CurrentData.ContentNode[ImageAndTextPopupData.clicZones.Value];
        for (int i = 0; i < lChildrenNode.Count; i++)
        {
            // The offset string is parsed into a Vector4 read in the same (left, top, right,
            // bottom) order as the paddings.
            Vector4 lOffset = Utils.Str2Vec4(lChildrenNode[i][ImageAndTextPopupData.clicZones_offset.Value]);
            string lTargetId = lChildrenNode[i][ImageAndTextPopupData.clicZones_targetID.Value];
            // Only the text "true", in any letter case, enables closing; a missing or different
            // value gives false.
            bool lClosePopup = lChildrenNode[i][ImageAndTextPopupData.clicZones_closePopup.Value].Value.ToLower() == "true"; ;

            CreateFakeButton(lOffset, lTargetId, lClosePopup,rt);
        }
    }

    /// <summary>
    /// Crée un fake bouton qui permet de naviguer
    /// </summary>
    /// <param name="offset">la taille du bouton</param>
    /// <param name="target">Cible du bouton</param>
    /// <param name="close">s'il faut fermer la popup au clic</param>
    /// <param name="pParent">parent de la zone cliquble</param>
    /// <returns></returns>
    Button CreateFakeButton(Vector4 offset, string target,bool close, RectTransform pParent)
    {
        GameObject lFakeGo = new GameObject("Fake_" + target);
        RectTransform rt1 = lFakeGo.AddComponent<RectTransform>();
        rt1.SetParent(pParent);
        // Stretch anchors make the offsets insets from the container's edges: with a 900×600
        // container and offset (10, 20, 30, 40), the zone spans x 10 to 870 and y 40 to 580 from
        // the bottom-left corner, 860 by 540 pixels.
        rt1.anchorMin = Vector2.zero;
        rt1.anchorMax = Vector2.one;
        rt1.pivot = Vector2.one * 0.5f;

        rt1.offsetMin = new Vector2(offset.x, offset.w);
        rt1.offsetMax = new Vector2( -offset.z, -offset.y);

        Image lImg = lFakeGo.AddComponent<Image>();
        // A fully transparent Image gives the Button a raycast target without drawing anything.
        lImg.color = new Color(0, 0, 0, 0);

        Button lBtn = lFakeGo.AddComponent<Button>();
        // The target id is resolved to a node's Url once, when the button is built; if no node
        // matches, the listener passes an empty string to NavigateTo.
        DataNode destNode = DataManager.GetInstance().GetNode(target);

        string lTarget = "";
        if (destNode != null)
        {
            lTarget = destNode.Url;
        }

        lBtn.onClick.AddListener(() => {
            BaseApplication.GetInstance().MenuMgr.NavigateTo(lTarget);

            // Navigation is requested before the popup object is destroyed.
            if (close)
                Destroy(this.gameObject);
        });

        return lBtn;
    }


    

    // les fonctions d'animation
    public IEnumerator OnOpen()
    {
        //animation taille de la popup
        float lStartTime = Time.time;
        float lTime = 0.0f;
        // lTime is the elapsed fraction of openDuration; the last pass may compute it above 1
        // before the loop ends, so the exact size is set after the loop.
        while (lTime < 1.0f)
        {
            lTime = (Time.time - lStartTime) / openDuration;
            mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathfx.Hermite(0, size.x, lTime));
            mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathfx.Hermite(0, size.y, lTime));
            yield return null;
        }
        mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

        // The hidden close button gets its listener only after the opening animation finishes.
        transform.Find("HiddenCloseButton").GetComponent<Button>().onClick.AddListener(() => { Destroy(gameObject); });
    }
    public IEnumerator OnClose()
    {
        // Closing is immediate, with no reverse animation.
        Destroy(gameObject);
        yield return null;
    }
    public void Select(DataNode pNode)
    {
    }
}
