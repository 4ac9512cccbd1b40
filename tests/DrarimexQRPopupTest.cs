// Fenêtre QR des fiches Departemental (DrarimexQRPopup), appelée comme le font les boutons PDF et « Y aller » de DrarimexFicheRando.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZXing;

/// <summary>
/// Builds DrarimexQRPopup windows through CreatePopup, the same way the fiche buttons do, and
/// checks their title, description, icon and fade-in. It then decodes the QR sprite with ZXing to
/// compare the payload. Conversion.GetGeoQRCode is checked separately for nodes without a point and
/// for null.
/// </summary>
public class DrarimexQRPopupTest
{
    // Ce qu'un téléphone lit : le QR code du sprite, entouré de la marge blanche que le lecteur attend.
    static string Scan(Sprite pQRCode)
    {
        // The sprite texture must be readable, since GetPixels fails otherwise.
        Texture2D lTexture = pQRCode.texture;
        // An 8-pixel white border is added on every side; for an 87-wide code the buffer is
        // 103×103.
        int lSize = lTexture.width + 16;
        byte[] lGray = Enumerable.Repeat((byte)255, lSize * lSize).ToArray();
        Color[] lPixels = lTexture.GetPixels();
        for (int y = 0; y < lTexture.height; y++)
            for (int x = 0; x < lTexture.width; x++)
                lGray[(lSize - 9 - y) * lSize + x + 8] = (byte)(lPixels[y * lTexture.width + x].g * 255);
        // Returns null when ZXing finds no code.
        return new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(lGray, lSize, lSize, RGBLuminanceSource.BitmapFormat.Gray8))?.Text;
    }

    static string Show(DrarimexQRPopup pPopup, string pChild) => pPopup.transform.Find(pChild).GetComponent<Text>().text;

    [Fact]
    public void HikeDocumentAndDestinationCodes()
    {
        Kiosk.Boot("Departemental");
        DataNode lHike = DataManager.GetInstance().GetNode("balcon_chamonix");

        DrarimexQRPopup lPopup = DrarimexQRPopup.CreatePopup(DrarimexQRPopup.QRPopupType.pdf, lHike.Name, (string)lHike.ContentNode["pdf"], null);
        Engine.Run(10);
        // After ten frames the popup has faded fully in.
        Assert.Equal(1f, lPopup.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("Balcon de Chamonix", Show(lPopup, "Title"));
        Assert.Equal(LanguageManager.GetValue("DrarimexQRCodePopup_PDF"), Show(lPopup, "Description"));
        Assert.Equal("qr_pdf", lPopup.transform.Find("IconBg/Icon").GetComponent<Image>().sprite.name);
        Sprite lQRCode = lPopup.transform.Find("QRCode").GetComponent<Image>().sprite;
        Assert.Equal(87, lQRCode.texture.width);
        Assert.Equal("https://example.org/randos/balcon_chamonix.pdf", Scan(lQRCode));
        Assert.True(Engine.Click(lPopup.transform.Find("Close").gameObject));
        // Close destroys the popup, and Unity's overloaded bool on a destroyed object is false.
        Assert.False(lPopup);

        lPopup = DrarimexQRPopup.CreatePopup(DrarimexQRPopup.QRPopupType.destination, lHike.Name, Conversion.GetGeoQRCode(lHike), null);
        Engine.Run(10);
        Assert.Equal(LanguageManager.GetValue("DrarimexQRCodePopup_Destination"), Show(lPopup, "Description"));
        // The destination payload is geo:latitude,longitude; only the leading digits are fixed.
        Assert.Matches(@"^geo:45\.92\d*,6\.86\d*$", Scan(lPopup.transform.Find("QRCode").GetComponent<Image>().sprite));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GeoPayloadWithoutAPoint()
    {
        Kiosk.Boot("Departemental");
        // A node with no point and a null node both give a bare "geo:".
        Assert.Equal("geo:", Conversion.GetGeoQRCode(DataManager.GetInstance().GetNode("ot_lac")));
        Assert.Equal("geo:", Conversion.GetGeoQRCode(null));
    }
}
