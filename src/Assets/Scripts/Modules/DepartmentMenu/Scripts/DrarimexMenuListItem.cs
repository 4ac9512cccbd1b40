/*
 * Defines the style keys for a menu tile, a background color and an icon, along with an empty data
 * enumeration and the tile that applies them. Init parents the tile, writes the node's name, and
 * sets the background color and icon sprite from the style. Resize animates the icon and label
 * between a large stacked layout and a compact side-by-side one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DrarimexMenuListItemStyle : InfosEnum
{
    /// <summary>
    /// Style keys that Init reads through GetColor and GetSprite; the third argument is a
    /// description.
    /// </summary>
    public static DrarimexMenuListItemStyle bgColor        = new DrarimexMenuListItemStyle("DrarimexMenuListItem_backColor",      InfosType.Color, "Couleur de fond de tuile");
    public static DrarimexMenuListItemStyle icon           = new DrarimexMenuListItemStyle("DrarimexMenuListItem_icon",           InfosType.Image, "(85x85) Icone affichée dans la tuile");

    public DrarimexMenuListItemStyle(string name, InfosType type, string desc) : base(name, type, desc) { }
    public override EnumerationType GetEnumType() { return EnumerationType.Style; }

    public override string          GetRefClassName() { return "DrarimexMenuListItem"; }
    public override          MenuType GetMenuType()     { return MenuType.MenuItem; }
}

public class DrarimexMenuListItemData : InfosEnum
{
    public DrarimexMenuListItemData(string name, InfosType type, string desc) : base(name, type, desc) { }
    public override EnumerationType GetEnumType() { return EnumerationType.Data; }

    public override string          GetRefClassName() { return "DrarimexMenuListItem"; }
    public override          MenuType GetMenuType()     { return MenuType.MenuItem; }
}

public class DrarimexMenuListItem : MonoBehaviour, IMenu<DrarimexMenuListItemStyle, DrarimexMenuListItemData>, IResizable
{
    public RectTransform RectTr { get; set; }
    public DataNode      CurrentData { get; set; }
    public bool          IsSelected { get; set; }
    public bool          IsPopup => false;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr        = GetComponent<RectTransform>();
        CurrentData   = pDesc;
        RectTr.SetParent(pParent);
        RectTr.Find("Text").GetComponent<Text>().text = CurrentData.Name;
        GetComponent<Image>().color = pStyle.GetColor(DrarimexMenuListItemStyle.bgColor);
        
        RectTr.Find("Image").GetComponent<Image>().sprite = pStyle.GetSprite(DrarimexMenuListItemStyle.icon);
    }
    
    public IEnumerator OnOpen() {
        yield break;
    }
    public IEnumerator OnClose()
    {
        try {
            // Exceptions from Destroy are swallowed, and the close completes immediately.
            Destroy(this.gameObject);
        }
        catch { }

        yield break;
    }
    
    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }

    public IEnumerator Resize(Vector2 targetSize, float animDuration) {
        //différence de resize entre la premiere fois et la deuxieme
        Vector2 lImgSize = new Vector2(170, 170)*DepartementalMenuManager.ScreenScale;
        // The defaults describe the large layout: a 170x170 icon above a 170x68 label at y -100.
        Vector2 lImgPos = new Vector2(0, 33);
        Vector2 lTextSize = new Vector2(170, 68)*DepartementalMenuManager.ScreenScale;
        Vector2 lTextPos = new Vector2(0, -100)*DepartementalMenuManager.ScreenScale;

        // This is an exact float comparison. With ScreenScale 1, only a target height of 134
        // selects the compact layout: an 85x85 icon at (-70,0) and a 150x85 label at (53,0). Any
        // other height keeps the large layout.
        if (targetSize.y == 134 * DepartementalMenuManager.ScreenScale) { // si step 2
            lImgSize = new Vector2(85, 85) * DepartementalMenuManager.ScreenScale;
            lImgPos = new Vector2(-70, 0) * DepartementalMenuManager.ScreenScale;
            lTextSize = new Vector2(150, 85) * DepartementalMenuManager.ScreenScale;
            lTextPos = new Vector2(53, 0) * DepartementalMenuManager.ScreenScale;
        }
        
        RectTransform lImage = RectTr.Find("Image").GetComponent<RectTransform>();
        RectTransform lText  = RectTr.Find("Text").GetComponent<RectTransform>();

        // The four size and position animations run together, and the coroutine ends when all of
        // them have finished.
        UIAnim_Group lGrp = new UIAnim_Group();
        lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration, lImage, lImgSize));
        lGrp.AddAnimation(new UIAnim_GoToPosition(animDuration, lImage,lImgPos));
        lGrp.AddAnimation(new UIAnim_ChangeSize(animDuration, lText, lTextSize));
        lGrp.AddAnimation(new UIAnim_GoToPosition(animDuration, lText,lTextPos));
        yield return lGrp.DoAnimation();
    }
}
