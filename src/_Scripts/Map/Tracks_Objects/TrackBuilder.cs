/*
 * Builds the Unity GameObject for a track from an ordered array of points and a Style. Each
 * CreateTrack or CreateMutiTrack overload reads a TrackInfos from the style and then runs the same
 * steps in order: geometry chosen by lineCount, a box collider with a selectable component,
 * decorations at the ends and along the path, and a MeshRenderer using the "tracks" shader tinted
 * with mainColor. Decorations are instances parented under the track. After that, TrackInfos.Clean
 * destroys the decoration objects that the Track_Object entries hold. The static normalTex is
 * loaded lazily by the first TrackInfos built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Text.RegularExpressions;

public static class TrackBuilder
{
    /// <summary>
    /// One decoration kind: the object to copy along the track plus its placement settings, all
    /// read from that decoration's own Style.
    /// </summary>
    public class Track_Object
    {
        public GameObject Object;
        public float deltaHeight = 0;
        public float deltaWidth = 0;
        public float speed;
        public float distance = 1.0f;
        public int nbPoints = 1;
        public string placement = "regular";
        public string typeCircuit = "loop";
        public float lod = 2000;
        /// <summary>
        /// distance is multiplied by the coordinate scale so it is in the same units as the track
        /// length used by Placing; the other values are stored as read.
        /// </summary>
        public Track_Object(Style pTrackObjStyle)
        {
            this.Object = Style.Get3DObjectFromCompleteStyle(pTrackObjStyle);
            this.deltaHeight = pTrackObjStyle.GetFloat(Track_ObjectStyle.deltaHeight);
            this.deltaWidth = pTrackObjStyle.GetFloat(Track_ObjectStyle.deltaWidth);
            this.speed = pTrackObjStyle.GetFloat(Track_ObjectStyle.speed);
            this.placement = pTrackObjStyle.GetString(Track_ObjectStyle.placement);
            this.distance = pTrackObjStyle.GetFloat(Track_ObjectStyle.distance) * BaseApplication.GetInstance().CoordSystem.Scale;
            this.nbPoints = pTrackObjStyle.GetInteger(Track_ObjectStyle.nbObjs);
            this.typeCircuit = pTrackObjStyle.GetString(Track_ObjectStyle.typeCircuit);
            this.lod = pTrackObjStyle.GetFloat(Track_ObjectStyle.LOD);
        }

        public void Clean()
        {
            GameObject.Destroy(this.Object);
        }
    }

    /// <summary>
    /// Settings for a whole track. Each decoration slot stays null unless the style names it, and
    /// every later step skips null slots.
    /// </summary>
    public class TrackInfos
    {
        public GameObject lPrefab;
        public float deltaHeight = 0;
        public float deltaWidth = 0;
        public Track_Object StartObj = null;
        public Track_Object EndObj = null;
        public Track_Object MiddleObj = null;
        public Track_Object MoveableObj = null;
        public Color mainColor = Color.black;
        public Color highlightColor = Color.white;
        public int lineCount = 1;

        public TrackInfos(Style pStyle){       
            this.mainColor = pStyle.GetColor(TrackStyle.mainColor);

            // normalTex is static, so it is loaded only by the first instance and then shared by
            // all tracks.
            if (normalTex == null) {
                normalTex = Resources.Load<Texture2D>("track_emptyTex");
            }

            this.lineCount = pStyle.GetInteger(TrackStyle.lineCount);

            this.deltaHeight = pStyle.GetFloat(TrackStyle.deltaHeight);
            this.deltaWidth = pStyle.GetFloat(TrackStyle.deltaWidth);

            // A decoration is built only when the style key exists and is non-empty; its value is
            // the name of another Style that describes the object.
            if (pStyle.InfoExistAndNotNullOrEmpty(TrackStyle.startObj)) {
                this.StartObj = new Track_Object(Style.GetStyle(pStyle.GetString(TrackStyle.startObj)));
            }
            else {
                pStyle.GetString(TrackStyle.startObj);
            }

            if (pStyle.InfoExistAndNotNullOrEmpty(TrackStyle.endObj)) {
                this.EndObj = new Track_Object(Style.GetStyle(pStyle.GetString(TrackStyle.endObj)));
            }

            if (pStyle.InfoExistAndNotNullOrEmpty(TrackStyle.middleObj)) {
                this.MiddleObj = new Track_Object(Style.GetStyle(pStyle.GetString(TrackStyle.middleObj)));
            }

            if (pStyle.InfoExistAndNotNullOrEmpty(TrackStyle.moveableObj)) {
                this.MoveableObj = new Track_Object(Style.GetStyle(pStyle.GetString(TrackStyle.moveableObj)));
            }
        }

        //metod to avoid memory leaks
        public void Clean()
        {
            // Each slot is checked for null because only the decorations named in the style were
            // created.
            if (this.StartObj != null)
                this.StartObj.Clean();
            if (this.EndObj != null)
                this.EndObj.Clean();
            if (this.MiddleObj != null)
                this.MiddleObj.Clean();
            if (this.MoveableObj != null)
                this.MoveableObj.Clean();
        }
    }

    public static Texture2D normalTex;
    public static Texture2D highlightTexMulti;
    /// <summary>
    /// Returns null without logging for null input or fewer than two points; two are required
    /// because SetupDecoration reads points[0], points[1] and the last two entries.
    /// </summary>
    public static GameObject CreateMutiTrack(Vector3[] Points, Style pStyle, MultiTrack multiTrack)
    {
        if (Points == null || Points.Length <= 1)
            return null;

        // A new TrackInfos is built per call, so its decoration objects can be destroyed at the
        // end without affecting other tracks.
        var trackInfos = new TrackInfos(pStyle);

        var trackGameObject = new GameObject(multiTrack.Data.Url);
        TrackBuilder.SetupTrackGeometry_Line(trackGameObject, Points, trackInfos);
        TrackBuilder.SetupTrackCollision(trackGameObject, Points, multiTrack);
        TrackBuilder.SetupDecoration(trackGameObject, Points, trackInfos);
        TrackBuilder.SetupTrackMaterial(trackGameObject, trackInfos.mainColor);
        trackGameObject.isStatic = true;

        multiTrack.normalColor = trackInfos.mainColor;
        multiTrack.selectedColor = trackInfos.mainColor;
        // Color is a struct, so changing the alpha here changes only selectedColor, not
        // normalColor.
        multiTrack.selectedColor.a = 0.4f;

        trackInfos.Clean();

        return trackGameObject;
    }

    /// <summary>
    /// Convenience overload that reads TrackInfos from the style and delegates to the overload
    /// below.
    /// </summary>
    public static GameObject CreateTrack(Track track, Style pStyle)
    {
        var trackInfos = new TrackInfos(pStyle);
        return CreateTrack(track, trackInfos);
    }
    /// <summary>
    /// Logs and returns null for fewer than two points. infos.Clean is called at the end, so a
    /// TrackInfos passed in has its decoration objects destroyed by this call.
    /// </summary>
    public static GameObject CreateTrack(Track track, TrackInfos infos)
    {
        if (track.Points == null || track.Points.Length <= 1)
        {
            Debug.LogError("Issue with  track : " + track.Data.Name);
            return null;
        }


        var trackGameObject = new GameObject(track.Data.Url);
        TrackBuilder.SetupTrackGeometry_Line(trackGameObject, track.Points, infos);
        TrackBuilder.SetupTrackCollision(trackGameObject, track.Points, track);
        TrackBuilder.SetupDecoration(trackGameObject, track.Points, infos);
        TrackBuilder.SetupTrackMaterial(trackGameObject, infos.mainColor);
        trackGameObject.isStatic = true;

        track.normalColor = infos.mainColor;
        track.selectedColor = track.normalColor;
        track.selectedColor.a = 0.4f;

        infos.Clean();

        return trackGameObject;
    }

    public static GameObject CreateTrack(Vector3[] trackPoints, Style pStyle, string objName){
        var trackInfos = new TrackInfos(pStyle);
        return CreateTrack(trackPoints, trackInfos, objName);
    }
    /// <summary>
    /// Same build steps as the Track overload, but the selectable gets no map object and no colors
    /// are written back.
    /// </summary>
    public static GameObject CreateTrack(Vector3[] trackPoints, TrackInfos infos, string objName)
    {
        if (trackPoints == null || trackPoints.Length <= 1)
        {
            Debug.LogError("Issue with  track");
            return null;
        }


        var trackGameObject = new GameObject(objName);
        TrackBuilder.SetupTrackGeometry_Line(trackGameObject, trackPoints, infos);
        TrackBuilder.SetupTrackCollision(trackGameObject, trackPoints, null);
        TrackBuilder.SetupDecoration(trackGameObject, trackPoints, infos);
        TrackBuilder.SetupTrackMaterial(trackGameObject, infos.mainColor);
        trackGameObject.isStatic = true;

        
        infos.Clean();

        return trackGameObject;
    }


    /// <summary>
    /// Adds the renderer last, after geometry exists. _Radius is set to 0.001 only when there is no
    /// application, no world manager, or no forest; otherwise the shader keeps its own value.
    /// </summary>
    static void SetupTrackMaterial(GameObject trackGameObject, Color baseColor)
    {
        var lRenderer = trackGameObject.AddComponent<MeshRenderer>(); ;
        lRenderer.material.shader = Shader.Find("tracks");

        var app = BaseApplication.GetInstance();
        if (app == null || app.WorldMng == null || !app.WorldMng.HasForest())
        {
            lRenderer.material.SetFloat("_Radius", (0.001f));
        }
        lRenderer.material.color = baseColor;
    }

    #region collisions
    /// <summary>
    /// Computes the world-space axis-aligned bounds of all points and fits a BoxCollider to them.
    /// For points (0,0,0) and (10,2,4) the box size is (10,2,4) and its center is (5,1,2).
    /// </summary>
    private static void SetupTrackCollision(GameObject trackGameObject, Vector3[] points, Track pTrack)
    {
        var minBounds = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        var maxBounds = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].x < minBounds.x)
                minBounds.x = points[i].x;
            if (points[i].y < minBounds.y)
                minBounds.y = points[i].y;
            if (points[i].z < minBounds.z)
                minBounds.z = points[i].z;

            if (points[i].x > maxBounds.x)
                maxBounds.x = points[i].x;
            if (points[i].y > maxBounds.y)
                maxBounds.y = points[i].y;
            if (points[i].z > maxBounds.z)
                maxBounds.z = points[i].z;
        }


        //add a box collider
        var box = trackGameObject.AddComponent<BoxCollider>();

        // The GameObject was just created at the origin with no parent, so these local points
        // equal the world bounds; the conversion matters only if the object were moved first.
        var minLocalCoord = trackGameObject.transform.InverseTransformPoint(minBounds);
        var maxLocalCoord = trackGameObject.transform.InverseTransformPoint(maxBounds);

        box.size = maxLocalCoord - minLocalCoord;
        box.center = minLocalCoord + ((maxLocalCoord - minLocalCoord) / 2);

        // The selectable links the collider back to the map object; mapObj is null when the
        // points-only overload builds the track.
        var selectable = trackGameObject.AddComponent<PritetroSelectable>();
        selectable.mapObj = pTrack;
    }
    #endregion

    #region decoration
    /// <summary>
    /// The start object sits at the first point facing the second, and the end object at the last
    /// point facing the one before it, so both face into the track. Middle and moveable objects are
    /// then spread along the path.
    /// </summary>
    static void SetupDecoration(GameObject trackGameObject, Vector3[] points, TrackInfos v)
    {
        //simple case 
        AddObjectOnTrack(trackGameObject, points, points[0], points[1], v.StartObj);
        AddObjectOnTrack(trackGameObject, points, points[points.Length -1], points[points.Length - 2], v.EndObj);

        Placing(trackGameObject, points, v, v.MiddleObj);
        Placing(trackGameObject, points, v, v.MoveableObj);
    }

    /// <summary>
    /// Spreads one decoration kind along the path according to its placement mode. Nothing happens
    /// when the slot is null.
    /// </summary>
    private static void Placing(GameObject trackGameObject, Vector3[] points, TrackInfos v, Track_Object trackObject)
    {
        if (trackObject != null)
        {
            var userScale = BaseApplication.GetInstance().CoordSystem.Scale;
            // For a round trip the path is extended with its points in reverse, so [A,B,C] becomes
            // [A,B,C,C,B,A]. Placement and any movement then cover the way out and the way back.
            if (trackObject.typeCircuit == "aller_retour")
            {
                List<Vector3> finalPoint = new List<Vector3>();
                finalPoint.AddRange(points);
                for (int i = points.Length - 1; i >= 0; i--)
                {
                    finalPoint.Add(points[i]);
                }
                points = finalPoint.ToArray();
            }

            var utils = new TrackUtils(points);

            //specify number of obj to add
            var nb = 0;
            // "points" and any unknown mode place one copy at each interior point, facing the next
            // point, and leave nb at 0 so the loop below does nothing.
            switch (trackObject.placement)
            {
                case "points":
                default:
                    //every point
                    for (int i = 1; i < points.Length - 1; i++)
                    {
                        AddObjectOnTrack(trackGameObject, points, points[i], points[i + 1], trackObject);
                    }
                    break;
                // One slot per distance of length. For a length of 100 and a distance of 30, nb is
                // 3 and the loop places 2 objects, at 1/3 and 2/3 of the path; the endpoints are
                // skipped.
                case "regular":
                    nb = Mathf.FloorToInt(utils.TotalLength / trackObject.distance);
                    break;
                case "auto":
                    // With nbPoints 3, nb is 4 and the objects land at 0.25, 0.5 and 0.75 of the
                    // path, giving exactly nbPoints copies.
                    nb = trackObject.nbPoints + 1;
                    break;
            }

            // Starts at 1 and stops before nb, so nothing is placed at either end of the path.
            for (int i = 1; i < nb; i++)
            {
                Vector3 dir;
                var pos = utils.GetPosOnTrack(i / (float)(nb), out dir);
                // isSecond uses integer division, so with nb 4 only i 3 counts as the second half.
                // The fraction i/nb is also passed on as the starting point for movement.
                AddObjectOnTrack(trackGameObject, points, pos, pos + dir, trackObject, i > nb / 2, i / (float)(nb));
                // nb was fixed before the loop, so raising nbPoints here does not change how many
                // objects this call places.
                trackObject.nbPoints += 1;
            }
        }
    }

    /// <summary>
    /// Places one copy of the decoration at position, facing lookAtPoint, and parents it to the
    /// track. It returns early when there is no decoration or no object to copy.
    /// </summary>
    private static void AddObjectOnTrack(GameObject trackGameObject, Vector3[] points, Vector3 position, Vector3 lookAtPoint, Track_Object track_Object, bool isSecond = false, float movePercent = 0.0f)
    {
        if (track_Object == null || track_Object.Object == null)
            return;
        
        var userScale = BaseApplication.GetInstance().CoordSystem.Scale;
        // The target point is lifted by the same offset as the position so that LookAt keeps the
        // object level along the track direction instead of tilting it.
        var heightOffset = Vector3.up * track_Object.deltaHeight * userScale;
        position += heightOffset;
        lookAtPoint += heightOffset;
        var instantiatedObj = GameObject.Instantiate(track_Object.Object, position, Quaternion.identity).transform;

        //rotate to tangeant
        instantiatedObj.LookAt(lookAtPoint);
        // The scale is applied after instantiation. SetParent keeps the world position, so the
        // object stays where it was placed.
        instantiatedObj.localScale *= userScale;

        instantiatedObj.SetParent(trackGameObject.transform);

        // Only decorations with a non-zero speed get movement. An existing MoveOnTrack on the
        // copied object is reused rather than added twice, and it receives the full point array.
        if (track_Object.speed != 0.0f)
        {
            if (instantiatedObj.GetComponent<MoveOnTrack>() == null)
            {
                instantiatedObj.gameObject.AddComponent<MoveOnTrack>();
            }
            instantiatedObj.GetComponent<MoveOnTrack>().Init(points, track_Object, isSecond, movePercent);
        }
    }
    #endregion

    #region geometry_modifier
    /// <summary>
    /// lineCount 0 stretches lPrefab along the first segment, 1 builds a mesh tube, 2 builds two
    /// line renderers, and any other value adds no geometry.
    /// </summary>
    private static void SetupTrackGeometry_Line(GameObject trackGameObject, Vector3[] points, TrackInfos v)
    {
        switch (v.lineCount)
        {
            case 0:
                SetupNoLineTrackGeometry(trackGameObject, points, v.deltaHeight, v.lPrefab);
                break;
            case 1:
                SetupOneLineTrackGeometry(trackGameObject, points, v.deltaHeight);
                break;
            case 2:
                SetupDoubleLineTrackGeometry(trackGameObject, points, v);
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Only the first segment is used: the prefab copy is placed at pointA and turned toward
    /// pointB. Its z scale is multiplied by the segment length and its x and y by the user scale; a
    /// unit prefab with length 5 and scale 2 becomes (2,2,5).
    /// </summary>
    private static void SetupNoLineTrackGeometry(GameObject trackGameObject, Vector3[] points, float deltaHeight, GameObject obj)
    {
        if (obj == null)
            return;

        var pointA = points[0];
        var pointB = points[1];
        var dist = (pointB - pointA).magnitude;
        var userScale = BaseApplication.GetInstance().CoordSystem.Scale;

        var res = GameObject.Instantiate(obj, pointA, Quaternion.LookRotation(pointB - pointA));
        res.transform.SetParent(trackGameObject.transform);

        res.transform.localScale = new Vector3(res.transform.localScale.x, res.transform.localScale.y, res.transform.localScale.z * dist);
        res.transform.localScale = new Vector3(res.transform.localScale.x * userScale, res.transform.localScale.y * userScale, res.transform.localScale.z);
    }

    private static Regex rex = new Regex(@"^A(\d\d?)$");

    /// <summary>
    /// Builds a tube with a triangular cross-section: three vertices per point, two upper corners
    /// to the sides and one below, joined segment by segment and capped at both ends.
    /// </summary>
    private static void SetupOneLineTrackGeometry(GameObject trackGameObject, Vector3[] points, float deltaHeight)
    {
        //add mesh component
        var trackFilter = trackGameObject.AddComponent<MeshFilter>();
        trackFilter.mesh.Clear();

        var vertices = new Vector3[points.Length * 3];
        var uv = new Vector2[points.Length * 3];
        var uv2 = new Vector2[points.Length * 3];
        var tangents = new Vector4[points.Length * 3];

        var boundsMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        var boundsMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        // Only the y range is used later, where it is stored in uv2 for every vertex.
        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].x < boundsMin.x)
                boundsMin.x = points[i].x;
            if (points[i].y < boundsMin.y)
                boundsMin.y = points[i].y;
            if (points[i].z < boundsMin.z)
                boundsMin.z = points[i].z;

            if (points[i].x > boundsMax.x)
                boundsMax.x = points[i].x;
            if (points[i].y > boundsMax.y)
                boundsMax.y = points[i].y;
            if (points[i].z > boundsMax.z)
                boundsMax.z = points[i].z;
        }

        int a = 0;
        float accu = 0;
        // i steps through the vertices three at a time while a is the matching point index, so a
        // equals i/3.
        for (int i = 0; i < vertices.Length; i += 3)
        {
            Vector3 dir;
            //direction
            if(i != 0 && i < vertices.Length - 3)
            {
                // At interior points the side direction averages the perpendiculars of the
                // incoming and outgoing segments so the corner does not pinch; the end points use
                // their single segment.
                var dirLast = Vector3.Cross(Vector3.up, (points[a] - points[a - 1]).normalized);
                var dirNext = Vector3.Cross(Vector3.up, (points[a + 1] - points[a]).normalized);
                dir = (dirLast + dirNext)*0.5f;
            }
            else if(i == 0)
            {
                dir = Vector3.Cross(Vector3.up, (points[a + 1] - points[a]).normalized);
            }
            else
            {
                dir = Vector3.Cross(Vector3.up, (points[a] - points[a - 1]).normalized);
            }

            //UV mapping
            float dist = 1.0f/ (float)(vertices.Length);
            // accu stays 0, so u equals i divided by the vertex count. With 4 points there are 12
            // vertices and the rings get u 0, 0.25, 0.5 and 0.75.
            uv[i + 0] = new Vector2(accu + i * dist, 0);
            uv[i + 1] = new Vector2(accu + i * dist, 0.5f);
            uv[i + 2] = new Vector2(accu + i * dist, 1);
            uv2[i + 0] = new Vector2(boundsMin.y, boundsMax.y);
            uv2[i + 1] = new Vector2(boundsMin.y, boundsMax.y);
            uv2[i + 2] = new Vector2(boundsMin.y, boundsMax.y);

            //V1
            var scale = 40f * BaseApplication.GetInstance().CoordSystem.Scale;
            // The upper corners are raised by scale and pushed sideways by ±scale, and the bottom
            // vertex is lowered by scale, where scale is 40 times the coordinate scale.
            vertices[i + 0] = points[a] + Vector3.up * scale + dir * -scale;

            //V2
            vertices[i + 1] = points[a] + Vector3.up * scale + dir * scale;

            //V3
            vertices[i + 2] = points[a] + Vector3.down * scale;


            //Normal
            tangents[i + 0] = vertices[i + 0] - points[a];
            // Each tangent holds its vertex's offset from the center point; the Vector3 to Vector4
            // conversion sets w to 0.
            tangents[i + 1] = vertices[i + 1] - points[a];
            tangents[i + 2] = vertices[i + 2] - points[a];
            a++;
        }

        trackFilter.mesh.vertices = vertices;
        trackFilter.mesh.uv = uv;
        trackFilter.mesh.tangents = tangents;
        trackFilter.mesh.uv2 = uv2;


        trackFilter.mesh.UploadMeshData(false);

        //triangle indices
        var triangles = new int[points.Length * 6 * 3 - 6 * 3 + 6];
        a = 0;
        // Each pass joins ring a (a..a+2) to the next ring (a+3..a+5) with three quads, and the
        // loop stops before the last 6 entries kept for the caps.
        for (int i = 0; i < triangles.Length - 6; i+=(6*3))
        {
            //outer part
            triangles[i + 0] = a + 1;
            triangles[i + 1] = a + 0;
            triangles[i + 2] = a + 4;
            triangles[i + 3] = a + 4;
            triangles[i + 4] = a + 0;
            triangles[i + 5] = a + 3;

            //inner part
            triangles[i + 6] = a + 1;
            triangles[i + 7] = a + 4;
            triangles[i + 8] = a + 5;

            triangles[i + 9] = a + 1;
            triangles[i + 10] = a + 5;
            triangles[i + 11] = a + 2;


            //top part
            triangles[i + 12] = a + 3;
            triangles[i + 13] = a + 0;
            triangles[i + 14] = a + 2;
            triangles[i + 15] = a + 3;
            triangles[i + 16] = a + 2;
            triangles[i + 17] = a + 5;
            a+=3;
        }

        // The first ring closes the start of the tube. The last ring below uses reversed order so
        // that its face points the other way.
        triangles[triangles.Length - 6] = 0;
        triangles[triangles.Length - 6 + 1] = 1;
        triangles[triangles.Length - 6 + 2] = 2;


        triangles[triangles.Length - 6 + 3] = vertices.Length - 1;
        triangles[triangles.Length - 6 + 4] = vertices.Length - 2;

        triangles[triangles.Length - 6 + 5] = vertices.Length - 3;


        trackFilter.mesh.triangles = triangles;

        // Normals are recalculated only after the triangles are set, because they are derived from
        // them.
        trackFilter.mesh.RecalculateNormals();
    }

    /// <summary>
    /// Draws two LineRenderer children offset to either side of the path. The child named LineLeft
    /// renders lPointLeft and the child named LineRight renders RPointRight.
    /// </summary>
    private static void SetupDoubleLineTrackGeometry(GameObject trackGameObject, Vector3[] points, TrackInfos trackInfo)
    {
        var lPointLeft = new Vector3[points.Length];
        var RPointRight = new Vector3[points.Length];

        //--LINE LEFT
        GameObject lineRight = new GameObject("LineLeft");
        lineRight.transform.SetParent(trackGameObject.transform);

        LineRenderer lineLeftRenderer = lineRight.AddComponent<LineRenderer>();
        lineLeftRenderer.positionCount = lPointLeft.Length;

        // Each line gets its own Material copied from the loaded resource, so changes to one line
        // do not affect the other line or the shared asset.
        lineLeftRenderer.material = new Material(Resources.Load<Material>("ChairliftLineMat"));
        lineRight.transform.localPosition = Vector3.zero;

        var rightLineScaler = lineRight.AddComponent<ChairliftLineSize>();
        rightLineScaler.cam = BaseApplication.GetInstance().CameraMgr.transform;
        rightLineScaler.Points = points;

        //--LINE RIGHT
        GameObject lineLeft = new GameObject("LineRight");
        lineLeft.transform.SetParent(trackGameObject.transform);


        LineRenderer lineRightRenderer = lineLeft.AddComponent<LineRenderer>();
        lineRightRenderer.positionCount = RPointRight.Length;

        lineRightRenderer.material = new Material(Resources.Load<Material>("ChairliftLineMat"));
        lineLeft.transform.localPosition = Vector3.zero;

        var leftLineScaler = lineLeft.AddComponent<ChairliftLineSize>();
        leftLineScaler.cam = BaseApplication.GetInstance().CameraMgr.transform;
        leftLineScaler.Points = points;

        var trackWidth = trackInfo.deltaWidth / 2;
        var heightOffset = new Vector3(0, trackInfo.deltaHeight, 0);
        var userScale = BaseApplication.GetInstance().CoordSystem.Scale;

        for (int i = 0; i < points.Length; i++)
        {
            var last = Vector3.zero;
            var next = Vector3.zero;

            if (i != 0)
            {
                last = Vector3.Cross(Vector3.up, (points[i] - points[i - 1]).normalized);
            }
            if (i != lPointLeft.Length - 1)
            {
                next = Vector3.Cross(Vector3.up, (points[i + 1] - points[i]).normalized);
            }

            Vector3 dir;
            if(i != 0 && i != lPointLeft.Length - 1)
            {
                // At the two ends only one of last and next is non-zero, so their sum is that
                // single perpendicular; interior points take the average of both.
                dir = (last + next) * 0.5f;
            }
            else
            {
                dir = last + next;
            }



            // At a decorated end the lines use that decoration's height and width instead of the
            // track's own, so they meet the start or end object.
            if (i == 0 && trackInfo.StartObj != null)
            {
                lPointLeft[i] = points[i] + Vector3.up * trackInfo.StartObj.deltaHeight * userScale - dir * (trackInfo.StartObj.deltaWidth / 2) * userScale;
                RPointRight[i] = points[i] + Vector3.up * trackInfo.StartObj.deltaHeight * userScale + dir * (trackInfo.StartObj.deltaWidth / 2) * userScale;
            }
            else if (i == points.Length - 1 && trackInfo.EndObj != null)
            {
                lPointLeft[i] = points[i] + Vector3.up * trackInfo.EndObj.deltaHeight * userScale - dir * (trackInfo.EndObj.deltaWidth / 2) * userScale;
                RPointRight[i] = points[i] + Vector3.up * trackInfo.EndObj.deltaHeight * userScale + dir * (trackInfo.EndObj.deltaWidth / 2) * userScale;
            }
            else
            {
                lPointLeft[i] = points[i] + heightOffset * userScale - dir * trackWidth * userScale;
                RPointRight[i] = points[i] + heightOffset * userScale + dir * trackWidth * userScale;
            }
        }

        // Positions are written only after every point has been computed.
        for (int i = 0; i < points.Length; i++)
        {
            lineLeftRenderer.SetPosition(i, lPointLeft[i]);
            lineRightRenderer.SetPosition(i, RPointRight[i]);
        }
    }
    #endregion
}
