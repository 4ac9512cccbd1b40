/*
 * Sits on a slideshow thumbnail: a click opens the owning HTMLCreator's full-screen slideshow at
 * this item, and the alt helpers fill, style, show and narrow a caption overlay.
 */
using UnityEngine;
using TMPro;

public class FullScreenSlideshowScript : MonoBehaviour
{
    public GameObject altText;
    public GameObject altBackground;
    public bool isVideo = false;
    [HideInInspector]
    public HTMLCreator daddy;

    public int index { get; set; }

    public void onClick()
    {
        daddy.fullScreenSlideshow.gameObject.SetActive(true);
        // Videos keep their index while images are shifted by nbOfVideos, so image 0 with 3 videos
        // opens slot 3.
        daddy.fullScreenSlideshow.SetIndex(isVideo ? index : index + daddy.nbOfVideos);
    }

    public void setAlt(string alt, Style altStyle = null)
    {
        altText.GetComponent<TextMeshProUGUI>().text = alt;
        // A supplied style is applied to both text and background; otherwise each gets its own
        // named default style.
        if (altStyle != null)
        {
            altStyle.Apply(altText, false);
            altStyle.Apply(altBackground, false);
        }
        else
        {
            Style.GetStyle("alt_background").Apply(altBackground, false);
            Style.GetStyle("alt_text").Apply(altText, false);
        }
        altText.SetActive(true);
        altBackground.SetActive(true);
    }

    public void setAltSize(bool isVideo = false)
    {
        float parentSize, altTextSize;
        // For images, the item is compared with its parent; for videos, the item's first child is
        // compared with the item.
        if (!isVideo)
        {
            parentSize = transform.parent.GetComponent<RectTransform>().sizeDelta.x;
            altTextSize = GetComponent<RectTransform>().sizeDelta.x;
        }
        else
        {
            parentSize = GetComponent<RectTransform>().sizeDelta.x;
            altTextSize = transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x;
        }
        // Narrows both caption rects by the width difference, e.g. widths 300 and 250 cut each
        // sizeDelta.x by 50.
        if (parentSize > altTextSize)
        {
            altBackground.GetComponent<RectTransform>().sizeDelta -= Vector2.right * (parentSize - altTextSize);
            altText.GetComponent<RectTransform>().sizeDelta -= Vector2.right * (parentSize - altTextSize);
        }
    }
}
