/// <summary>
/// Defines the image-type style entry for the viewer's play icon, filed under the ImageViewer
/// reference class with the Style enum type and the Other menu.
/// </summary>
public class ImageViewerStyle : InfosEnum
{
	public static ImageViewerStyle playButton = new ImageViewerStyle("ImageViewer_play", InfosEnum.InfosType.Image, "Icone du bouton play");

	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}

	public override string GetRefClassName()
	{
		return "ImageViewer";
	}

	public override MenuType GetMenuType()
	{
		return MenuType.Other;
	}

	public ImageViewerStyle(string name, InfosEnum.InfosType type, string desc) : base(name, type, desc, null)
	{
	}
}
