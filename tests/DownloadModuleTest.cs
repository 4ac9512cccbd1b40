// Panneau de téléchargement d'une fiche rando (Jalrobex) : QR codes du PDF et du GPX, envoi des liens par mail à l'office.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DownloadModuleTest
{
    // La fiche rando ouverte : FicheRando.Init donne son nœud au module.
    static DownloadModule Open(string pId)
    {
        BaseApplication.GetInstance().MenuMgr.NavigateTo(DataManager.GetInstance().GetNode(pId).Url);
        // 40 frames let the navigation and FicheRando.Init hand the node to the module.
        Engine.Run(40);
        Assert.True(BaseApplication.GetModule(out DownloadModule lModule));
        return lModule;
    }

    static void Tap(DownloadModule pModule, string pPath) => Assert.True(Engine.Click(pModule.transform.Find(pPath).gameObject), pPath);

    // Valide l'envoi et attend la fenêtre finale : le texte affiché.
    static string Send(DownloadModule pModule)
    {
        Tap(pModule, "MailButton");
        Tap(pModule, "QRCodeAndButton_Window/FirstValidation");
        Tap(pModule, "ValidateSend_Window/ValidateButton");
        // Waits up to 900 for the final window, success or failure.
        Assert.True(Engine.RunUntil(() => pModule.final_Window.gameObject.activeSelf, 900));
        // Reads the text of whichever of Success or Fail is active.
        return pModule.transform.Find(pModule.Success.gameObject.activeSelf ? "Final_Window/Success/Text" : "Final_Window/Fail/Text").GetComponent<UnityEngine.UI.Text>().text;
    }

    static string[] Mails() => Directory.GetFiles(Path.Combine(MailServer.DefaultFolder(), "mails"), "*.eml");

    // Le corps d'un message : quoted-printable décodé.
    static string Body(string pMail)
    {
        // Headers end at the first blank line. Soft breaks "=\r\n" are dropped before decoding.
        string lBody = pMail.Substring(pMail.IndexOf("\r\n\r\n") + 4).Replace("=\r\n", "");
        // Each "=XX" becomes the character of that byte.
        return Regex.Replace(lBody, "=([0-9A-F]{2})", m => ((char)Convert.ToByte(m.Groups[1].Value, 16)).ToString()).TrimEnd();
    }

    [Fact]
    public void MailsTheHikeLinksToTheOffice()
    {
        Kiosk.Boot("Jalrobex");
        DownloadModule lModule = Open("tour_cretes");
        Assert.True(lModule.gameObject.activeSelf);
        Assert.Equal(512, lModule.PDF.sprite.texture.width);
        Assert.Equal(512, lModule.GPX.sprite.texture.height);
        int lBefore = Mails().Length;

        Assert.Equal(LanguageManager.GetValue("Mail_Success"), Send(lModule));
        Assert.True(lModule.mailSent);
        // Mail files are numbered, so they are sorted as integers (10 after 9) and the last one is
        // the newest.
        string lMail = File.ReadAllText(Mails().OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))).Last());
        Assert.Equal(lBefore + 1, Mails().Length);
        Assert.Contains("X-Envelope-To: office@example.org", lMail);
        // The subject is a UTF-8 base64 encoded word because of the accented title.
        Assert.Contains("Subject: =?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Tour des crêtes")) + "?=", lMail);
        // The body lists the PDF link, then the GPX link, one per line.
        Assert.Equal("https://example.org/randos/tour_cretes.pdf\nhttps://example.org/randos/tour_cretes.gpx", Body(lMail));
        Tap(lModule, "Final_Window/FinishButton");
        // Finish returns to the QR code window.
        Assert.True(lModule.QRCodeAndButton_Window.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    // Réglages lus à l'envoi (et au Start du module) : le config.json de Jalrobex, une valeur changée.
    static void Configure(string pValue, string pNewValue)
    {
        string lFile = Path.GetTempFileName();
        // Writes a copy of Jalrobex's config.json with one value replaced. The file is deleted
        // once ChangeConfiguration has been given it.
        File.WriteAllText(lFile, File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "config", "Jalrobex", "config.json")).Replace(pValue, pNewValue));
        ConfigurationManager.ChangeConfiguration(lFile);
        File.Delete(lFile);
    }

    [Fact]
    public void SendRules()
    {
        Kiosk.Boot("Jalrobex");
        Assert.True(BaseApplication.GetModule(out DownloadModule lModule));
        // "gpx":"" : pas de panneau GPX, ni à l'affichage ni à l'envoi ; le corps ne contient que le PDF.
        lModule.SetData(new DataNode("sans_gpx", "/sans_gpx", SimpleJSON.JSON.Parse("{\"content\":{\"pdf\":\"https://example.org/a.pdf\",\"gpx\":\"\"}}"), "Sans GPX"));
        Assert.False(lModule.GPX.transform.parent.gameObject.activeSelf);
        Assert.Equal(LanguageManager.GetValue("Mail_Success"), Send(lModule));
        Assert.False(lModule.GPX.transform.parent.gameObject.activeSelf);
        Assert.Equal("https://example.org/a.pdf", Body(File.ReadAllText(Mails().OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))).Last())));

        // Pas de serveur de courrier : échec affiché.
        Configure("\"smtp_port\":2525", "\"smtp_port\":2599");
        // Finish first, to get back to the window that holds MailButton.
        Tap(lModule, "Final_Window/FinishButton");
        Assert.Equal(LanguageManager.GetValue("Mail_Fail"), Send(lModule));
        Assert.False(lModule.mailSent);

        // Adresse de l'office sans "@" : pas de bouton d'envoi.
        Configure("office@example.org", "office");
        // A new module is made because the office address is read at Start.
        DownloadModule lOther = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("DownloadModule"), BaseApplication.GetInstance().MainCanvas.transform).GetComponent<DownloadModule>();
        lOther.SetData(DataManager.GetInstance().GetNode("tour_cretes"));
        // Two frames let the new module run Start.
        Engine.Run(2);
        Tap(lOther, "MailButton");
        Assert.True(lOther.QRCodeAndButton_Window.gameObject.activeSelf);
        // Without an "@" in the address the first validation stays hidden, so nothing can be sent.
        Assert.False(lOther.firstValidation.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }
}
