/*
 * Button that toggles the useful points of interest. Init keeps the module, shows the off icon,
 * hooks the click and places the button from the module's style. Each click swaps the icon and
 * calls HideData or ShowData, depending on the module's IsShowAll.
 */
using UnityEngine;
using UnityEngine.UI;

public class Jalrobex_UsefullInfos : MonoBehaviour, IUsefullMenu
{
    private UsefullInfoModule refMod;
    private Image icon;
    public void Init(UsefullInfoModule refModule)
    {
        refMod = refModule;
        icon = transform.Find("Icon").GetComponent<Image>();

        icon.sprite = refMod.currentStyle.GetSprite(UsefullInfoStyle.off);
        GetComponentInChildren<Button>().onClick.AddListener(OnClick);

        GetComponent<RectTransform>().anchoredPosition3D = refMod.currentStyle.GetVec2(UsefullInfoStyle.position);
    }

    private void OnClick()
    {
        if (refMod.IsShowAll)
        {
            icon.sprite = refMod.currentStyle.GetSprite(UsefullInfoStyle.off);
            refMod.HideData();
        }
        else
        {
            icon.sprite = refMod.currentStyle.GetSprite(UsefullInfoStyle.on);
            refMod.ShowData();
        }
    }
}
