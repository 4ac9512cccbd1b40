using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;

/// <summary>
/// Shows a looping slideshow of images and videos from the dynamicScreenData node, with an animated
/// touch icon. A click on the transparent button hides the canvas.
/// </summary>
public class DynamicScreenModule : MonoBehaviour, IModule
{



    // Liste des médias pouvant s'afficher, peuvent être de type vidéos ou images.
    List<MediaInfo> mediasToShow = new List<MediaInfo>();
    
    int currentMedia = 0;
    bool isInit = false;

    // Container principal de l'écran dynamique, actif tout le temps, mais son canvas est deactivé au début.
    GameObject CanvasDynamic;

    Image displayImage;
    Image iconImg;
    RawImage displayVideo;
    VideoPlayer player;

    // Attribut de gestion de l'icon dynamique, les ancienner informations n'étant pas utilisées
    Sprite[] mIconSprites;
    int currentIcon = 0;
    float mSpriteDuration = 0.2f;
    float lastChangeTime;
    float lastSwitch;

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        DataNode dataDynamicScreen = DataManager.GetInstance().GetNode("dynamicScreenData");

        // Si le node de donnée n'est pas présent, arrêter l'initialisation direcrement.
        if (dataDynamicScreen == null)
            yield break;

        // Without the data node nothing below runs. CanvasDynamic stays null and isInit false, so
        // Update, Activate and Deactivate do nothing.
        CanvasDynamic = Instantiate(Resources.Load<GameObject>("DynamicScreenCanvas"));
        CanvasDynamic.transform.Find("Background/TransparentButton").GetComponent<Button>().onClick.AddListener(() => Deactivate());

        displayImage = CanvasDynamic.transform.Find("Background/DisplayImage").GetComponent<Image>();
        displayVideo = CanvasDynamic.transform.Find("Background/DisplayVideo").GetComponent<RawImage>();
        iconImg = CanvasDynamic.transform.Find("Background/Touch").GetComponent<Image>();

        // On récupère les stype de la vue
        Vector4 vec4 = pStyle.GetVec4(DynamicScreenModuleStyle.ViewPadding);
        // Paddings are read as x = left, y = top, z = right, w = bottom. For example, (10, 20, 30,
        // 40) gives offsetMin (10, 40) and offsetMax (-30, -20).
        displayImage.rectTransform.offsetMin = new Vector2(vec4.x, vec4.w);
        displayVideo.rectTransform.offsetMin = new Vector2(vec4.x, vec4.w);
        displayImage.rectTransform.offsetMax = new Vector2(-vec4.z, -vec4.y);
        displayVideo.rectTransform.offsetMax = new Vector2(-vec4.z, -vec4.y);

        // On récupère les styles pour l'icon
        vec4 = pStyle.GetVec4(DynamicScreenModuleStyle.IconPadding);
        iconImg.rectTransform.offsetMin = new Vector2(vec4.x, vec4.w);
        iconImg.rectTransform.offsetMax = new Vector2(-vec4.z, -vec4.y);
        mSpriteDuration = pStyle.GetFloat(DynamicScreenModuleStyle.IconsTime);
        mIconSprites = pStyle.GetSpriteArray(DynamicScreenModuleStyle.Icons);

        // On initialize l'imge
        if (mIconSprites != null && mIconSprites.Length > 0)
        {
            currentIcon = 0;
            iconImg.sprite = mIconSprites[currentIcon];
        }

        player = displayVideo.GetComponent<VideoPlayer>();
        // Subscribed only once. A video reaches Play only through this handler, after Prepare
        // completes.
        player.prepareCompleted += Player_prepareCompleted;

        // Initialisation des médias à partir des données
        for (int i = 0; i < dataDynamicScreen.ContentNode[DynamicScreenModuleData.Images.Value].Count; i++)
        {
            // Ajout du média à la liste des médias à afficher, prendre en compte les temps possibles inexistants (mettre -1 à la place).
            float timeToShow = 10;
            // Each media takes the time at its own index. When Times is absent or shorter than
            // Images, the rest get 10 seconds, and MediaInfo may replace that.
            if (dataDynamicScreen.ContentNode[DynamicScreenModuleData.Times.Value] != null && i < dataDynamicScreen.ContentNode[DynamicScreenModuleData.Times.Value].Count)
                timeToShow = (float)dataDynamicScreen.ContentNode[DynamicScreenModuleData.Times.Value][i];

            mediasToShow.Add(new MediaInfo((string)dataDynamicScreen.ContentNode[DynamicScreenModuleData.Images.Value][i], timeToShow));
        }

        yield return null;

        Activate();

        if (mediasToShow.Count > 0)
        {
            currentMedia = 0;
            // This starts the icon timer; SetMedia starts the media timer lastSwitch.
            lastChangeTime = Time.time;

            // Set le premier media active
            SetMedia(mediasToShow[currentMedia]);
        }

