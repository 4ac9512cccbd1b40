/*
 * Collects static helpers for the app: a delayed activation coroutine, rectangle interpolation, QR
 * code sprites built with ZXing, and prefab instantiation that keeps only clones carrying a wanted
 * component or interface. Other helpers parse strings into colors, vectors and minutes, format
 * durations and distances, cover-fit images, test whether a pointer, touch or position is over UI,
 * build SimpleJSON arrays and decode encoded polylines. They share no state, but
 * IsPointerOverUIObject delegates each touch to IsTouchOverUIObject, Str2Vec2 and Str2Vec3 go
 * through Str2Vec4, and the isOnUIMask checks look for the shader DisableMaskEffect assigns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZXing;

using TMPro;

public class Utils
{
    /// <summary>
    /// Must be run with StartCoroutine; WaitForSeconds uses scaled time, so with Time.timeScale at
    /// 0 the change never happens.
    /// </summary>
    public static IEnumerator HideShowGameobject(GameObject obj, bool status, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        obj.SetActive(status);
    }

    /// <summary>
    /// Interpolates position and size independently; Mathf.Lerp clamps pTime to 0..1, so 0.5
    /// between x 0 and 100 gives 50 and 2 gives 100.
    /// </summary>
    public static Rect RectLerp(Rect pBase, Rect pTarget, float pTime) {

        return new Rect(
            Mathf.Lerp(pBase.x, pTarget.x, pTime),
            Mathf.Lerp(pBase.y, pTarget.y, pTime),
            Mathf.Lerp(pBase.width, pTarget.width, pTime),
            Mathf.Lerp(pBase.height, pTarget.height, pTime)
        );
    }

    public static Sprite StringToQRCode(string pStringToEncode, Color pBackgroundColor, Color pPixelColor, int encodeSize = 512)
    {
        int pTargetResolution = encodeSize;
        BarcodeWriterGeneric writer = new BarcodeWriterGeneric();
        writer.Format = BarcodeFormat.QR_CODE;
        writer.Options.Height = pTargetResolution;
        writer.Options.Width = pTargetResolution;
        // Margin 0 lets the code fill the whole encodeSize square without a blank border.
        writer.Options.Margin = 0;

        ZXing.Common.BitMatrix bitMatrix = writer.Encode(pStringToEncode);
        Texture2D texture = new Texture2D(pTargetResolution, pTargetResolution);

        for (int x = 0; x < pTargetResolution; x++)
        {
            for (int y = 0; y < pTargetResolution; y++)
            {
                // Each texture pixel takes pPixelColor where the matrix cell is set, otherwise
                // pBackgroundColor.
                texture.SetPixel(x, y, bitMatrix[y, x] ? pPixelColor : pBackgroundColor);
            }
        }
        // Apply uploads the SetPixel changes to the GPU; without it the sprite would show the
        // texture's initial contents.
        texture.Apply();

        // The sprite covers the whole texture with a centered pivot.
        return Sprite.Create(texture, new Rect(0, 0, pTargetResolution, pTargetResolution), new Vector2(.5f, .5f));
    }

    // résoud le problème des GameObject qui n'ont pas pu être détruits alors que généralement ça arrive pendant le ChargementComptoir
    public static T CreateObjectWithComponent<T>(string pPrefab) where T : Component
    {
        // Loads the prefab from a Resources folder and instantiates it before checking; a clone
        // without T is destroyed, which GameObject.Destroy defers to the end of the frame, and
        // null is returned.
        GameObject lGo = GameObject.Instantiate(Resources.Load<GameObject>(pPrefab));
        T lComponent = lGo.GetComponent<T>();
        if (lComponent != null)
        {
            return lComponent;
        }
        else
        {
            GameObject.Destroy(lGo);
            return null;
        }
    }

    public static object CreateObjectWithInterface(string pPrefab, System.Type pType, out GameObject go)
    {
        // Returns null with go null when the prefab does not load; otherwise returns the first
        // component of the clone whose type passes IsAssignableFrom, and destroys a clone with no
        // match.
        GameObject lGo = Resources.Load<GameObject>(pPrefab);
        go = null;
        if (lGo != null)
        {
            go = GameObject.Instantiate(lGo);
            Component[] lTab = go.GetComponents<Component>();
            foreach (Component lComp in lTab)
            {
                if (IsAssignableFrom(lComp.GetType(), pType))
                {
                    return lComp;
                }
            }
            GameObject.Destroy(go);
        }
        return null;
    }

    public static bool IsAssignableFrom(System.Type extendType, System.Type baseType)
    {
        // Only the interfaces of extendType are checked, and only by Name, so interfaces with the
        // same name in different namespaces match and base classes are not considered.
        foreach (System.Type lType in extendType.GetInterfaces())
        {
            if (lType.Name == baseType.Name)
            {
                return true;
            }
        }
        return false;
    }

    public static Color Str2Color(string pColor)
    {
        // Round-trips through ASCII so every character the ASCII decoder cannot represent becomes
        // '?', then strips every '?', leaving ASCII text only.
        byte[] bytes = System.Text.Encoding.Default.GetBytes(pColor);
        pColor = System.Text.Encoding.ASCII.GetString(bytes).Replace("?", "");

        pColor = pColor.Replace("(", "").Replace(")", "");
        // Expects "r,g,b" or "r,g,b,a" with 0 to 255 components, optionally in parentheses;
        // int.TryParse accepts the spaces around each part, and a part that fails is logged and
        // left at 0.
        string[] lTabCol = pColor.Trim().Split(',');
        int r = 0;
        int g = 0;
        int b = 0;
        int a = 1;

        if (lTabCol.Length >= 3)
        { // Test if col have at leat the structure of a classic color
            if (!int.TryParse(lTabCol[0], out r))
            {
                Debug.LogError("The string «" + pColor + "» could not be parse. The parsing has fail at the first componount:\u00A0values[0] = «" + lTabCol[0] + "».");
            }
            if (!int.TryParse(lTabCol[1], out g))
            {
                Debug.LogError("The string «" + pColor + "» could not be parse. The parsing has fail at the first componount:\u00A0values[1] = «" + lTabCol[1] + "».");
            }
            if (!int.TryParse(lTabCol[2], out b))
            {
                Debug.LogError("The string «" + pColor + "» could not be parse. The parsing has fail at  the first componount:\u00A0values[2] = «" + lTabCol[2] + "».");
            }
        }
        // Alpha defaults to 255 without a fourth part, so "(255, 128, 0)" yields Color(1, 0.502,
        // 0, 1); fewer than three parts give opaque black.
        if (lTabCol.Length >= 4)
        {
            if (!int.TryParse(lTabCol[3], out a))
            {
                Debug.LogError("The string «" + pColor + "» could not be parse. The parsing has fail at the first componount:\u00A0values[2] = «" + lTabCol[2] + "».");
            }
        }
        else
        {
            a = 255;
        }
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    public static Vector2 Str2Vec2(string value)
    {
        // The implicit Vector4 conversion keeps x and y and drops z and w.
        return Str2Vec4(value);
    }

    public static Vector3 Str2Vec3(string value)
    {
        // The implicit Vector4 conversion keeps x, y and z and drops w.
        return Str2Vec4(value);
    }

    public static Vector4 Str2Vec4(string value)
    {
        // Null or empty input gives zero; otherwise up to four comma-separated parts are parsed,
        // and missing ones stay 0.
        if (string.IsNullOrEmpty(value))
        {
            return Vector4.zero;
        }
        else
        {
            float[] values = new float[4];
            string[] lTabStr = value.Replace("(", "").Replace(")", "").Split(',');
            // The retry lets a value like "1.5" parse under a culture whose decimal separator is a
            // comma; TryParse leaves 0 when both attempts fail.
            for (int i = 0; i < 4 && i < lTabStr.Length; i++)
            {
                // On tente d'abord de le transformer en valeur avec les réglages du puter
                if (!float.TryParse(lTabStr[i], out values[i]))
                {
                    // Sinon, on remplace les '.' par des ','
                    if (!float.TryParse(lTabStr[i].Replace(".", ","), out values[i]))
                    {
                        Debug.LogWarning(string.Format("Couldn't parse the {0}th value in Str2Vec for the string : \"{1}\". Replaced by 0.", i, value));
                    }
                }
            }
            return new Vector4(values[0], values[1], values[2], values[3]);
        }
    }

    public static string CreateTextFromJSONTable(SimpleJSON.JSONNode pNode)
    {
        string lStr = "";
        if (pNode != null)
        {
            // Joins each element's Value with newlines and trims the result; a null node gives an
            // empty string.
            for (int i = 0; i < pNode.Count; i++)
            {
                if (i != 0) lStr += "\n";
                lStr += pNode[i].Value;
            }
        }
        return lStr.Trim();
    }

    public static List<string> CreateListFromJSONTable(SimpleJSON.JSONNode pNode)
    {
        List<string> lList = new List<string>();
        if (pNode != null)
        {
            for (int i = 0; i < pNode.Count; i++)
            {
                // Skips elements that are blank after trimming but adds the others untrimmed.
                if (!string.IsNullOrEmpty(pNode[i].Value.Trim()))
                    lList.Add(pNode[i].Value);
            }
        }
        return lList;
    }

    public static int StrDurationToMinutes(string value)
    {
        int intDuration = 0;

        // A plain integer is taken as minutes; otherwise "1h30" gives 90, "2h" gives 120, "45min"
        // or "45m" gives 45 and "2jours" gives 2880. Anything else throws, and int.Parse throws on
        // leftover text such as "1h30m".
        if (!int.TryParse(value, out intDuration))
        {
            if (value.Contains("h"))
            {
                string[] durations = value.Split('h');
                intDuration = int.Parse(durations[0]) * 60;
                if (durations.Length >= 2 && !string.IsNullOrEmpty(durations[1]))
                {
                    intDuration += int.Parse(durations[1]);
                }
            }
            else
            {
                if (value.Contains("min") || value.Contains("m"))
                {
                    intDuration = int.Parse(value.Replace("min", "").Replace("m", ""));
                }
                else
                {
                    if (value.Contains("jour") || value.Contains("jours"))
                    {
                        intDuration = int.Parse(value.Replace("jours", "").Replace("jour", "")) * 1440;
                    }
                    else
                    {
                        throw new System.Exception("The key used for parsing isn't a duration key");
                    }
                }
            }
        }

        return intDuration;
    }

    public static string SecondDurationToString(float seconds)
    {
        // Floors to whole minutes: 5400 s gives "1h30" with minutes padded to two digits, 300 s
        // gives "5 min", and anything under 60 s gives "0 min".
        int minutes = Mathf.FloorToInt(seconds / 60);
        int hours = Mathf.FloorToInt(minutes / 60f);

        string strDuration = "";

        if (hours > 0)
        {
            strDuration = hours.ToString() + "h" + (minutes % 60).ToString("00");
        }
        else
        {
            strDuration = minutes.ToString() + " min";
        }

        return strDuration;
    }

    public static void FitRectTr(Image image, RectTransform rectWhereFit)
    {
        if (image.sprite == null)
        {
            return;
        }

        // Cover fit: first matches the target width, then, if the height falls short, matches the
        // height instead, so the image fills the rect on both axes at its aspect ratio. A 200x100
        // texture in a 300x300 rect gives 300x150, which is too short, so 600x300; integer
        // division truncates.
        int texWidth = image.sprite.texture.width;
        int texHeight = image.sprite.texture.height;

        int newWidth = (int)rectWhereFit.rect.width;
        int newHeight = (int)rectWhereFit.rect.height;

        int finalWidth = newWidth;

        int finalHeight = finalWidth * texHeight / texWidth;
        if (finalHeight < newHeight)
        {
            finalHeight = newHeight;
            finalWidth = finalHeight * texWidth / texHeight;
        }

        image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, finalWidth);
        image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, finalHeight);
    }

    public static void FitRectTr(RawImage image, RectTransform rectWhereFit)
    {
        if (image.texture == null)
        {
            return;
        }

        // Same cover fit as the Image overload, using the RawImage texture size.
        int texWidth = image.texture.width;
        int texHeight = image.texture.height;

        int newWidth = (int)rectWhereFit.rect.width;
        int newHeight = (int)rectWhereFit.rect.height;

        int finalWidth = newWidth;

        int finalHeight = finalWidth * texHeight / texWidth;
        if (finalHeight < newHeight)
        {
            finalHeight = newHeight;
            finalWidth = finalHeight * texWidth / texHeight;
        }

        image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, finalWidth);
        image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, finalHeight);
    }

    public static bool IsPointerOverUIObject(bool isOnUIMask = false)
    {
        // Raycasts at the mouse position through every raycaster of the current EventSystem; any
        // hit on layer 5 (Unity's UI layer) counts, or with isOnUIMask only hits whose Graphic
        // uses the UI/DefaultNoStencil shader or a shader whose name contains ShaderChart.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].gameObject.layer == 5) // UI layer
            {
                if (isOnUIMask)
                {
                    if (results[i].gameObject.GetComponent<Graphic>() != null && (results[i].gameObject.GetComponent<Graphic>().material.shader.name.Equals("UI/DefaultNoStencil")
                        || results[i].gameObject.GetComponent<Graphic>().material.shader.name.Contains("ShaderChart")))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            // Inside the loop, so it is only checked when the raycast hit something: a
            // CamRotatorModule reported by BaseApplication whose PointerIdUse is 0 also makes the
            // result true.
            CamRotatorModule lDragRot;
            if (BaseApplication.GetModule<CamRotatorModule>(out lDragRot) && lDragRot.PointerIdUse == 0)
            {
                return true;
            }
        }

        // After the mouse test, each active touch is tested with IsTouchOverUIObject.
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (IsTouchOverUIObject(Input.touches[i], isOnUIMask))
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsTouchOverUIObject(Touch t, bool isOnUIMask = false)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(t.position.x, t.position.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].gameObject.layer == 5) // UI layer
            {
                if (isOnUIMask)
                {
                    if (results[i].gameObject.GetComponent<Graphic>() != null && (results[i].gameObject.GetComponent<Graphic>().material.shader.name.Equals("UI/DefaultNoStencil")
                        || results[i].gameObject.GetComponent<Graphic>().material.shader.name.Contains("ShaderChart")))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            CamRotatorModule lDragRot;
            // Here the module counts only when its PointerIdUse equals this touch's fingerId, and
            // again only when the raycast hit something.
            if (BaseApplication.GetModule<CamRotatorModule>(out lDragRot) && t.fingerId == lDragRot.PointerIdUse)
            {
                return true;
            }
        }
        return false;
    }


    public static bool PositionIsOverUIObject(Vector2 pos, bool isOnUIMask = false)
    {
        // Same UI hit test for an arbitrary screen position, without the CamRotatorModule or touch
        // checks.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = pos;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].gameObject.layer == 5) // UI layer
            {
                if (isOnUIMask)
                {
                    if (results[i].gameObject.GetComponent<Graphic>() != null
                        && ((results[i].gameObject.GetComponent<Graphic>().material.shader.name.Equals("UI/DefaultNoStencil"))
                            || results[i].gameObject.GetComponent<Graphic>().material.shader.name.Contains("ShaderChart")))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static string UpperFirstLetter(string pStr)
    {
        // pStr must hold at least one character; "hello" becomes "Hello".
        return char.ToUpper(pStr[0]) + pStr.Substring(1);
    }

    public static void DisableMaskEffect(RectTransform pRT, bool disableOnChildren = true)
    {
        // One material is created per call and shared by this node's Image, Text and RawImage;
        // each recursive call creates its own, and the recursion always passes the default true,
        // so the whole subtree is covered.
        Material lMat = new Material(Shader.Find("UI/DefaultNoStencil"));

        Image lImg = pRT.GetComponent<Image>();

        if (lImg != null)
        {
            lImg.material = lMat;
        }

        Text lTxt = pRT.GetComponent<Text>();
        if (lTxt != null)
        {
            lTxt.material = lMat;
        }
        RawImage lRawImg = pRT.GetComponent<RawImage>();
        if (lRawImg != null)
        {
            lRawImg.material = lMat;
        }

        if (disableOnChildren)
        {
            for (int i = 0; i < pRT.childCount; i++)
            {
                DisableMaskEffect(pRT.GetChild(i) as RectTransform);
            }
        }
    }

    public static SimpleJSON.JSONArray ListVec2ToJSONArray(List<Vector2> values)
    {
        SimpleJSON.JSONArray ret = new SimpleJSON.JSONArray();

        // Each Vector2 becomes a two-element array, so [(1, 2), (3, 4)] becomes [[1,2],[3,4]].
        for (int i = 0; i < values.Count; i++)
        {
            ret[i] = new SimpleJSON.JSONArray();
            ret[i][0] = new SimpleJSON.JSONNumber(values[i].x);
            ret[i][1] = new SimpleJSON.JSONNumber(values[i].y);
        }

        return ret;
    }

    public static SimpleJSON.JSONNode ListIntToJSONArray(List<int> values)
    {
        SimpleJSON.JSONArray ret = new SimpleJSON.JSONArray();

        for (int i = 0; i < values.Count; i++)
        {
            // Each int goes through SimpleJSON's implicit conversion to a number node.
            ret[i] = values[i];
        }

        return ret;
    }

    public static string SecondsToDisplay(int seconds)
    {
        string str = "";

        // Below 60 s shows seconds, below an hour minutes and seconds, otherwise hours and
        // minutes: 45 gives "45sec", 125 gives "2min 5sec", 3725 gives "1h 2min".
        if (seconds < 60)
        {
            str = seconds.ToString() + "sec";
        }
        else
        {
            int minutes = seconds / 60;
            if (minutes < 60)
            {
                str = minutes.ToString() + "min " + (seconds % 60).ToString() + "sec";
            }
            else
            {
                str = (minutes / 60).ToString() + "h " + (minutes % 60).ToString() + "min";
            }
        }
        return str;
    }

    public static string SecondsToDisplayMinutes(int seconds)
    {
        string str = "";

        // Anything under a minute, zero included, shows "1min"; 125 gives "2min" and 3725 gives
        // "1h02".
        if (seconds < 60)
        {
            str = "1min";

        }
        else
        {
            int minutes = seconds / 60;
            if (minutes < 60)
            {
                str = minutes.ToString() + "min";
            }
            else
            {
                int hours = minutes / 60;
                str = hours.ToString() + "h" + (minutes % 60).ToString("00");
            }
        }
        return str;
    }

    public static string MetersToDisplay(int meters)
    {
        string str = "";
        if (meters < 1000)
        {
            str = meters.ToString() + "m";
        }
        else
        {
            // 1500 gives "1.50 km"; ToString uses the current culture, so the separator may be a
            // comma.
            str = (meters / 1000f).ToString("0.00") + " km";
        }

        return str;
    }

    /// <summary>
    /// Decodes an encoded polyline into a list of coordinates.
    /// This function returns null if the param is null or empty
    /// </summary>
    /// <param name="encodedPoints">The string from the Google Direction API that need decoding</param>
    /// <returns></returns>
    public static List<GPSCoords> DecodePolylinePoints(string encodedPoints)
    {
        if (string.IsNullOrEmpty(encodedPoints))
        {
            // Not logging a warning because it might be legit to have no encodedPoints (like for MoveToDirect)
            return null;
        }

        List<GPSCoords> poly = new List<GPSCoords>();
        char[] polylinechars = encodedPoints.ToCharArray();
        int index = 0;

        int currentLat = 0;
        int currentLng = 0;
        int next5bits;
        int sum;
        int shifter;

        try
        {
            // Each character minus 63 gives 6 bits: the low 5 carry data, least significant chunk
            // first, and the value 32 marks that another chunk follows. Latitude and longitude are
            // deltas added to running totals.
            while (index < polylinechars.Length)
            {
                // calculate next latitude
                sum = 0;
                shifter = 0;
                do
                {
                    next5bits = (int)polylinechars[index++] - 63;
                    sum |= (next5bits & 31) << shifter;
                    shifter += 5;
                } while (next5bits >= 32 && index < polylinechars.Length);

                // Stops when the latitude used the last character, so no point is added without a
                // longitude.
                if (index >= polylinechars.Length)
                    break;

                // An odd sum encodes a negative value: '@' (1) decodes to ~0 = -1 and 'A' (2) to
                // +1, so "@A" yields one point at latitude -0.00001, longitude 0.00001.
                currentLat += (sum & 1) == 1 ? ~(sum >> 1) : sum >> 1;

                //calculate next longitude
                sum = 0;
                shifter = 0;
                do
                {
                    next5bits = (int)polylinechars[index++] - 63;
                    sum |= (next5bits & 31) << shifter;
                    shifter += 5;
                } while (next5bits >= 32 && index < polylinechars.Length);

                // Stops when the input ends partway through a longitude.
                if (index >= polylinechars.Length && next5bits >= 32)
                    break;

                currentLng += (sum & 1) == 1 ? ~(sum >> 1) : sum >> 1;

                Vector2 p = Vector2.zero;
                p.x = (float)(Convert.ToDouble(currentLat) / 100000.0);
                p.y = (float)(Convert.ToDouble(currentLng) / 100000.0);
                // GPSCoords receives longitude first, then latitude.
                poly.Add(new GPSCoords(p.y, p.x));
            }
        }
        catch (Exception e)
        {
            // On any exception, the points decoded so far are still returned.
            Debug.LogError("Fail to decode polyline : " + e.Message);
        }

        return poly;
    }
}
