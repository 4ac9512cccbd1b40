// Médias : lecteur vidéo (UIVideoPlayer), vidéo d'accueil DemoCom, bandeau photo/vidéo (ImageViewer) et son plein écran, galerie Drarimex.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MediaTest
{
    // Le lecteur comme VideoPopup le mène (son prefab est celui du chantier des menus) : SetVideo, lecture, fermeture en fin de vidéo.
    [Fact]
    public void VideoPlayerShowsTimesSeeksAndEnds()
    {
        Kiosk.Boot("Jalrobex");
        UIVideoPlayer lPlayer = UIVideoPlayer.CreateVideoPlayer(BaseApplication.GetInstance().MainCanvas.GetComponent<RectTransform>());
        bool lEnded = false;
        lPlayer.Player.loopPointReached += s => lEnded = true;
        lPlayer.SetVideo(MediaManager.GetInstance().GetVideo("intro.mp4"));
        lPlayer.PlayPause(false);
        float lStart = Time.time;
        Engine.Run(3);
        Text lTime = lPlayer.GetComponentInChildren<Text>();
        Assert.Equal("00:00:00 / 00:00:10", lTime.text);
        Assert.Equal("VideoPlayer_Pause", lPlayer.transform.Find("PlayPause").GetComponent<Image>().sprite.name);
        Assert.Equal(1280f / 720, lPlayer.VideoRatio, 3);
        Assert.True(Engine.Click(lPlayer.GetComponentInChildren<Slider>().gameObject));
        Assert.StartsWith("00:00:05 / 00:00:10", lTime.text);
        Assert.True(Engine.RunUntil(() => lEnded, 400));
        Assert.InRange(Time.time - lStart, 5, 6);

        lPlayer.SetVideo(MediaManager.GetInstance().GetVideo("DemoCom"));
        lPlayer.PlayPause(false);
        Engine.Run(3);
        Assert.EndsWith(" / 00:00:20", lTime.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DemoComHomePlaysItsVideo()
    {
        Kiosk.Boot("DemoCom");
        Assert.Contains("Video | texture: | video DemoCom.mp4 (playing)", Engine.Dump());
        var lVideo = GameObject.Find("DemoComCanvas(Clone)/Evlarel/Video").GetComponent<UnityEngine.Video.VideoPlayer>();
        Assert.Equal(500, lVideo.targetTexture.width);
        Assert.Same(lVideo.targetTexture, lVideo.GetComponent<RawImage>().texture);
    }

    // Le bandeau comme FicheServiceBase le remplit avec les médias de la fiche `expo` (vidéos d'abord).
    static ImageViewer Strip()
    {
        Kiosk.Boot("Jalrobex");
        ImageViewer lViewer = ImageViewer.CreateImageViewer();
        lViewer.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform, false);
        lViewer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 281);
        List<Texture2D> lImages = new List<Texture2D>();
        List<string> lVideos = new List<string>();
        SimpleJSON.JSONNode lMedias = DataManager.GetInstance().GetNode("expo").ContentNode["images"];
        for (int i = 0; i < lMedias.Count; i++)
            if (MediaManager.GetInstance().IsVideo(lMedias[i])) lVideos.Add(MediaManager.GetInstance().GetVideo(lMedias[i]));
            else lImages.Add(MediaManager.GetInstance().GetTexture(lMedias[i]));
        lViewer.SetItems(lImages, lVideos, Style.GetStyle("default"));
        Engine.Run(5);
        return lViewer;
    }

    [Fact]
    public void StripShowsVideoFirstScrollsAndOpensFullScreen()
    {
        ImageViewer lViewer = Strip();
        RectTransform lItems = lViewer.itemsFather;
        Assert.Equal(3, lItems.childCount);
        UIVideoPlayer lVideo = lItems.GetChild(0).GetComponent<UIVideoPlayer>();
        Assert.Equal(300, lVideo.Player.frame);
        Assert.Equal(281 * 1.6f, ((RectTransform)lVideo.transform).rect.width, 1);
        Assert.Equal("ImageViewer_play", lVideo.transform.Find("Play").GetComponent<Image>().sprite.name);
        Assert.Equal("lac", lItems.GetChild(1).name);
        Assert.Equal(new Vector2(374.67f, 281), ((RectTransform)lItems.GetChild(1)).rect.size, new Vec2Near());
        Assert.Equal(new Vector2(400, 200), ((RectTransform)lItems.GetChild(2)).rect.size, new Vec2Near());

        ScrollRect lScroll = lViewer.GetComponentInChildren<ScrollRect>();
        Vector2 lRight = Center(lViewer.rightButton.gameObject);
        Engine.SetMouse(lRight, true);
        Engine.Run(20);
        Engine.SetMouse(lRight, false);
        Engine.Run(2);
        float lMoved = lScroll.horizontalNormalizedPosition;
        Assert.InRange(lMoved, 0.05f, 0.2f);
        Engine.Run(10);
        Assert.Equal(lMoved, lScroll.horizontalNormalizedPosition, 3);

        Assert.True(Engine.Click(lItems.GetChild(2).gameObject));
        FullScreenImages lFull = GameObject.Find("FullScreenView(Clone)").GetComponent<FullScreenImages>();
        Engine.Run(25);
        Assert.Equal("chapelle", lFull.imageView.texture.name);
        Assert.Equal(new Vector2(400, 200), lFull.imageView.rectTransform.sizeDelta);
        Assert.Empty(Engine.Errors);
    }

    // Gauche et droite bouclent : après la dernière image, la vidéo ; avant la vidéo, la dernière image.
    [Fact]
    public void FullScreenViewerWraps()
    {
        ImageViewer lViewer = Strip();
        Assert.True(Engine.Click(lViewer.itemsFather.GetChild(1).gameObject));
        FullScreenImages lFull = GameObject.Find("FullScreenView(Clone)").GetComponent<FullScreenImages>();
        Engine.Run(25);
        Assert.Equal(new Vector2(800, 600), lFull.imageView.rectTransform.sizeDelta);
        Assert.True(Engine.Click(lFull.right.gameObject));
        Engine.Run(25);
        Assert.Equal("chapelle", lFull.imageView.texture.name);
        Assert.True(Engine.Click(lFull.right.gameObject));
        Engine.Run(5);
        Assert.True(lFull.video.gameObject.activeSelf);
        Assert.False(lFull.imageView.gameObject.activeSelf);
        Assert.EndsWith("intro.mp4", lFull.video.Player.url);
        Assert.True(Engine.Click(lFull.left.gameObject));
        Engine.Run(25);
        Assert.Equal("chapelle", lFull.imageView.texture.name);
        Assert.True(Engine.Click(lFull.close.gameObject));
        Assert.False(lFull.gameObject.activeSelf);
    }

    // La galerie Drarimex comme ses fiches la tiennent (Full, GridPart ; leurs prefabs sont ceux du chantier des fiches).
    [Fact]
    public void GalleryShowsGridMainImageAndResizes()
    {
        Kiosk.Boot("Departemental");
        GameObject lViewer = new GameObject("MediaViewer", typeof(RectTransform));
        lViewer.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform, false);
        GameObject lFull = new GameObject("Full", typeof(RectTransform));
        lFull.transform.SetParent(lViewer.transform, false);
        new GameObject("Image", typeof(RawImage)).transform.SetParent(lFull.transform, false);
        RectTransform lGrid = new GameObject("GridPart", typeof(RectTransform)).GetComponent<RectTransform>();
        lGrid.SetParent(lViewer.transform, false);
        DrarimexMediaViewer lGallery = lViewer.AddComponent<DrarimexMediaViewer>();
        lGallery.Init(new List<string> { "lac", "chapelle", "lac" }, new List<string>(), true);
        Engine.Run(30);
        Assert.Equal(3, lGrid.childCount);
        Assert.Equal(new Vector2(240, 0), ((RectTransform)lGrid.GetChild(2)).anchoredPosition);
        Assert.Equal(new Vector2(105, 68), ((RectTransform)lGrid.GetChild(2)).sizeDelta);
        Assert.Equal(1, lGrid.GetChild(2).GetComponent<CanvasGroup>().alpha);
        RawImage lMain = lFull.GetComponentInChildren<RawImage>();
        Assert.Equal(800, lMain.texture.width);
        Assert.True(Engine.Click(lGrid.GetChild(1).gameObject));
        Assert.Equal(400, lMain.texture.width);

        lGallery.StartCoroutine(lGallery.Resize(new Vector2(1000, 1080), 0.2f));
        Engine.Run(15);
        Assert.Equal(new Vector2(470, 270), lGrid.sizeDelta);
        Assert.Equal(new Vector2(500, 0), lGrid.anchoredPosition);
        lGallery.StartCoroutine(lGallery.Resize(new Vector2(308, 1080), 0.2f));
        Engine.Run(15);
        Assert.Equal(new Vector2(290, 270), lGrid.sizeDelta);
        Assert.Equal(new Vector2(90, 60), ((RectTransform)lGrid.GetChild(2)).sizeDelta);
        Assert.Empty(Engine.Errors);
    }

    static Vector2 Center(GameObject pObject)
    {
        var lCorners = new Vector3[4];
        ((RectTransform)pObject.transform).GetWorldCorners(lCorners);
        return (lCorners[0] + lCorners[2]) * 0.5f;
    }

    class Vec2Near : IEqualityComparer<Vector2>
    {
        public bool Equals(Vector2 a, Vector2 b) => Vector2.Distance(a, b) < 0.1f;
        public int GetHashCode(Vector2 v) => 0;
    }
}
