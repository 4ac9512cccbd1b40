/*
 * Shows QR codes for a node's PDF and GPX links and lets the user mail those links to the
 * configured office address. SetData decides what is visible and stores the node in mCurrentNode.
 * The button listeners registered in Start drive DisplayWindows through the QR window, the
 * confirmation window and the final window. Validating shows the sending state and calls
 * SendByMail, whose coroutine hands the message to SendMail.Send with SendMailResult as callback;
 * that callback shows success or failure and sets mailSent. UpdateLanguage fills the labels by
 * hierarchy path.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class DownloadModule : MonoBehaviour, IModule
{
    public bool mailSent;

    public RectTransform QRCodeAndButton_Window;
    public RectTransform validateSend_Window;
    public RectTransform final_Window;
    public RectTransform Success;
    public RectTransform Fail;
    public RectTransform Loader;
    public RectTransform UITouchMask;
    
    public Image PDF;
    public Image GPX;
    public Text PDFTxt;
    public Text GPXTxt;
    //ios and android images
    public Image Android;
    public Image iOS;
    
    //validate send window texts
    public Text ValidateText;
    public Text SendingText;
    
    
    public Button mailButton;
    public Button backButton;
    public Button firstValidation;
    public Button validateButton;
    public Button cancelButton;
    public Button finishButton;

    DataNode mCurrentNode;
    // Use this for initialization
    void Start()
    {
        // Each button forwards to one handler that only switches which windows are shown, except
        // validate and cancel.
        mailButton.onClick.AddListener(() => OnMailButtonClik());
        backButton.onClick.AddListener(() => OnBackButtonClik());
        firstValidation.onClick.AddListener(() => OnFirstValidationButtonClik());
        validateButton.onClick.AddListener(() => OnValidateButtonClik());
        cancelButton.onClick.AddListener(() => OnCancelButtonClik());
        finishButton.onClick.AddListener(() => OnFinishButtonClik());

        // The office address is usable only if it is non-empty and contains '@'; otherwise the
        // send button is hidden and the flow ends at the QR window.
        bool offMailFine = !string.IsNullOrEmpty(ConfigurationManager.GetOfficeMail()) && ConfigurationManager.GetOfficeMail().Contains("@");
        firstValidation.gameObject.SetActive(offMailFine); //no send button if no office mail safe data

        // Labels are filled both here and in Setup.
        UpdateLanguage();
    }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        UpdateLanguage();
        yield return null;
    }


    public void Activate() 
    {
        gameObject.SetActive(true);
    }

    public void Deactivate() 
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Mode 0 enables the mail button and 1 disables it; any other value changes nothing, and the
    /// result is always true.
    /// </summary>
    public bool SetMode(int pMode) 
    {
        switch (pMode) 
        {
            case 0:
                mailButton.interactable = true;
                break;
            case 1:
                mailButton.interactable = false;
                break;
        }

        return true; 
    }

    public void UpdateModule()
    {
        
    }
    
    public void UnsetData(DataNode pNode)
    {
        // The module is hidden only when the removed node is the one currently shown (reference
        // comparison).
        if (pNode == mCurrentNode)
            Deactivate();
    }
    
    public void SetData(DataNode pNode)
    {
        // A link counts only when its key exists and its value is non-empty; the module hides only
        // when both fail.
        bool showGPX = (pNode.ContentNode["gpx"] != null) && (!String.IsNullOrEmpty(pNode.ContentNode["gpx"].Value));
        bool showPDF = (pNode.ContentNode["pdf"] != null) && (!String.IsNullOrEmpty(pNode.ContentNode["pdf"].Value));

        if (showGPX || showPDF)
        {
            // mCurrentNode changes only when there is something to show; otherwise the previous
            // node stays stored while the module is hidden.
            mCurrentNode = pNode;
            
            // Toggling each image's parent hides the QR code together with its label.
            GPX.transform.parent.gameObject.SetActive(showGPX);
            PDF.transform.parent.gameObject.SetActive(showPDF);
            
            if(showPDF)
            PDF.sprite = Utils.StringToQRCode(pNode.ContentNode["pdf"].Value, Color.white, new Color(0.1f,0.1f,0.1f), 512);
			if (showGPX)
				GPX.sprite = Utils.StringToQRCode(pNode.ContentNode["gpx"].Value, Color.white, new Color(0.1f,0.1f,0.1f), 512);

            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    private void OnMailButtonClik()
    {
        // Opens the QR window.
        DisplayWindows(true, false, false, false, true);
    }

    private void OnBackButtonClik()
    {
        // Closes every window, which also hides the touch mask.
        DisplayWindows(false, false, false, false, true);
    }

    private void OnFirstValidationButtonClik()
    {
        // Moves to the confirmation window.
        DisplayWindows(false, true, false, false, true);
    }
    
    private void OnValidateButtonClik()
    {
        DisplayWindows(false, true, false, true, true);
        SendByMail();
    }

    private void OnCancelButtonClik()
    {
        DisplayWindows(true, false, false, false, true);
        // Returns to the QR window and stops any send coroutine still running on this component.
        StopAllCoroutines();
    }

    private void OnFinishButtonClik()
    {
        DisplayWindows(true, false, false, false, true);
    }

    /// <summary>
    /// pSuccess picks Success or Fail, the touch mask shows while any window is open, and pLoader
    /// swaps the validate button and text for the sending text; e.g. (false, true, false, true,
    /// true) keeps the confirmation window with only the sending text.
    /// </summary>
    private void DisplayWindows(bool pFirst, bool pValidate, bool pFinal, bool pLoader = false, bool pSuccess = true)
    {
        QRCodeAndButton_Window.gameObject.SetActive(pFirst);
        validateSend_Window.gameObject.SetActive(pValidate);
        final_Window.gameObject.SetActive(pFinal);
        Loader.gameObject.SetActive(pLoader);
        Success.gameObject.SetActive(pSuccess);
        Fail.gameObject.SetActive(!pSuccess);
        UITouchMask.gameObject.SetActive(pFirst || pValidate || pFinal);
        validateButton.gameObject.SetActive(!pLoader);
        ValidateText.gameObject.SetActive(!pLoader);
        SendingText.gameObject.SetActive(pLoader);
    }

    public void SendByMail()
    {
        // Without a current node, the final window opens directly in its failure state.
        if (mCurrentNode != null)
            StartCoroutine(SendByMail_Coroutine(mCurrentNode.Url));
        else
            DisplayWindows(false, false, true, false, false);
    }

    /// <summary>
    /// The flag means failure: false shows Success and sets mailSent, true shows Fail and clears
    /// it.
    /// </summary>
    private void SendMailResult(bool error)
    {
        if (!error)
        {
            DisplayWindows(false, false, true, false, true);
            mailSent = true;
        }
        else
        {
            DisplayWindows(false, false, true, false, false);
            mailSent = false;
        }
    }

    /// <summary>
    ///     Mails the PDF and GPX links of the current node to the office address
    /// and registers the simulation in the statistics.
    /// </summary>
    private IEnumerator SendByMail_Coroutine(string url)
    {
        // The flags are recomputed from the stored node rather than reused from SetData.
        bool showGPX = (mCurrentNode.ContentNode["gpx"] != null) && (!String.IsNullOrEmpty(mCurrentNode.ContentNode["gpx"].Value));
        bool showPDF = (mCurrentNode.ContentNode["pdf"] != null) && (!String.IsNullOrEmpty(mCurrentNode.ContentNode["pdf"].Value));
        string message = "";
        
        if (showGPX || showPDF)
        {
            
            GPX.transform.parent.gameObject.SetActive(showGPX);
            PDF.transform.parent.gameObject.SetActive(showPDF);
            
            // The message is the PDF link, then a newline and the GPX link; with only GPX it
            // starts with a newline.
            if(showPDF)
                message += mCurrentNode.ContentNode["pdf"].Value;
            if (showGPX)
                message += "\n" + mCurrentNode.ContentNode["gpx"].Value;
        }
		// The recipient comes from configuration and the subject is the node's Name; the outcome
		// arrives through SendMailResult.
		SendMail.Send(ConfigurationManager.GetOfficeMail(), mCurrentNode.Name, message, SendMailResult);
        StatisticModule wsbMng;
        // The simulation is registered whatever the mail outcome, and only when a StatisticModule
        // exists.
        if (BaseApplication.GetModule<StatisticModule>(out wsbMng))
            wsbMng.RegisterSimulation(mCurrentNode.Url);
        yield return null;
    }

    public void UpdateLanguage()
    {
        // These paths must match the prefab hierarchy; if a child is renamed, Find returns null
        // and the GetComponent call throws.
        base.transform.Find("ValidateSend_Window/Title (1)/Text").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Title");
        base.transform.Find("ValidateSend_Window/ValidateButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Valid");
        base.transform.Find("ValidateSend_Window/CancelButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Cancel");
        base.transform.Find("ValidateSend_Window/ValidateText").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Message1");
        base.transform.Find("ValidateSend_Window/SendingText").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Message2");

        base.transform.Find("Final_Window/Title (2)/Text").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Title");
        base.transform.Find("Final_Window/Success/Text").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Success");
        base.transform.Find("Final_Window/Fail/Text").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Fail");

        base.transform.Find("MailButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Download");
        base.transform.Find("QRCodeAndButton_Window/Title/Text").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Download");
        base.transform.Find("QRCodeAndButton_Window/FirstValidation/Text").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Send");
        base.transform.Find("QRCodeAndButton_Window/BackButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Mail_Back");

        PDFTxt.text = LanguageManager.GetValue("Download_PDF");
        GPXTxt.text = LanguageManager.GetValue("Download_GPX");

    }

}
