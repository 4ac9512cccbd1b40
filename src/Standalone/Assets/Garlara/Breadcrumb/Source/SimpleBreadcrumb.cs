/*
 * Style keys, an empty data key set and the component for one breadcrumb entry. Init binds a
 * DataNode, adds a Button that navigates to the node's Url, parents the entry at zero height,
 * applies the style colours and creates its separator. OnOpen then grows the entry to 60 units and
 * OnClose shrinks it back and destroys it. Init must run first, since it sets RectTr and
 * currentStyle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SimpleBreadcrumbStyle : InfosEnum
{
	public static SimpleBreadcrumbStyle BackgroundColor = new SimpleBreadcrumbStyle("SimpleBreadcrumb_background_color", InfosType.Color, "Couleur de fond");
	public static SimpleBreadcrumbStyle TextColor = new SimpleBreadcrumbStyle("SimpleBreadcrumb_text_color", InfosType.Color, "Couleur du text");
	public static SimpleBreadcrumbStyle SeparatorColor = new SimpleBreadcrumbStyle("SimpleBreadcrumb_separator_color", InfosType.Color, "Couleur de séparation");

	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}

	public override string GetRefClassName()
	{
		return "SimpleBreadcrumb";
	}

	public override MenuType GetMenuType()
	{
		return MenuType.Breadcrumb;
	}

	public SimpleBreadcrumbStyle(string name, InfosType type, string desc) : base(name, type, desc)
	{

	}
}

public class SimpleBreadcrumbData : InfosEnum
{
	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Data;
	}

	public override string GetRefClassName()
	{
		return "SimpleBreadcrumb";
	}

	public override MenuType GetMenuType()
	{
		return MenuType.Breadcrumb;
	}

	public SimpleBreadcrumbData(string name, InfosType type, string desc) : base(name, type, desc)
	{

	}
}

public class SimpleBreadcrumb : MonoBehaviour, IMenu<SimpleBreadcrumbStyle, SimpleBreadcrumbData>
{
    protected Text mTitle;
    protected Image mBackground;
    protected Style currentStyle;
    protected GameObject separator;

	public RectTransform RectTr { get; set; }
	public DataNode CurrentData { get; set; }
    public bool IsPopup { get; set; }
    public bool IsSelected { get; set; }

    public virtual void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        // Rebinding the same node does nothing, so no second Button or listener is added. Because
        // CurrentData starts null, a null node also returns here without any setup.
        if(pDesc == CurrentData)
        {
            return;
        }

        currentStyle = pStyle;
		CurrentData = pDesc;
		gameObject.AddComponent<Button>().onClick.AddListener(()=> { OnClick(); });

		RectTr = GetComponent<RectTransform>();
		RectTr.SetParent(pParent);
		RectTr.localScale = Vector3.one;
		// Starts collapsed so OnOpen can grow it from zero.
		RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);

		mTitle = transform.Find("Title").GetComponent<Text>();
        mBackground = GetComponent<Image>();

		mTitle.text = pDesc.Name;
        mBackground.color = pStyle.GetColor(SimpleBreadcrumbStyle.BackgroundColor);

        // Button tints multiply the target graphic's colour; setting these states to white keeps
        // the style's background colour unchanged on hover and press.
        ColorBlock colorBlock = GetComponent<Button>().colors;
        colorBlock.normalColor = Color.white;
        colorBlock.highlightedColor = Color.white;
        colorBlock.pressedColor = Color.white;
        GetComponent<Button>().colors = colorBlock;
        mTitle.color = pStyle.GetColor(SimpleBreadcrumbStyle.TextColor);

        CreateSeparator();
    }

    /// <summary>
    /// Creates the separator only once; later calls just recolour it from currentStyle.
    /// ignoreLayout keeps any layout group on this object from positioning it.
    /// </summary>
    protected void CreateSeparator()
    {
        if(separator == null)
        {
            GameObject lGo = GameObject.Instantiate(Resources.Load<GameObject>("Separator"));
            lGo.AddComponent<LayoutElement>().ignoreLayout = true;
            lGo.transform.SetParent(transform);
            separator = lGo;
            separator.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }

        separator.GetComponent<Image>().color = currentStyle.GetColor(SimpleBreadcrumbStyle.SeparatorColor);
    }

    /// <summary>
    /// Grows the height from 0 to 60 over about 0.31 s; Mathf.Lerp clamps the overshoot of the last
    /// frame, and the final line sets exactly 60.
    /// </summary>
    public IEnumerator OnOpen()
    {
		float lTime = 0;
	    float lStartTime = Time.time;
	    while (lTime <= 1)
	    {
		    lTime = (Time.time - lStartTime) / 0.31f;

		    RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(0f, 60, lTime));

		    yield return null;
	    }

	    RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
	}

    /// <summary>
    /// Shrinks to zero over about 0.3 s, then destroys the entry, so callers must not use it after
    /// this coroutine ends.
    /// </summary>
    public IEnumerator OnClose()
    {
		float lTime = 0;
	    float lStartTime = Time.time;
	    while (lTime <= 1)
	    {
		    lTime = (Time.time - lStartTime) / 0.3f;

		    RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(60f, 0, lTime));

		    yield return null;
	    }

	    RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);

	    Destroy(gameObject);
    }

    public void Select(DataNode pNode)
    {

    }

    public void Deselect(DataNode pNode)
    {
        
    }

	private void OnClick()
	{
		// Navigates by the node's Url string.
		BaseApplication.GetInstance().MenuMgr.NavigateTo(CurrentData.Url);
    }
}
