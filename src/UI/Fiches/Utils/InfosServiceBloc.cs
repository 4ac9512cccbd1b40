/*
 * Shows a service's contact details, spoken languages and accepted payments in two columns, hiding
 * whatever is empty. SetInfos drives the whole process: it resolves child references and contact
 * icons from the style, sets localized titles, fills each section, then collapses columns around
 * missing sections. SetColor uses the stored references, so it must come after SetInfos.
 * ContactInfos carries the four contact strings and reports when all of them are empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InfosServiceBloc : MonoBehaviour
{
    private const string cRandoBlocPrefab = "InfosServiceBloc";

    private RectTransform mColonne1;
    private RectTransform mColonne2;

    private RectTransform mContactBloc;
    private RectTransform mLanguagesBloc;
    private RectTransform mPaymentBloc;

    private Text mAddressTxt;
    private Text mMailTxt;
    private Text mWebTxt;
    private Text mPhoneTxt;

    private RectTransform mLanguagesEntries;
    private RectTransform mPaymentsEntries;

    public static InfosServiceBloc CreateBloc()
    {
        return Utils.CreateObjectWithComponent<InfosServiceBloc>(cRandoBlocPrefab);
    }

    private void FindAndLinkObjects(Style pStyle)
    {
        mColonne1 = transform.Find("Colonne1").GetComponent<RectTransform>();
        mColonne2 = transform.Find("Colonne2").GetComponent<RectTransform>();

        mContactBloc = transform.Find("Colonne1/ContactBloc").GetComponent<RectTransform>();
        mLanguagesBloc = transform.Find("Colonne2/LanguesBloc").GetComponent<RectTransform>();
        mPaymentBloc = transform.Find("Colonne2/PaymentsBloc").GetComponent<RectTransform>();

        mLanguagesEntries = mLanguagesBloc.Find("LanguesEntries").GetComponent<RectTransform>();
        mPaymentsEntries = mPaymentBloc.Find("PaymentsEntries").GetComponent<RectTransform>();
        
        mAddressTxt = mContactBloc.Find("AddressLine/Text").GetComponent<Text>();
        mMailTxt = mContactBloc.Find("MailLine/Text").GetComponent<Text>();
        mWebTxt = mContactBloc.Find("WebLine/Text").GetComponent<Text>();
        mPhoneTxt = mContactBloc.Find("PhoneLine/Text").GetComponent<Text>();

        // Each icon is the first Image found on the line object or below it.
        mAddressTxt.transform.parent.GetComponentInChildren<Image>().sprite = pStyle.GetSprite(FicheServiceBaseStyle.address);
        mMailTxt.transform.parent.GetComponentInChildren<Image>().sprite = pStyle.GetSprite(FicheServiceBaseStyle.mail);
        mWebTxt.transform.parent.GetComponentInChildren<Image>().sprite = pStyle.GetSprite(FicheServiceBaseStyle.web);
        mPhoneTxt.transform.parent.GetComponentInChildren<Image>().sprite = pStyle.GetSprite(FicheServiceBaseStyle.phone);

    }

    /// <summary>
    /// pLanguages and pPayments must be non-null, because their Count is read.
    /// </summary>
    public void SetInfos(ContactInfos pInfos, System.Collections.Generic.List<string> pLanguages, System.Collections.Generic.List<string> pPayments, Style pStyle)
    {
        FindAndLinkObjects(pStyle);

        UpdateLanguage();
        SetContact(pInfos);
        SetLanguages(pLanguages);
        SetPayment(pPayments);

        bool hasContactInfos = !pInfos.IsEmpty();
        bool hasLanguages = pLanguages.Count > 0;
        bool hasPayement = pPayments.Count > 0;

        // With no contact but both lists present, the languages block moves into column 1 and the
        // contact block is hidden, leaving payments alone in column 2. With no contact in any
        // other case, column 1 is hidden.
        if (!hasContactInfos && hasLanguages && hasPayement)
        {
            mLanguagesBloc.SetParent(mColonne1);
            mContactBloc.gameObject.SetActive(false);
        }
        else if (!hasContactInfos)
        {
            mColonne1.gameObject.SetActive(false);
        }

        if (!hasLanguages)
            mLanguagesBloc.gameObject.SetActive(false);

        if (!hasPayement)
            mPaymentBloc.gameObject.SetActive(false);

        if (!hasLanguages && !hasPayement)
            mColonne2.gameObject.SetActive(false);
    }


    private void SetContact(ContactInfos pInfos)
    {
        SetContactElement(mAddressTxt, pInfos.Address);
        SetContactElement(mMailTxt, pInfos.Mail);
        SetContactElement(mWebTxt, pInfos.Web);
        SetContactElement(mPhoneTxt, pInfos.Phone);
    }

    private void SetContactElement(Text pText, string pValue)
    {
        // A null or empty value hides the whole line, icon included, rather than showing a blank
        // row.
        pText.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(pValue));
        pText.text = pValue;
    }

    private void SetLanguages(System.Collections.Generic.List<string> pLanguages)
    {
        // Earlier language icons are destroyed first. Destroy takes effect at the end of the
        // frame, so they are still children until then.
        foreach (Transform child in mLanguagesEntries)
            Destroy(child.gameObject);

        foreach (string lang in pLanguages)
        {
            // Only lowercase ç and é are replaced before lowering. For example, "Français" becomes
            // "francais" and loads langue_francais.png, the same name as
            // InfosServiceStyle.Francais.
            string name = lang.Replace('ç', 'c').Replace('é','e').ToLower();
            Sprite logo = TexturesUtils.SpriteFromFile(MediaManager.GetInstance().GetFile("langue_" + name + ".png"));
            GameObject entry = new GameObject(name);
            entry.AddComponent<Image>().sprite = logo;
            entry.transform.SetParent(mLanguagesEntries);
        }

    }

    private void SetPayment(System.Collections.Generic.List<string> pPayments)
    {
        // Unlike languages, payment entries are not cleared first, so each call appends more
        // lines.
        foreach (string payment in pPayments)
        {
            GameObject entry = new GameObject("payment");
            entry.transform.SetParent(mPaymentsEntries);
            // No colour is set here. SetColor can recolour these lines, since it reaches every
            // child Text.
            Text paymentText = entry.AddComponent<Text>();

            paymentText.text = "● " + payment;
            paymentText.fontSize = 14;
            paymentText.font = Resources.Load<Font>("Fonts/Roboto-Light");
        }
    }

    public void SetColor(Color pColor, Color txtColor)
    {
        mContactBloc.GetComponent<Image>().color = pColor;
        mLanguagesBloc.GetComponent<Image>().color = pColor;
        mPaymentBloc.GetComponent<Image>().color = pColor;

        // This includes inactive Text objects, so hidden lines and blocks take the colour as well.
        foreach (Text txt in GetComponentsInChildren<Text>(true))
            txt.color = txtColor;
    }

    private void UpdateLanguage()
    {
        transform.Find("Colonne1/ContactBloc/ContactTitle/Text").GetComponent<Text>().text = LanguageManager.GetValue("FicheService_Contact");
        transform.Find("Colonne2/LanguesBloc/LanguesTitle/Text").GetComponent<Text>().text = LanguageManager.GetValue("FicheService_Language");
        transform.Find("Colonne2/PaymentsBloc/PaymentsTitle/Text").GetComponent<Text>().text = LanguageManager.GetValue("FicheService_Payment");

    }
}

/// <summary>
/// An immutable bundle of the four contact strings. default(ContactInfos) has all four set to null
/// and so counts as empty.
/// </summary>
public struct ContactInfos
{
    public readonly string Address, Mail, Web, Phone;

    public ContactInfos(string pAddress, string pMail, string pWeb, string pPhone)
    {
        Address = pAddress;
        Mail = pMail;
        Web = pWeb;
        Phone = pPhone;
    }

    /// <summary>
    /// Returns true only when all four fields are null or empty. A single phone number is enough to
    /// keep the contact column visible.
    /// </summary>
    public bool IsEmpty() { return string.IsNullOrEmpty(Address) && string.IsNullOrEmpty(Mail) && string.IsNullOrEmpty(Web) && string.IsNullOrEmpty(Phone); }
}