        isInit = true;
    }

    public void Activate()
    {
        // En principe il n'est jamais désactivé mais bon on sait jamais. 
        if (CanvasDynamic!=null)
            CanvasDynamic.SetActive(true);
    }
    public void Deactivate()
    {
        if (CanvasDynamic != null)
            CanvasDynamic.SetActive(false);
    }

    public bool SetMode(int pMode)
    {
        return true;
    }
    public void UpdateLanguage()
    {
    }

    private void Update()
    {
        // Mets à jour le module que s'il a été initialisé correctement, 
        // S'il a certains media à montrer, et s'il a un canvas actif.
        if (isInit && CanvasDynamic!=null && CanvasDynamic.activeSelf && mediasToShow.Count>0)
            UpdateModule();
    }

    public void UpdateModule()
    {
        // Défile les médias à montrer s'il n'est pas en train de jouer.
        if (Time.time - lastSwitch > mediasToShow[currentMedia].TimeToShow && !player.isPlaying)
        {
            // A media moves on only once its time has passed and no video is playing. A playing
            // video stays until it ends, even past its 5 seconds, and a time of 0 or -1 gives way
            // on the next update. The timer also runs while the canvas is hidden, so an overdue
            // media changes as soon as the canvas shows again.
            currentMedia++;

            if (currentMedia >= mediasToShow.Count)
                currentMedia = 0;

            SetMedia(mediasToShow[currentMedia]);
        }


        // Défile les images de l'icon à montrer.
        if (mIconSprites!=null  && mIconSprites.Length>1 && Time.time - lastChangeTime > mSpriteDuration)
        {
            // With one sprite or none, the icon stays still.
            currentIcon++;

            if (currentIcon >= mIconSprites.Length)
                currentIcon = 0;

            lastChangeTime = Time.time;
            iconImg.sprite = mIconSprites[currentIcon];
        }
    }

    private void SetMedia(MediaInfo lInfo)
    {
        switch(lInfo.TypeMedia)
        {
            case MediaType.Image:
                SetImage(lInfo.Image);
                break;
            case MediaType.Video:
                SetVideo(lInfo.Video);
                break;
        }

        lastSwitch = Time.time;
    }

    private void SetVideo(string pVideo)
    {
        displayVideo.gameObject.SetActive(true);

        // On libère la texture précédente avant d'en créer une nouvelle
        if (player.targetTexture != null)
        {
            // Frees the previous render texture before making one for the new video, so textures
            // don't pile up as the list loops.
            player.targetTexture.Release();
            Destroy(player.targetTexture);
        }

        // On crée le players videos, avec une texture de la taille du video player
        RenderTexture renderTexture = new RenderTexture((int)displayVideo.rectTransform.rect.width,
            (int)displayVideo.rectTransform.rect.height, 24);

        // La texture du renderer sera utilisée par le player video
        player.targetTexture = renderTexture;
        // The texture matches the RawImage rect, truncated to whole pixels.
        player.renderMode = VideoRenderMode.RenderTexture;
        // The path becomes a file URL, so pVideo must be a local path.
        player.url = "file://" + pVideo;

        // On prepare le player
        player.Prepare();
        player.errorReceived += Player_errorReceived;

        // On assigne maintenant le renderer à la texture du quand il a finit son travail.
        displayVideo.texture = renderTexture;
    }

    private void Player_errorReceived(VideoPlayer source, string message)
    {
        Debug.LogError("Error on video player : " + message);
    }

    private void Player_prepareCompleted(VideoPlayer source)
    {
        // The previous image stays on screen until the video is ready; only then is it hidden and
        // playback started.
        displayImage.gameObject.SetActive(false);
        player.Play();
    }

    private void SetImage(Sprite pSprite)
    {
        displayImage.sprite = pSprite;
        displayImage.gameObject.SetActive(true);
        displayVideo.gameObject.SetActive(false);
    }

    // Enum pour savoir quel est le type de media
    public enum MediaType
    {
        Image,
        Video
    }

    // Class contenant toutes les informations nécessaires à l'affichage d'un média
    private class MediaInfo
    {
        public Sprite Image;
        public string Video;
        public MediaType TypeMedia;
        public float TimeToShow;

        public MediaInfo(string id, float time)
        {
            // The given time is kept only for images that load. Videos get 5 seconds, or -1 when
            // the file is missing, and images that fail to load get 0.
            TimeToShow = time;

            // Set the correct media type
            if (MediaManager.GetInstance().IsVideo(id))
            {
                TypeMedia = MediaType.Video;
                Video = MediaManager.GetInstance().GetVideo(id);

                // Si le video est un fichier correct (existant), le temps est toujours le même pour les vidéos
                // Sinon, le temps d'affichage est de -1.
                if (System.IO.File.Exists(Video))
                    TimeToShow = 5;
                else
                    TimeToShow = -1;
            }
            else
            {
                TypeMedia = MediaType.Image;
                Image = MediaManager.GetInstance().GetSprite(id, FilterMode.Trilinear, TextureWrapMode.Clamp);

                // si l'image n'a pas pu être chargé le temps d'affichage est 0, 
                // Donc ne sera jamais affichée
                if (Image == null)
                    TimeToShow = 0;
            }
        }
    }
}
