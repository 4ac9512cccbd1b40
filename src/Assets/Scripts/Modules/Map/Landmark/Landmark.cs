/*
 * Holds one map label's data, parsed from a JSON node by LoadFromJson, together with its neighbour
 * graph. Neighbour distances are first kept by id in mNeighboursDistance, filled either from the
 * node's neighbours object or by SetNeighboursDistance. SetNeighbours must then run once every
 * landmark exists, turning those ids into the Neighbours array. LandmarkModule reads that array
 * each frame to hide a label that has a visible neighbour of equal or higher importance close by.
 * ToJSon writes the same fields back out as a JSON string.
 */
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Pairs a resolved neighbouring landmark with its distance from the landmark that owns the pair.
/// </summary>
public struct NeighboursStruct {
    public Landmark landmark;
    public float distance;
    public NeighboursStruct(Landmark pLandmark, float pDistance) {
        landmark = pLandmark;
        distance = pDistance;
    }
}

public class Landmark {
    #region Const
    private const string cIdTag = "id";
    private const string cNameTag = "name";
    private const string cTypeTag = "type";
    private const string cAlwaysVisible = "alwaysVisible";
    private const string cImportanceTag = "importance";
    private const string cCoordsTag = "coords";
    private const string cNeighbours = "neighbours";
    private const string cTextureCoord = "textureCoords";
    #endregion

    public string id;
    public int importance;
    public bool alwaysVisible;
    public string landmarkName;
    public GPSCoords gpsPos;
    public Vector3 worldPos;
    public int pixelIndex;
    /// <summary>
    /// Fade value that LandmarkModule raises or lowers by the frame time and clamps to -0.2..1;
    /// LandmarksGroup writes it into its colour texture.
    /// </summary>
    public float alpha;
    public Vector4 textureCoords;
    public string type;
    /// <summary>
    /// Starts true, so a landmark counts as visible to its neighbours until LandmarkModule first
    /// evaluates it.
    /// </summary>
    public bool isVisible = true;

    public NeighboursStruct[] Neighbours;
    /// <summary>
    /// Neighbour distances keyed by landmark id, held until SetNeighbours resolves the ids to
    /// objects.
    /// </summary>
    private Dictionary<string, float> mNeighboursDistance = new Dictionary<string, float>();

    public static Landmark LoadFromJson(JSONNode pNode, float pScale) {
        GPSCoords coords = new GPSCoords(pNode[cCoordsTag][0].AsFloat, 0, pNode[cCoordsTag][1].AsFloat);
        Landmark landmark = new Landmark();
        landmark.importance = pNode[cImportanceTag].AsInt;
        landmark.alwaysVisible = pNode[cAlwaysVisible].AsInt == 1;
        landmark.landmarkName = pNode[cNameTag];
        landmark.gpsPos = coords;
        landmark.id = pNode[cIdTag].Value;
        landmark.type = "default";
        // type stays "default" unless the node carries a type entry.
        if(pNode[cTypeTag] != null)
        {
            landmark.type = pNode[cTypeTag].Value;
        }


        landmark.textureCoords = Utils.Str2Vec4(pNode[cTextureCoord].Value);

        landmark.mNeighboursDistance = new Dictionary<string, float>();
        JSONNode neighboursNode = pNode[cNeighbours];
        if (neighboursNode != null)
        {
            for (int i = 0; i < neighboursNode.Count; ++i)
            {
                // Each key of the neighbours object is a neighbour id and its value is a distance
                // multiplied by pScale; for example, 120 with a scale of 0.5 is stored as 60.
                landmark.mNeighboursDistance.Add(neighboursNode[i].Key, neighboursNode[i].AsFloat * pScale);
            }
        }
        return landmark;
    }

    /// <summary>
    /// Call only after every landmark is in allLandmaksById: ids not found there are dropped, so
    /// Neighbours can be shorter than the distance map. Each call rebuilds the array from scratch.
    /// </summary>
    public void SetNeighbours(Dictionary<string, Landmark> allLandmaksById) {
        List<NeighboursStruct> neighbours = new List<NeighboursStruct>();
        foreach (string id in mNeighboursDistance.Keys) {
            if (allLandmaksById.ContainsKey(id) && mNeighboursDistance.ContainsKey(id)) {
                neighbours.Add(new NeighboursStruct(allLandmaksById[id], mNeighboursDistance[id]));
            }
        }
        Neighbours = neighbours.ToArray();
    }

    /// <summary>
    /// Set neighbours for landmarks in a given range
    /// </summary>
    /// <param name="pLandmarks">landmarks list</param>
    /// <param name="pMaxDistance">max range for neighbours search</param>
    public void SetNeighboursDistance(List<Landmark> pLandmarks, int pMaxDistance) {
        // Distances are measured between the 2D GPS positions and are not scaled, unlike those
        // read by LoadFromJson, and only landmarks strictly closer than pMaxDistance are added. An
        // id already in the map keeps its first distance and logs an error.
        for (int l = 0; l < pLandmarks.Count; l++) {
            if (pLandmarks[l] != this) {
                float distance = Vector2.Distance(gpsPos.ToVector2(), pLandmarks[l].gpsPos.ToVector2());
                if (distance < pMaxDistance && !mNeighboursDistance.ContainsKey(pLandmarks[l].id)) {
                    mNeighboursDistance.Add(pLandmarks[l].id, distance);
                }
                else if (mNeighboursDistance.ContainsKey(pLandmarks[l].id)) {
                    Debug.LogError("Two city with the same key : " + pLandmarks[l].id);
                }
            }
        }
    }

    /// <summary>
    /// Format landmark into a json string
    /// </summary>
    public string ToJSon() {
        // Numbers use the "0" format, so coordinates, texture coordinates and distances lose their
        // fraction; 12.6 is written as 13. Neighbour distances are written as stored, that is
        // after scaling.
        StringBuilder builder = new StringBuilder();
        string textureStr = "(" + textureCoords.x.ToString("0") + "," + textureCoords.y.ToString("0")
               + "," + textureCoords.z.ToString("0") + "," + textureCoords.w.ToString("0") + ")";
        int visible = alwaysVisible ? 1 : 0;
        builder.Append("{");
        builder.Append("\"id\":\"" + id + "\",");
        builder.Append("\"name\":\"" + landmarkName + "\",");
        builder.Append(string.Format("\"importance\":{0},", importance));
        builder.Append(string.Format("\"alwaysVisible\":{0},", visible));
        builder.Append("\"textureCoords\":\"" + textureStr + "\",");
        builder.Append("\"coords\":[" + gpsPos.longitude.ToString("0") + "," + gpsPos.latitude.ToString("0") + "],");
        builder.Append("\"neighbours\":");
        builder.Append("{");
        bool firstNeighbour = true;
        // The flag puts a comma before every entry but the first, and no neighbours gives {}.
        foreach (string key in mNeighboursDistance.Keys) {
            if (!firstNeighbour) {
                builder.Append(",");
            }
            else {
                firstNeighbour = false;
            }
            builder.Append("\"" + key + "\":" + mNeighboursDistance[key].ToString("0"));
        }
        builder.Append("}");
        builder.Append("}");
        return builder.ToString();
    }
}
