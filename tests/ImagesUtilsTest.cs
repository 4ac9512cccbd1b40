// Images sur disque (TexturesUtils, System.Drawing), pictogrammes d'activités (ActiviteBloc) et boîte à outils (Utils).
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ImagesUtilsTest
{
    /// <summary>
    /// The name is appended directly to MediaFolder, so no separator is added.
    /// </summary>
    static string Media(string pName) => MediaManager.GetInstance().MediaFolder + pName;

    [Fact]
    public void TexturesLoadWithoutExtensionAndByCoroutine()
    {
        Engine.Reset();
        // lac loads with no extension given, 800 wide.
        Assert.Equal(800, TexturesUtils.TextureFromFile(Media("lac")).width);
        Sprite lSprite = TexturesUtils.SpriteFromFile(Media("chapelle"));
        Assert.Equal("chapelle", lSprite.name);
        Assert.Equal(new Rect(0, 0, 400, 200), lSprite.rect);
        // A missing file gives null rather than an exception.
        Assert.Null(TexturesUtils.TextureFromFile(Media("absente")));

        RawImage lRaw = new GameObject("Raw").AddComponent<RawImage>();
        Image lImage = lRaw.gameObject.AddComponent<Image>();
        Sprite lLoaded = null;
        CoroutineObject lHost = CoroutineObject.GetInstance();
        // Both coroutines run on the CoroutineObject host; the texture one writes straight into
        // the RawImage.
        lHost.StartCoroutine(TexturesUtils.TextureFromFile_Coroutine(Media("lac"), lRaw));
        lHost.StartCoroutine(TexturesUtils.SpriteFromFile_Coroutine(Media("chapelle"), lImage, s => lLoaded = s));
        // Waits up to 100 runs for the sprite callback and the texture to both arrive.
        Assert.True(Engine.RunUntil(() => lLoaded != null && lRaw.texture != null, 100));
        Assert.Equal(600, lRaw.texture.height);
        // The callback gets the same sprite that was put on the Image.
        Assert.Same(lLoaded, lImage.sprite);
        Assert.Equal(200, lLoaded.texture.height);
    }

    // Vignette au plus petit côté minimum (400×200 → 200×100 pour 100×100), conversion réduite (800×600 → 400×300).
    [Fact]
    public void ThumbnailAndConversionResize()
    {
        Engine.Reset();
        string lDir = Directory.CreateTempSubdirectory().FullName;
        try
        {
            string lThumb = Path.Combine(lDir, "chapelle.png");
            // 400 × 200 scaled by 0.5 so that its smaller side meets 100 gives 200 × 100.
            TexturesUtils.GenerateThumbnail(Media("chapelle.png"), lThumb, 100, 100);
            Texture2D lTexture = TexturesUtils.TextureFromFile(lThumb);
            Assert.Equal(new Vector2(200, 100), new Vector2(lTexture.width, lTexture.height));
            string lCopy = Path.Combine(lDir, "lac.jpg");
            File.Copy(Media("lac.jpg"), lCopy);
            // ConvertImage overwrites the copy in place; 800 × 600 fitted into 400 × 400 gives 400
            // × 300.
            TexturesUtils.ConvertImage(lCopy, 400, 400, true);
            lTexture = TexturesUtils.TextureFromFile(lCopy);
            Assert.Equal(new Vector2(400, 300), new Vector2(lTexture.width, lTexture.height));
            // Asked for chapelle with these options, the media manager returns a texture 512 wide.
            Assert.Equal(512, MediaManager.GetInstance().GetTexture("chapelle", FilterMode.Bilinear, TextureWrapMode.Clamp, true).width);
        }
        finally { Directory.Delete(lDir, true); }
    }

    [Fact]
    public void ActivitiesShowPictogramAndLabel()
    {
        Engine.Reset();
        ActiviteBloc lBloc = new GameObject("Activites", typeof(RectTransform)).AddComponent<ActiviteBloc>();
        // Entries are created under the bloc itself, so its child count is the number of
        // activities.
        lBloc.activiteEntries = lBloc.gameObject;
        lBloc.setActivite(new[] { "randovelo", "ski" });
        Assert.Equal(2, lBloc.transform.childCount);
        Assert.Equal("Randonnée en VTT", lBloc.transform.GetChild(0).GetComponentInChildren<Text>().text);
        Assert.Equal("activite_randovelo", lBloc.transform.GetChild(0).GetComponentInChildren<Image>().sprite.name);
        // ski gets an entry with empty text and no sprite.
        Assert.Equal("", lBloc.transform.GetChild(1).GetComponentInChildren<Text>().text);
        Assert.Null(lBloc.transform.GetChild(1).GetComponentInChildren<Image>().sprite);
        // A second call replaces the entries; the count is checked after one Engine.Step, when
        // only the new entry is left.
        lBloc.setActivite(new[] { "chientraineau" });
        Engine.Step();
        Assert.Equal("Chien de traîneau", lBloc.GetComponentInChildren<Text>().text);
        Assert.Equal(1, lBloc.transform.childCount);
    }

    [Fact]
    public void ParsingAndFormats()
    {
        // Three components give an opaque colour, alpha 1.
        Assert.Equal(new Color(1, 128 / 255f, 0, 1), Utils.Str2Color("255,128,0"));
        // A fourth component sets the alpha, here 150/255, and parentheses are accepted.
        Assert.Equal(150 / 255f, Utils.Str2Color("(0,0,0,150)").a);
        CultureInfo lCulture = Thread.CurrentThread.CurrentCulture;
        try
        {
            // Parsing is checked under French culture, whose decimal separator is a comma, and
            // under the invariant culture; "1.5" must give 1.5 both times.
            foreach (string lName in new[] { "fr-FR", "" })
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(lName);
                Assert.Equal(new Vector3(1.5f, 2, 3), Utils.Str2Vec3("(1.5,2,3)"));
            }
        }
        finally { Thread.CurrentThread.CurrentCulture = lCulture; }
        // 2h30 is 2 × 60 + 30 = 150 minutes.
        Assert.Equal(150, Utils.StrDurationToMinutes("2h30"));
        Assert.Equal(45, Utils.StrDurationToMinutes("45min"));
        // Two days is 2 × 24 × 60 = 2880 minutes.
        Assert.Equal(2880, Utils.StrDurationToMinutes("2jours"));
        // Throws<Exception> requires exactly Exception, not a subclass.
        Assert.Throws<Exception>(() => Utils.StrDurationToMinutes("long"));
        // 3900 s is 65 minutes, shown as 1h05; under an hour, 600 s shows as 10 min.
        Assert.Equal("1h05", Utils.SecondDurationToString(3900));
        Assert.Equal("10 min", Utils.SecondDurationToString(600));
        var lPoints = Utils.DecodePolylinePoints("_p~iF~ps|U_ulLnnqC_mqNvxq`@");
        // The encoded line yields three points, the first and last checked to three decimals.
        Assert.Equal(3, lPoints.Count);
        Assert.Equal(-120.2, lPoints[0].longitude, 3);
        Assert.Equal(38.5, lPoints[0].latitude, 3);
        Assert.Equal(-126.453, lPoints[2].longitude, 3);
        Assert.Equal(43.252, lPoints[2].latitude, 3);
        // An empty string yields null rather than an empty list.
        Assert.Null(Utils.DecodePolylinePoints(""));
    }

    [Fact]
    public void QRCodeDecodesToItsText()
    {
        Texture2D lQR = Utils.StringToQRCode("https://ex.org", Color.white, Color.black, 256).texture;
        Assert.Equal(256, lQR.width);
        Color[] lPixels = lQR.GetPixels();
        byte[] lGray = new byte[lPixels.Length];
        // With a black and white code the red channel is enough to build one gray byte per pixel.
        for (int i = 0; i < lPixels.Length; i++)
            lGray[i] = (byte)(lPixels[i].r * 255);
        var lSource = new ZXing.RGBLuminanceSource(lGray, 256, 256, ZXing.RGBLuminanceSource.BitmapFormat.Gray8);
        // ZXing reads the 256 × 256 gray bitmap back to check the code encodes the original text.
        var lResult = new ZXing.QrCode.QRCodeReader().decode(new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(lSource)));
        Assert.Equal("https://ex.org", lResult.Text);
    }
}
