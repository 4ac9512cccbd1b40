/*
 * Plays a video from the content inside the menu item. Init skips the base setup, so no style or
 * separator is applied. The player's url comes from the content's "video" key through
 * MediaManager, and one 500x282 render texture with a 24-bit depth buffer is both the player's
 * target and the RawImage's texture.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoMenuItemStyle:SimpleMenuItemStyle
{

	
	public override string GetRefClassName ()
	{
		return "VideoMenuItem";
	}
	
	public VideoMenuItemStyle(string name,InfosType type, string desc):base(name,type,desc)
	{}
	
}

public class VideoMenuItemData:SimpleMenuItemData
{
	public override string GetRefClassName ()
	{
		return "VideoMenuItem";
	}
	
	public VideoMenuItemData(string name,InfosType type, string desc):base(name,type,desc)
	{}
	
	public static VideoMenuItemData Video=new VideoMenuItemData("video",InfosType.Video,"Référence de la vidéo");
}
public class VideoMenuItem : SimpleMenuItem,IMenu<VideoMenuItemStyle,VideoMenuItemData>
{

	RawImage img;
	VideoPlayer player;

	/// <summary>
	/// currentStyle is never set here, so inherited code that reads it must not run for this item.
	/// </summary>
	public override void Init (DataNode pData, Transform pParent, Style pStyle)
	{
	
		

		CurrentData=pData;
		RectTr=GetComponent<RectTransform>();
		img=GetComponentInChildren<RawImage>();
		player=GetComponentInChildren<VideoPlayer>();

		

		player.url=MediaManager.GetInstance().GetVideo(CurrentData.ContentNode[VideoMenuItemData.Video.Value].Value);
		RenderTexture rt=new RenderTexture(500,282,24);

		player.targetTexture=rt;
		img.texture=rt;
		
		Url=pData.Url;
	}

	/// <summary>
	/// Empty, so selecting the item changes neither tints nor map object mode; Deselect is empty
	/// too.
	/// </summary>
	public override void Select (DataNode pData)
	{

	}

	

	public override void Deselect (DataNode pData)
	{
	
	}
		

}
