/*
 * An on-screen keyboard that types into one InputField at a time. Start connects every child
 * Button to OnKeyClick and the RepeatButton's press events to the throttled backspace handlers. It
 * then applies the starting letter case and hides the keyboard. Display shows it and sets the
 * target field. A key with a Text label appends that label; a key without one is handled by its
 * GameObject name. targetField must be set before any key is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FakeKeyboard : MonoBehaviour {

    public InputField targetField;
    public bool isUpperCase = true;
    float lastClick = float.MinValue;
    bool isFirst = true;

	void Start ()
    {
        Instance = this;

        SwitchCase(isUpperCase);
        foreach (Button b in GetComponentsInChildren<Button>())
        {
            GameObject lGo = b.gameObject;
            // lGo is a new local on each pass, so each listener passes the GameObject of its own
            // button.
            b.onClick.AddListener(delegate { OnKeyClick(lGo); });
        }

        // Held backspace goes through these events instead of the plain onClick path, and
        // BackSpaceClicked throttles how often they delete.
        GetComponentInChildren<RepeatButton>().Clicked += BackSpaceClicked;
        GetComponentInChildren<RepeatButton>().EndClick += BackSpaceEndClicked;

        // The keyboard hides itself once wiring is done and appears only when Display is called.
        gameObject.SetActive(false);
    }

    private bool isClicked;

    /// <summary>
    /// The first deletion happens right away, because lastClick starts at float.MinValue. Further
    /// calls are ignored for 0.5 s, and after that one character is deleted at most every 0.1 s.
    /// For example, a press at t=0 deletes, a call at 0.3 is ignored, a call at 0.55 deletes and
    /// clears isFirst, and then deletions follow roughly every 0.1 s.
    /// </summary>
    void BackSpaceClicked(object sender, System.EventArgs e)
    {
        if (isClicked && isFirst)
        {
            if (Time.time - lastClick < 0.5f)
                return;
        }
        if(isClicked == true)
        {
            isFirst = false;
        }
        if(targetField.text.Length > 0 && (Time.time - lastClick) > 0.1f)
        {
            targetField.text = targetField.text.Substring(0, targetField.text.Length - 1);
            lastClick = Time.time;
            isClicked = true;
        }
    }
    /// <summary>
    /// Resetting both flags gives the next press its own 0.5 s delay again.
    /// </summary>
    void BackSpaceEndClicked(object sender, System.EventArgs e)
    {
        isFirst = true;
        isClicked = false;
    }

    public static FakeKeyboard Instance;


    public void Display(InputField target)
    {
        gameObject.SetActive(true);
        targetField = target;
    }

    void OnKeyClick(GameObject pObjClicked)
    {
        Text lTxt;
        lTxt = pObjClicked.GetComponentInChildren<Text>();

        if (lTxt != null)
        {
            ASCIIKeyClicked(lTxt);
        }else
        {
            SpecialKeyClicked(pObjClicked);
        }

    }

    /// <summary>
    /// Keys are matched by GameObject name. TouchEnter does nothing, TouchBackspace deletes once
    /// without throttling, and unknown names are only logged.
    /// </summary>
    void SpecialKeyClicked(GameObject pObjClicked)
    {
        switch (pObjClicked.name)
        {
            case "TouchEnter":
               break;
            case "TouchBackspace":
                if (targetField.text.Length > 0)
                    targetField.text = targetField.text.Substring(0, targetField.text.Length - 1);
                break;
            case "TouchShift":
                SwitchCase(!isUpperCase);
                break;
            case "Space":
                targetField.text += " ";
                break;
            default:
                Debug.Log(pObjClicked.name);
                break;
        }
    }

    /// <summary>
    /// Every child Text label is rewritten, so typed letters follow the current case because
    /// ASCIIKeyClicked appends the label text.
    /// </summary>
    void SwitchCase(bool pCase)
    {
        isUpperCase = pCase;
        if (isUpperCase)
        {
            foreach (Text t in GetComponentsInChildren<Text>())
            {
                t.text = t.text.ToUpper();
            }
        }
        else
        {
            foreach (Text t in GetComponentsInChildren<Text>())
            {
                t.text = t.text.ToLower();
            }
        }
        

    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The label is appended exactly as shown, so its case decides the typed case.
    /// </summary>
    void ASCIIKeyClicked(Text pTxt)
    {
      targetField.text += pTxt.text;
    }
}
