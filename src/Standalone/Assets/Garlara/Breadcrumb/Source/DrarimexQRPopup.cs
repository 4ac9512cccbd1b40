/*
 * Defines the style keys for a QR-code popup and the component that builds it. CreatePopup loads
 * the "DrarimexQRPopup" prefab, puts it on top of the main canvas with zero offsets, runs Init and
 * fades it in with an alpha animation. Init reads sprites and colours from the given Style, or
 * from the "DrarimexQRCode" style when none is passed, and renders a QR sprite from the URL. It
 * also picks an icon and a localized description by popup type and wires Close to destroy the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each static instance names one configurable entry: its key, the kind of value and a description
/// for whoever edits the style. The overrides file them under Style entries for the
/// "DrarimexQRPopup" class and the Popup menu type.
/// </summary>
public class DrarimexQRPopupStyle : InfosEnum
{
	public static DrarimexQRPopupStyle bgColor = new DrarimexQRPopupStyle("DrarimexQRPopup_bgIconColor", InfosType.Color, "Couleur de fond d'icone");
	public static DrarimexQRPopupStyle bgIcon = new DrarimexQRPopupStyle("DrarimexQRPopup_bgIcon", InfosType.Image, "(380x301) Image de fond de l'icone");
	public static DrarimexQRPopupStyle phoneImage = new DrarimexQRPopupStyle("DrarimexQRPopup_phoneImage", InfosType.Image, "(380x301) Image du téléphone");
	public static DrarimexQRPopupStyle closeIcon = new DrarimexQRPopupStyle("DrarimexQRPopup_closeIcon", InfosType.Image, "(150x34) Fond du bouton close");
	public static DrarimexQRPopupStyle closeColor = new DrarimexQRPopupStyle("DrarimexQRPopup_closeColor", InfosType.Color, "Couleur du close");

	public static DrarimexQRPopupStyle qrFront = new DrarimexQRPopupStyle("DrarimexQRPopup_qrFront", InfosType.Color, "Couleur fonrt du qrcode");
	public static DrarimexQRPopupStyle qrBack = new DrarimexQRPopupStyle("DrarimexQRPopup_qrBack", InfosType.Color, "Couleur back du qrcode");
	public static DrarimexQRPopupStyle pdfIcon = new DrarimexQRPopupStyle("DrarimexQRPopup_pdfIcon", InfosType.Image, "(80x80) Icone quand le type est pdf");
	public static DrarimexQRPopupStyle gpxIcon = new DrarimexQRPopupStyle("DrarimexQRPopup_gpxIcon", InfosType.Image, "(80x80) Icone quand le type est gpx");
	public static DrarimexQRPopupStyle webIcon = new DrarimexQRPopupStyle("DrarimexQRPopup_webIcon", InfosType.Image, "(80x80) Icone quand le type est web");
	public static DrarimexQRPopupStyle destinationIcon = new DrarimexQRPopupStyle("DrarimexQRPopup_destinationIcon", InfosType.Image, "(80x80) Icone quand le type est destination");

	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}

	public override string GetRefClassName()
	{
		return "DrarimexQRPopup";
	}

	public override MenuType GetMenuType()
	{
		return MenuType.Popup;
	}

	public DrarimexQRPopupStyle(string name, InfosType type, string desc) : base(name, type, desc)
	{

	}
}

public class DrarimexQRPopup : MonoBehaviour
{
	public enum QRPopupType
	{
		pdf,
		gpx,
		destination,
		web
	};

	/// <summary>
	/// Passing no style leaves the choice to Init's fallback.
	/// </summary>
	public static DrarimexQRPopup CreatePopup(QRPopupType type, string title, string qrURL, Style lStyle = null)
	{
		GameObject lQrPopup = GameObject.Instantiate(Resources.Load<GameObject>("DrarimexQRPopup"));
		DrarimexQRPopup lScript = lQrPopup.GetComponent<DrarimexQRPopup>();
		RectTransform lRectTr = (RectTransform)lQrPopup.transform;
		lRectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
		// Later siblings draw on top in UGUI, so the popup covers the rest of the canvas; zero
		// offsets make its edges match the prefab's anchors.
		lRectTr.SetAsLastSibling();
		lRectTr.offsetMax = Vector2.zero;
		lRectTr.offsetMin = Vector2.zero;

		lScript.Init(type, title, qrURL, lStyle);
		// The fade runs as a coroutine on the popup itself, so it stops if the popup is destroyed
		// first.
		UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(lRectTr, 0.3f, 1, false);
		lScript.StartCoroutine(lAnim.DoAnimation());
		return lScript;
	}

	private void Init(QRPopupType type, string title, string qrURL, Style lStyle = null)
	{
		if(lStyle == null)
		{
			lStyle = Style.GetStyle("DrarimexQRCode");
		}

		transform.Find("PhoneImage").GetComponent<Image>().sprite = lStyle.GetSprite(DrarimexQRPopupStyle.phoneImage);

		transform.Find("Close").GetComponent<Image>().sprite = lStyle.GetSprite(DrarimexQRPopupStyle.closeIcon);
		transform.Find("Close").GetComponent<Image>().color = lStyle.GetColor(DrarimexQRPopupStyle.closeColor);

		transform.Find("IconBg").GetComponent<Image>().sprite = lStyle.GetSprite(DrarimexQRPopupStyle.bgIcon);
		transform.Find("IconBg").GetComponent<Image>().color = lStyle.GetColor(DrarimexQRPopupStyle.bgColor);
		
		Color lFrontColor = lStyle.GetColor(DrarimexQRPopupStyle.qrFront);
		Color lBackColor = lStyle.GetColor(DrarimexQRPopupStyle.qrBack);
		// The background colour is passed before the foreground colour.
		Sprite qrSprite = Utils.StringToQRCode(qrURL, lBackColor, lFrontColor,87);
		transform.Find("QRCode").GetComponent<Image>().sprite = qrSprite;


		Sprite lSprite;
		string description;

		// Destination and any other value fall into the default branch.
		switch(type)
		{
			case QRPopupType.gpx:
				lSprite = lStyle.GetSprite(DrarimexQRPopupStyle.gpxIcon);
				description = LanguageManager.GetValue("DrarimexQRCodePopup_GPX");
				break;
			case QRPopupType.pdf:
				lSprite = lStyle.GetSprite(DrarimexQRPopupStyle.pdfIcon);
				description = LanguageManager.GetValue("DrarimexQRCodePopup_PDF");
				break;
			case QRPopupType.web:
				lSprite = lStyle.GetSprite(DrarimexQRPopupStyle.webIcon);
				description = LanguageManager.GetValue("DrarimexQRCodePopup_Web");
				break;
			default:
				lSprite = lStyle.GetSprite(DrarimexQRPopupStyle.destinationIcon);
				description = LanguageManager.GetValue("DrarimexQRCodePopup_Destination");
				break;
		}

		transform.Find("IconBg/Icon").GetComponent<Image>().sprite = lSprite;

		transform.Find("Title").GetComponent<Text>().text = title;
		transform.Find("Description").GetComponent<Text>().text = description;
		
		// The listener destroys the whole popup; Init runs once per popup, from CreatePopup.
		transform.Find("Close").GetComponent<Button>().onClick.AddListener(()=> {
			Destroy(gameObject);
		});
	}
}
