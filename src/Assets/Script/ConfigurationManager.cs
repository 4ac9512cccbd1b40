/*
 * Loads settings from two files in streaming assets and serves them through static getters. The
 * key=value terrainData.txt is parsed once, when the single instance is built, into static path
 * and level-of-detail properties. The JSON config is parsed into an object held by that instance,
 * which GetInstance creates on first use. Getters read keys through GetValue and ContainsKey and
 * turn nodes into strings, numbers, vectors, coordinates or lists; many return a fixed default
 * when a key is absent. ChangeConfiguration rereads only the JSON file and clears the cached
 * camera limits, so GetCamLimit rebuilds them; the terrain properties are not reread.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class ConfigurationManager
{
    #region Singleton

    /// <summary>
    /// Lazily created by GetInstance; every static getter that goes through GetValue, ContainsKey
    /// or GetModuleActivation reaches the config through it.
    /// </summary>
    private static ConfigurationManager mInstance;

    /// <summary>
    /// Path of the JSON file that ReadConfig parses; ChangeConfiguration can replace it.
    /// </summary>
    private string JsonPath;

    /// <summary>
    /// Terrain data is read before the JSON config; both reads happen once, at construction.
    /// </summary>
    private ConfigurationManager()
    {
        JsonPath = Path.Combine(Application.streamingAssetsPath, "config/config.json");
        ReadTerrainData();
        ReadConfig();
    }

    /// <summary>
    /// Creates the instance on first call, and that call runs both file reads.
    /// </summary>
    private static ConfigurationManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new ConfigurationManager();
        }
        return mInstance;
    }

    /// <summary>
    /// A null or empty path falls back to the default config.json. If no instance exists yet, the
    /// GetInstance call first builds one from the default file, and then the new path is read.
    /// </summary>
    public static void ChangeConfiguration(string configPath)
    {
        GetInstance().JsonPath = configPath;
        if (string.IsNullOrEmpty(configPath))
        {
            GetInstance().JsonPath = Path.Combine(Application.streamingAssetsPath, "config/config.json");
        }

        // Emptying the cache makes the next GetCamLimit call convert cam_limit again from the
        // newly read config.
        camLimits.Clear();

        // ReadConfig has no catch, so a missing or malformed file throws to the caller, and the
        // new JsonPath stays set.
        GetInstance().ReadConfig();
    }
    #endregion

    #region Differents modules configuration
    #region Terrain files
    /// <summary>
    /// The terrain properties below are set only by ReadTerrainData; a key missing from the file
    /// leaves its property null, or 0 for the two numbers.
    /// </summary>
    public static string mntDataPath
    {
        get;
        private set;
    }

    public static string rgbDataPath
    {
        get;
        private set;
    }

    public static string tagDataPath
    {
        get;
        private set;
    }

    public static string mntNodataFilePath
    {
        get;
        private set;
    }

    public static string rgbNodataFilePath
    {
        get;
        private set;
    }

    public static string minmaxfilepath
    {
        get;
        private set;
    }

    public static string boundariesFilePath
    {
        get;
        private set;
    }

    /// <summary>
    /// Set from the "detail" key; 120 when the value is not an integer, 0 when the key is absent.
    /// </summary>
    public static float maxTileNbrToLoadPerFrame
    {
        get;
        private set;
    }

    /// <summary>
    /// Set from the "finest_LOD_range[1-4]" key and clamped to 1..4; 2 when the value cannot be
    /// parsed.
    /// </summary>
    public static float rangeForFinestLOD
    {
        get;
        private set;
    }
    #endregion

    /// <summary>
    /// These five paths are reset to "" before parsing, so an absent key gives an empty string
    /// instead of null.
    /// </summary>
    public static string forestFilePath
    {
        get;
        private set;
    }

    public static string forestConfigPath
    {
        get;
        private set;
    }

    public static string waterFilePath
    {
        get;
        private set;
    }

    public static string waterConfigPath
    {
        get;
        private set;
    }

    public static string dataFilePath
    {
        get;
        private set;
    }
    #endregion
    /// <summary>
    /// Cache for GetCamLimit; each inner list is one closed outline of world-space points.
    /// </summary>
    private static List<List<Vector3>> camLimits = new List<List<Vector3>>();

    /// <summary>
    /// Parses terrainData.txt line by line into the static terrain properties; unknown keys are
    /// ignored.
    /// </summary>
    private void ReadTerrainData()
    {
        forestFilePath = "";
        forestConfigPath = "";
        waterFilePath = "";
        waterConfigPath = "";
        dataFilePath = "";

        // Always read from the fixed streaming-assets location, unlike the JSON file, whose path
        // can change.
        string terrainDataFilePath = Path.Combine(Application.streamingAssetsPath, "config/terrainData.txt");

        try
        {
            // Debug.Break only pauses the editor; execution goes on, the StreamReader below
            // throws, and the catch logs the failure.
            if (!File.Exists(terrainDataFilePath))
            {
                Debug.LogError("No terrainData.txt defined ! ");
                Debug.Break();
            }

            using (StreamReader sr = new StreamReader(terrainDataFilePath))
            {
                // Splitting on '\n' leaves a trailing '\r' on Windows line endings; the Trim calls
                // below remove it.
                string[] lines = sr.ReadToEnd().Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];

                    // Only a '#' in the very first column marks a comment, because this test runs
                    // before trimming.
                    if (line.Length == 0 || line [0] == '#')
                    {
                        continue;
                    }

                    // A value that itself contains '=' yields more than two parts and is reported
                    // as a syntax error.
                    string[] kv = lines[i].Trim().Split('=');

                    if (kv.Length == 2)
                    {
                        switch (kv[0].Trim())
                        {
                            case "mnt_data_path":
                                // GetFullPath resolves relative values against the process's
                                // current directory. It rejects an empty string, and that
                                // exception is caught by the outer catch, which ends parsing of
                                // every later line.
                                mntDataPath = Path.GetFullPath(kv[1].Trim());
                                break;
                            case "rgb_data_path":
                                rgbDataPath = Path.GetFullPath(kv[1].Trim());
                                break;
                            case "tag_data_path":
                                tagDataPath = Path.GetFullPath(kv[1].Trim());
                                break;
                            case "mnt_nodata_file_path":
                                mntNodataFilePath = Path.GetFullPath(kv[1].Trim());
                                break;
                            case "rgb_nodata_file_path":
                                rgbNodataFilePath = Path.GetFullPath(kv[1].Trim());
                                break;
                            case "minmax_file_path":
                                minmaxfilepath = Path.GetFullPath(kv[1].Trim());
                                break;
                            case "boundaries_file_path":
                                // An empty boundaries value is skipped here, so it does not throw
                                // out of GetFullPath and abort the rest of the file.
                                if (string.IsNullOrEmpty(kv[1].Trim()))
                                    break;
                                boundariesFilePath = Path.GetFullPath(kv[1].Trim());
                                break;
                            case "forestFilePath":
                                forestFilePath = Path.GetFullPath(kv[1].Trim());
                                break;
                            case "forestConfigPath":
                                forestConfigPath = Path.GetFullPath(kv[1].Trim());
                                break;
                            case "waterFilePath":
                                waterFilePath = Path.GetFullPath(kv[1].Trim());
                                break;
                            case "waterConfigPath":
                                waterConfigPath = Path.GetFullPath(kv[1].Trim());
                                break;
                            case "dataFilePath":
                                dataFilePath = Path.GetFullPath(kv[1].Trim());
                                break;

                            case "detail":
                                {
                                    int val;

                                    // The key must hold a whole number; for example "80" gives 80,
                                    // while "80.5" fails and falls back to 120.
                                    if (int.TryParse(kv[1].Trim(), out val))
                                    {
                                        maxTileNbrToLoadPerFrame = val;
                                    }
                                    else
                                    {
                                        Debug.LogError(terrainDataFilePath + ": 'detail' field could not be parsed");
                                        maxTileNbrToLoadPerFrame = 120;
                                    }
                                }
                                break;

                            case "finest_LOD_range[1-4]":
                                {
                                    float val;

                                    if (float.TryParse(kv[1].Trim(), out val))
                                    {
                                        // For example 6 becomes 4 and 0.5 becomes 1. The value is
                                        // parsed with the current culture.
                                        rangeForFinestLOD = Mathf.Clamp(val, 1, 4);
                                    }
                                    else
                                    {
                                        Debug.LogError(terrainDataFilePath + ": 'finest_LOD_range' field could not be parsed, leaving default value (2)");
                                        rangeForFinestLOD = 2;
                                    }
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Lines that trim to nothing, such as a lone "\r", are skipped silently;
                        // any other line without exactly one '=' is logged.
                        if (!string.IsNullOrEmpty(lines[i].Trim()))
                        {
                            Debug.LogError("Syntax error in " + terrainDataFilePath + ": " + lines[i]);
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Any failure stops the parse, and every property set before the failing line keeps
            // its value.
            Debug.LogError(terrainDataFilePath + " could not be read:");
            Debug.LogError(e.Message);
        }
    }

    #region Singleton

    /// <summary>
    /// Root object of the parsed JSON; every getter looks up keys in it.
    /// </summary>
    private JSONObject config;

    private void ReadConfig()
    {
        string aJsonString = File.ReadAllText(JsonPath);
        config = JSON.Parse(aJsonString).AsObject;
    }
    #endregion

    /// <summary>
    /// The key is built from the language code; "en", for example, reads the array "data_urls_en".
    /// Each element's string value becomes one URL, in array order.
    /// </summary>
    public static List<string> GetDataUrl(string language)
    {
        List<string> resList = new List<string>();
        JSONNode jsonData = GetValue("data_urls_" + language);
        for (int i = 0; i < jsonData.Count; i++)
        {
            resList.Add(jsonData[i].Value);
        }

        return resList;
    }

    /// <summary>
    /// Reads the config field of mInstance directly instead of going through GetValue.
    /// </summary>
    public static List<string> GetOpenCloseUrl()
    {
        List<string> resList = new List<string>();
        JSONNode jsonData = mInstance.config["openclose_urls"];
        for (int i = 0; i < jsonData.Count; i++)
        {
            resList.Add(jsonData[i].Value);
        }

        return resList;
    }

    /// <summary>
    /// Reads the "languages" array; when the key is absent the list is just "fr".
    /// </summary>
    public static List<string> GetLanguages()
    {
        List<string> resList = new List<string>();
        JSONNode jsonData = GetValue("languages");
        if (jsonData != null)
        {
            for (int i = 0; i < jsonData.Count; i++)
            {
                resList.Add((string)jsonData[i]);
            }
        }
        else
        {
            resList.Add("fr");
        }
        return resList;
    }

    /// <summary>
    /// The parsed components are cast to int, which truncates; 1920.7 becomes 1920.
    /// </summary>
    public static Vector2Int GetScreenResolution()
    {
        Vector2 vec2 = Utils.Str2Vec2(GetValue("screenResolution"));
        return new Vector2Int((int)vec2.x, (int)vec2.y);
    }

    public static bool GetAudioConfig()
    {
        return GetValue("audio").AsBool;
    }

    /// <summary>
    /// The configured distance is scaled into world units; povDistance 100 with a coordinate-system
    /// Scale of 0.5 gives 50.
    /// </summary>
    public static float GetPOVDist()
    {
        return GetValue("povDistance").AsFloat * BaseApplication.GetInstance().CoordSystem.Scale;
    }

    /// <summary>
    /// A rotation that parses to all zeros is treated like an absent key, so (0,0,0) can never be
    /// configured and becomes (30,0,0).
    /// </summary>
    public static Vector3 GetInitialRotation()
    {
        Vector3 res = Vector3.zero;
        if (ContainsKey("camRotation"))
        {
            res = Utils.Str2Vec3(GetValue("camRotation"));
        }
        if (res == Vector3.zero)
        {
            res = new Vector3(30, 0, 0);
        }
        return res;
    }

    public static float GetFarPlane()
    {
        // Commas are turned into dots before an invariant-culture parse, so both "1,5" and "1.5"
        // give 1.5.
        return float.Parse(GetValue("farPlane").Value.Replace(",", "."), CultureInfo.InvariantCulture);
    }

    public static float GetNearPlane()
    {
        return float.Parse(GetValue("nearPlane").Value.Replace(",", "."), CultureInfo.InvariantCulture);
    }

    #region snow

    /// <summary>
    /// Returns null, so the caller keeps the shader default, in three cases: the key is absent, its
    /// value is null, or the value does not parse. The two snow getters below follow the same
    /// rules.
    /// </summary>
    public static float? GetSnowGradientLength()
    {
        JSONNode snowGradientLengthNode = GetValue("snowGradientLength");

        if (snowGradientLengthNode == null)
        {
            return null;
        }

        if (snowGradientLengthNode.Value == null)
        {
            Debug.LogError("snowGradientLength node in config.json has a null Value => using shader default value...");
            return null;
        }

        // Commas are replaced before parsing, so a comma never reaches the parser as a thousands
        // separator; "0,25" parses as 0.25.
        if (float.TryParse(snowGradientLengthNode.Value.Replace(",", "."), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float tResVal))
        {
            return tResVal;
        }
        else
        {
            Debug.LogError("fields snowGradientLength in config.json was not successfully parsed => using shader default value...");
            return null;
        }
    }

    public static float? GetSnowHeightThreshold()
    {
        JSONNode snowHeightThresholdNode = GetValue("snowHeightThreshold");

        if (snowHeightThresholdNode == null)
        {
            return null;
        }

        if (snowHeightThresholdNode.Value == null)
        {
            Debug.LogError("snowHeightThreshold node in config.json has a null Value => using shader default value...");
            return null;
        }

        if (float.TryParse(snowHeightThresholdNode.Value.Replace(",", "."), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float tResVal))
        {
            return tResVal;
        }
        else
        {
            Debug.LogError("fields snowHeightThreshold in config.json was not successfully parsed => using shader default value...");
            return null;
        }
    }

    public static float? GetSnowDarkness()
    {
        JSONNode snowDarknessNode = GetValue("snowDarkness");

        if (snowDarknessNode == null)
        {
            return null;
        }

        if (snowDarknessNode.Value == null)
        {
            Debug.LogError("snowDarkness node in config.json has a null Value => using shader default value...");
            return null;
        }

        if (float.TryParse(snowDarknessNode.Value.Replace(",", "."), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float tResVal))
        {
            return tResVal;
        }
        else
        {
            Debug.LogError("fields snowDarkness in config.json was not successfully parsed => using shader default value...");
            return null;
        }
    }

    #endregion

    public static float GetMinAltAboveTerrain()
    {
        return GetValue("minAltitudeAboveTerrain").AsFloat;
    }

    public static float GetMaxAltAboveTerrain()
    {
        return GetValue("maxAltitudeAboveTerrain").AsFloat;
    }

    /// <summary>
    /// Reads the first two elements of the "offset" array as x and y.
    /// </summary>
    public static Vector2 GetTerrainOffset()
    {
        JSONNode coords = GetValue("offset");
        return new Vector2(coords[0].AsFloat, coords[1].AsFloat);
    }

    /// <summary>
    /// Needs at least four elements and ignores any beyond them; otherwise it returns a square from
    /// -500 to 500 on both axes.
    /// </summary>
    internal static Vector4 GetTerrainLimits()
    {
        JSONNode limitsNode = GetValue("terrain_limits");
        if(limitsNode != null && limitsNode.Count >= 4)
        {
            return new Vector4(limitsNode[0].AsFloat, limitsNode[1].AsFloat, limitsNode[2].AsFloat, limitsNode[3].AsFloat);
        }
        return new Vector4(-500.0f, -500.0f, 500.0f, 500.0f);
    }

    /// <summary>
    /// Converts cam_limit only while the cache is empty. An empty array in the config therefore
    /// leaves the cache empty, and it is converted again on every call.
    /// </summary>
    public static List<List<Vector3>> GetCamLimit()
    {
        if (camLimits.Count == 0)
        {
            try
            {
                // Any exception, such as an absent key or a conversion failure, sends control to
                // the default below.
                camLimits = ConvertAllPoint(GetValue("cam_limit"));
            }
            catch
            {
                // Set default terrain limits
                List<Vector3> limitPoints = new List<Vector3>();
                // Five points make a closed square from -5000 to 5000 at height 0; the last point
                // repeats the first so the outline is closed.
                limitPoints.Add(new Vector3(-5000.0f, 0.0f, -5000.0f));
                limitPoints.Add(new Vector3( 5000.0f, 0.0f, -5000.0f));
                limitPoints.Add(new Vector3( 5000.0f, 0.0f,  5000.0f));
                limitPoints.Add(new Vector3(-5000.0f, 0.0f,  5000.0f));
                limitPoints.Add(new Vector3(-5000.0f, 0.0f, -5000.0f));
                camLimits = new List<List<Vector3>> { limitPoints };
                Debug.LogError("Default cam limits used");
            }
        }
        return camLimits;
    }

    public static string GetOfficeMail()
    {
        return (string)GetValue("office_mail");
    }

    // Réglage du service Instant System (IS_prod_url, IS_preprod_url, IS_prod_key, IS_preprod_key), sinon sa valeur par défaut
    public static string GetInstantSystem(string key, string defaultValue)
    {
        // Returns the configured string, or the caller's default when the key is absent.
        JSONNode value = GetValue(key);
        return value != null ? value.Value : defaultValue;
    }

    /// <summary>
    /// Returns a fixed host when smtp_host is absent.
    /// </summary>
    public static string GetSmtpHost()
    {
        JSONNode host = GetValue("smtp_host");
        return host != null ? host.Value : "smtp.ionos.fr";
    }

    /// <summary>
    /// Returns 587 when smtp_port is absent.
    /// </summary>
    public static int GetSmtpPort()
    {
        JSONNode port = GetValue("smtp_port");
        return port != null ? port.AsInt : 587;
    }

    /// <summary>
    /// Copies each element's string value of the array into the result, in order.
    /// </summary>
    public static string[] GetDrarimexLandmarks()
    {
        JSONNode terr = GetValue("drarimex_landmarks");

        string[] lRes = new string[terr.Count];
        for (int i = 0; i < terr.Count; i++)
        {
            lRes[i] = terr[i].Value;
        }
        return lRes;
    }


    public static string[] GetSnowMenuIds()
    {
        JSONNode snowMenuNode = GetValue("snow_menus");
        if(snowMenuNode != null)
        {
            string[] lRes = new string[snowMenuNode.Count];
            for (int i = 0; i < snowMenuNode.Count; i++)
            {
                lRes[i] = snowMenuNode[i].Value;
            }
            return lRes;
        }
        // An absent key gives an empty array, not null.
        return new string[0];
    }

    // Hôte du service météo (OpenWeatherMap par défaut)
    public static string GetWeatherUrl()
    {
        JSONNode url = GetValue("weather_url");
        return url != null ? url.Value : "api.openweathermap.org";
    }

    // Service OpenRouteService (isochrones et itinéraires) et sa clé
    public static string GetOrsUrl()
    {
        JSONNode url = GetValue("ors_url");
        return url != null ? url.Value : "https://api.openrouteservice.org";
    }

    public static string GetOrsKey()
    {
        return (string)GetValue("ors_key");
    }

    /// <summary>
    /// Returns (0,0) when the key is absent; otherwise the first two array elements, read as
    /// floats.
    /// </summary>
    public static GPSCoords GetWGSWeather()
    {
        JSONNode config = GetValue("coordWeatherWGS");
        if(config == null)
        {
            return new GPSCoords(0, 0);
        }
        JSONArray arr = config.AsArray;
        return new GPSCoords(arr[0].AsFloat, arr[1].AsFloat);
    }

    // tab coord
    public static GPSCoords TabCoord
    {
        // Unlike GetWGSWeather, the elements are read with AsInt, so any fractional part is
        // dropped; (0,0) when the key is absent.
        get
        {
            JSONNode coords = GetValue("coord");
            if (coords == null)
            {
                return new GPSCoords(0, 0);
            }
            JSONArray arr = coords.AsArray;
            return new GPSCoords(arr[0].AsInt, arr[1].AsInt);
        }
    }

    // default coord for journal and SM (zoom diff on list entry selection)
    public static bool IsoCoord(out GPSCoords result)
    {
        // Try pattern: returns false and a default GPSCoords when "iso_coord" is absent. Otherwise
        // it returns true, with both elements read as integers.
        JSONNode isocoords = GetValue("iso_coord");
        if (isocoords == null)
        {
            result = new GPSCoords();
            return false;
        }
        
        JSONArray arr = isocoords.AsArray;
        result = new GPSCoords(arr[0].AsInt, arr[1].AsInt);
        return true;
    }

    // For Mobility Tab, where to we go when back from POV (json only)
    public static bool DefaultCenterForJourneyCoord(out GPSCoords result)
    {
        // Same try pattern as IsoCoord, for "centerForJourney_coord".
        JSONNode coords = GetValue("centerForJourney_coord");
        if (coords == null)
        {
            result = new GPSCoords();
            return false;
        }
        JSONArray arr = coords.AsArray;
        result = new GPSCoords(arr[0].AsInt, arr[1].AsInt);
        return true;
    }

    public static float Timeout
    {
        get
        {
            JSONNode timeout = GetValue("timeout");
            if (timeout == null)
            {
                // Used when "timeout" is absent; the value is returned as is, with no unit
                // conversion.
                return 15;
            }
            return timeout.AsFloat;
        }
    }

    public static string GetTerrainFormat()
    {
        return GetValue("terrain_format");
    }

    /// <summary>
    /// Returns true only when a current-user registry value reads exactly "1".
    /// </summary>
    public static bool IsDemoMachine()
    {
        bool lIsDemo = false;
        
        Microsoft.Win32.RegistryKey lRegistryKey = Microsoft.Win32.Registry.CurrentUser;
        try
        {
            // OpenSubKey returns null when the key is missing. The next line then throws, and the
            // empty catch turns that into false. Other registry failures also end as false.
            Microsoft.Win32.RegistryKey lKey = lRegistryKey.OpenSubKey(@"Software\Evlarel\Pritetro", false);
            lIsDemo = lKey.GetValue("IsDemo").ToString() == "1";
            lKey.Close();
        }
        catch
        {
           
        }
        finally
        {
            // Closes the root key on every path; the subkey is closed only when reading succeeds.
            lRegistryKey?.Close();
        }

        return lIsDemo;
    }

    /// <summary>
    /// Expects at least five ';'-separated fields in "Mobility_Here". The fourth field is split on
    /// ',' into a point array, and the fifth is parsed as a Vector2.
    /// </summary>
    public static SearchAdressInfo GetMobilityHere()
    {
        SearchAdressInfo tMobilityHere = null;
        try
        {
            string[] tabHere = ((string)GetValue("Mobility_Here")).Split(';');
            string title = tabHere[0];
            string adress = tabHere[1];
            string cp = tabHere[2];
            string[] coordPoint = tabHere[3].Split(',');
            Vector2 coords = Utils.Str2Vec2(tabHere[4]);
            tMobilityHere = new SearchAdressInfo(title, adress, cp, coordPoint, coords, "ADDRESS");
        }
        catch
        {
            // An absent key, fewer than five fields, or a failed parse all give null.
            tMobilityHere = null;
        }

        return tMobilityHere;
    }

    /// <summary>
    /// Returns null for an absent key, which is why callers compare the result with null before
    /// use.
    /// </summary>
    private static JSONNode GetValue(string key)
    {
        if (ContainsKey(key))
        {
            return GetInstance().config[key];
        }

        return null;
    }

    /// <summary>
    /// Returns a fixed template name when "template" is absent.
    /// </summary>
    public static string GetTemplate()
    {
        JSONNode template = GetValue("template");
        if (template != null)
        {
            return template.Value;
        }
        return "Jalrobex"; // defaut value
    }

    /// <summary>
    /// Returns "base" when "theme" is absent.
    /// </summary>
    public static string GetTheme()
    {
        JSONNode theme = GetValue("theme");
        if (theme != null)
        {
            return theme.Value;
        }
        return "base"; // defaut value
    }
    
    /// <summary>
    /// Relies on SimpleJSON reporting a missing key as equal to null; calling it also creates the
    /// instance.
    /// </summary>
    public static bool ContainsKey(string key)
    {
        return GetInstance().config[key] != null;
    }

    /// <summary>
    /// Reads the key as a bool; when the key is absent, modules count as enabled unless the caller
    /// passes false.
    /// </summary>
    public static bool GetModuleActivation(string key, bool defaultValueReturned = true)
    {
        if (ContainsKey(key))
        {
            return GetInstance().config[key].AsBool;
        }
        return defaultValueReturned;
    }

    /// <summary>
    /// Both start dates are "day/month" strings placed in the current year.
    /// </summary>
    public static SeasonEnum GetSaison()
    {
        System.DateTime now = System.DateTime.Now;

        // The split puts the day at index 0 and the month at index 1, so "15/06" gives 15 June.
        string[] tmp = GetValue("hiver_startdate").Value.Split('/');
        System.DateTime lhiver_startdate = new System.DateTime(now.Year, int.Parse(tmp[1]), int.Parse(tmp[0]));

        tmp = GetValue("ete_startdate").Value.Split('/');
        System.DateTime lete_startdate = new System.DateTime(now.Year, int.Parse(tmp[1]), int.Parse(tmp[0]));

        // With summer starting 15/06 and winter 01/12, a date in August gives SUMMER and one in
        // January gives WINTER. If winter starts earlier in the year than summer, this test is
        // never true and every date gives WINTER.
        return now >= lete_startdate && now < lhiver_startdate ? SeasonEnum.SUMMER : SeasonEnum.WINTER;
    }

    #region singleton

    /// <summary>
    /// Each element of the node is one outline, and each outline is converted on its own by
    /// ConvertPoint.
    /// </summary>
    protected static List<List<Vector3>> ConvertAllPoint(JSONNode lCoordNode)
    {
        List<List<Vector3>> lRes = new List<List<Vector3>>();
        for (int i = 0; i < lCoordNode.Count; i++)
        {
            lRes.Add(ConvertPoint(lCoordNode[i]));
        }
        return lRes;
    }

    /// <summary>
    /// Each point is a two-element array that becomes a GPSCoords; the coordinate system then maps
    /// the whole set to world space.
    /// </summary>
    protected static List<Vector3> ConvertPoint(JSONNode lCoordNode)
    {
        ICoordinatesSystem lCS = BaseApplication.GetInstance().CoordSystem;

        GPSCoords[] lTab = new GPSCoords[lCoordNode.Count];
        for (int i = 0; i < lCoordNode.Count; i++)
        {
            lTab[i] = new GPSCoords(lCoordNode[i][0].AsFloat, lCoordNode[i][1].AsFloat);
        }
        
        // The world points keep the order of the JSON points.
        return lCS.GPSToWorld(lTab).ToList();
    }
    #endregion

    /// <returns> true if you want to be able to use the journal cumulative height computation; false otherwise </returns>
    public static bool GetUseCumulativeHeight()
    {
        JSONNode jOnline = GetValue("use_cumulative_height");

        // An absent key disables cumulative height.
        if (jOnline == null)
            return false;

        return jOnline.AsBool;
    }
}
