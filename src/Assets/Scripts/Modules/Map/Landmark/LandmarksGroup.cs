/*
 * Draws one group of landmarks as two meshes, names and link lines, with one quad per landmark.
 * All four vertices of a quad sit at the landmark's world position and differ only by UV corner,
 * so the materials' shaders expand them. Each quad's vertex colour encodes its landmark index as a
 * cell in a 32 by 32 texture, and that texture holds each landmark's alpha as a grey level.
 * CreateLandmarksGroup stores the landmarks, and Start builds the meshes and texture through
 * SetLandmarks. UpdateLandmarks, which LandmarkModule calls every frame, rewrites the texture and
 * binds it as _Infos to both materials, so it needs SetLandmarks to have run first.
 */
using System.Linq;
using UnityEngine;

public class LandmarksGroup : MonoBehaviour
{
    /// <summary>
    /// Per-landmark info texture of 32 by 32 pixels; pixel i holds landmark i's alpha, so at most
    /// 1024 landmarks get a value.
    /// </summary>
    private Texture2D lColorsInfo;
    private Renderer mNamesRdr;
    private Renderer mLinksRdr;
    private Landmark[] mLandmarks;
    private string drarimexName;
    /// <summary>
    /// CPU copy of the texture's pixels, reused by every update so the texture is never read back.
    /// </summary>
    private Color[] mColors;

    /// <summary>
    /// Only stores the data: the meshes and texture are built later in Start, so the group draws
    /// nothing until Unity has started the component.
    /// </summary>
    public static LandmarksGroup CreateLandmarksGroup(string pDrarimex, Landmark[] pLandmark)
    {
        GameObject go = new GameObject(pDrarimex);
        LandmarksGroup landmarkGrpUi = go.AddComponent<LandmarksGroup>();
        landmarkGrpUi.mLandmarks = pLandmark;
        landmarkGrpUi.drarimexName = pDrarimex;
        return landmarkGrpUi;
    }

    void Start()
    {
        SetLandmarks(mLandmarks);
    }

    public void SetLandmarks(Landmark[] pLandmarks)
    {

        Vector3[] pVectors = pLandmarks.Select(land => land.worldPos).ToArray();
        GenerateLinkObject(pVectors);
        GenerateName(pLandmarks);

        // Built after the meshes and filled red, so pixels past the last landmark have a defined
        // value; UpdateLandmarks then overwrites the first ones with alphas.
        lColorsInfo = new Texture2D(32, 32, TextureFormat.RGBA32, false);
        mColors = lColorsInfo.GetPixels();
        for (int i = 0; i < mColors.Length; ++i)
        {
            mColors[i] = Color.red;
        }
        lColorsInfo.SetPixels(mColors);
        lColorsInfo.Apply();

        UpdateLandmarks(pLandmarks);
    }

    /// <summary>
    /// The array order must match the order used when the meshes were built, because index i is
    /// both the cell encoded in the mesh and the pixel written here. Landmarks beyond the 1024
    /// pixels are skipped. Alpha goes into r, g and b with full opacity, so values at or below 0
    /// read as black in the RGBA32 texture.
    /// </summary>
    public void UpdateLandmarks(Landmark[] pLandmarks)
    {
        for (int i = 0; i < pLandmarks.Length; ++i)
        {
            if (i < mColors.Length)
            {
                mColors[i] = new Color(pLandmarks[i].alpha, pLandmarks[i].alpha, pLandmarks[i].alpha, 1f);
            }
        } 

        lColorsInfo.SetPixels(mColors);
        lColorsInfo.Apply();

        mNamesRdr.material.SetTexture("_Infos", lColorsInfo);
        mLinksRdr.material.SetTexture("_Infos", lColorsInfo);
    }

    /// <summary>
    /// Builds flat 1 by 1 quads centred on each position and raised 0.05 above it, with the
    /// landmark index stored in the tangent. The x value is (i mod 128)/128 plus 1/256, and y is (i
    /// - i mod 128)/128 plus 1/256; for i = 5 that gives (0.04296875, 0.00390625).
    /// </summary>
    private void GenerateObjectOnGround(Vector3[] pPositions)
    {
        GameObject go = new GameObject("Ground");
        go.transform.SetParent(transform);
        MeshFilter mf = go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().material = UnityEngine.Resources.Load<Material>("landmarkOnGround");
        Vector2 scale = new Vector2(0.5f, 0.5f);
        Vector3[] vertices = new Vector3[pPositions.Length * 4];
        Vector2[] uv = new Vector2[pPositions.Length * 4];
        Vector4[] tangents = new Vector4[pPositions.Length * 4];
        int[] idx = new int[pPositions.Length * 3 * 2];

        int idx_v = 0;
        int idx_t = 0;
        Vector3 LeftCorner = new Vector3(-scale.x, 0.05f, -scale.y);
        Vector3 RightCorner = new Vector3(-scale.x, 0.05f, scale.y);
        Vector3 TopRightCorner = new Vector3(scale.x, 0.05f, scale.y);
        Vector3 TopLeftCorner = new Vector3(scale.x, 0.05f, -scale.y);

        Vector2 bottomLeft = new Vector2(0, 0);
        Vector2 topLeft = new Vector2(0, 1);
        Vector2 topRight = new Vector2(1, 1);
        Vector2 bottomRight = new Vector2(1, 0);

        for (int i = 0; i < pPositions.Length; ++i)
        {
            vertices[idx_v] = pPositions[i] + LeftCorner;
            uv[idx_v] = bottomLeft;

            vertices[idx_v + 1] = pPositions[i] + RightCorner;
            uv[idx_v + 1] = topLeft;

            vertices[idx_v + 2] = pPositions[i] + TopRightCorner;
            uv[idx_v + 2] = topRight;

            vertices[idx_v + 3] = pPositions[i] + TopLeftCorner;
            uv[idx_v + 3] = bottomRight;

            float idx_x = (i % 128) / 128f + 0.00390625f;
            float idx_y = (i - (i % 128)) / 128f + 0.00390625f;
            Vector3 vector = new Vector3(idx_x, idx_y, 0);
            tangents[idx_v] = vector;
            tangents[idx_v + 1] = vector;
            tangents[idx_v + 2] = vector;
            tangents[idx_v + 3] = vector;

            // Two triangles per quad, (0,1,2) and (0,2,3), over its four vertices.
            idx[idx_t++] = idx_v;
            idx[idx_t++] = idx_v + 1;
            idx[idx_t++] = idx_v + 2;
            idx[idx_t++] = idx_v;
            idx[idx_t++] = idx_v + 2;
            idx[idx_t++] = idx_v + 3;

            idx_v += 4;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = idx;
        mesh.tangents = tangents;
        mf.mesh = mesh;
    }

    /// <summary>
    /// Stores the link size (0.2, 15) in every vertex tangent, where the Vector2 converts to a
    /// Vector4 with zero z and w. All four vertices share the landmark position, and only the UV
    /// corner tells them apart.
    /// </summary>
    private void GenerateLinkObject(Vector3[] pPositions)
    {
        GameObject go = new GameObject("Links");
        go.transform.parent = transform;
        MeshFilter mf = go.AddComponent<MeshFilter>();
        mLinksRdr = go.AddComponent<MeshRenderer>();
        mLinksRdr.material = UnityEngine.Resources.Load<Material>("link");
        Vector2 scale = new Vector2(0.2f, 15f);
        Vector3[] vertices = new Vector3[pPositions.Length * 4];
        Vector2[] uv = new Vector2[pPositions.Length * 4];
        Vector4[] tangents = new Vector4[pPositions.Length * 4];
        Color[] colors = new Color[pPositions.Length * 4];
        int[] idx = new int[pPositions.Length * 3 * 2];

        int idx_v = 0;
        int idx_t = 0;

        Vector2 bottomLeft = new Vector2(0, 0);
        Vector2 topLeft = new Vector2(0, 1);
        Vector2 topRight = new Vector2(1, 1);
        Vector2 bottomRight = new Vector2(1, 0);
        // en 2D
        for (int i = 0; i < pPositions.Length; ++i)
        {
            Color col = Color.white;
            // Maps the index to a texture cell centre: r is the column (i mod 32)/32 and g is the
            // row floor(i/32)/32, each plus 1/64, which is half a cell. For i = 33, r = g =
            // 0.046875, which is cell (1,1); in the row-by-row order GetPixels uses, that cell is
            // pixel 33, matching mColors[33].
            col.r = i % 32 / 32f + 0.015625f;
            col.g = Mathf.FloorToInt(i / 32f) / 32f + 0.015625f;
            vertices[idx_v] = pPositions[i];
            uv[idx_v] = bottomLeft;
            colors[idx_v] = col;

            vertices[idx_v + 1] = pPositions[i];
            uv[idx_v + 1] = topLeft;
            colors[idx_v + 1] = col;

            vertices[idx_v + 2] = pPositions[i];
            uv[idx_v + 2] = topRight;
            colors[idx_v + 2] = col;

            vertices[idx_v + 3] = pPositions[i];
            uv[idx_v + 3] = bottomRight;
            colors[idx_v + 3] = col;


            tangents[idx_v] = scale;
            tangents[idx_v + 1] = scale;
            tangents[idx_v + 2] = scale;
            tangents[idx_v + 3] = scale;

            // Same two-triangle quad layout as the other meshes.
            idx[idx_t++] = idx_v;
            idx[idx_t++] = idx_v + 1;
            idx[idx_t++] = idx_v + 2;
            idx[idx_t++] = idx_v;
            idx[idx_t++] = idx_v + 2;
            idx[idx_t++] = idx_v + 3;

            idx_v += 4;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = idx;
        mesh.tangents = tangents;
        mesh.colors = colors;
        mf.mesh = mesh;

    }

    /// <summary>
    /// Loads the group's name atlas, found through MediaManager under the group name followed by
    /// _landmarks_texture.png. Draws one quad per landmark using the same index colour encoding as
    /// the links.
    /// </summary>
    private void GenerateName(Landmark[] pLandmarks)
    {
        GameObject go = new GameObject("Names");
        go.transform.parent = transform;
        MeshFilter mf = go.AddComponent<MeshFilter>();
        mNamesRdr = go.AddComponent<MeshRenderer>();
        mNamesRdr.material = UnityEngine.Resources.Load<Material>("landmark");
        string pathTextureInServer = drarimexName + "_landmarks_texture.png";
        pathTextureInServer = MediaManager.GetInstance().GetFile(pathTextureInServer);

        mNamesRdr.material.mainTexture = TexturesUtils.TextureFromFile(pathTextureInServer, FilterMode.Trilinear, TextureWrapMode.Clamp);

        float font_texSize = mNamesRdr.material.mainTexture.width;
        // Passes the atlas width divided by 2048 to the shader; for example, a 1024-wide atlas
        // gives 0.5.
        mNamesRdr.material.SetFloat("_LandmarkScale",font_texSize / 2048f);
        Vector3[] vertices = new Vector3[pLandmarks.Length * 4];
        Vector2[] uv = new Vector2[pLandmarks.Length * 4];
        Vector4[] tangents = new Vector4[pLandmarks.Length * 4];
        Color[] colors = new Color[pLandmarks.Length * 4];
        int[] idx = new int[pLandmarks.Length * 3 * 2];

        int idx_v = 0;
        int idx_t = 0;

        Vector2 bottomLeft = new Vector2(0, 0);
        Vector2 topLeft = new Vector2(0, 1);
        Vector2 topRight = new Vector2(1, 1);
        Vector2 bottomRight = new Vector2(1, 0);

        Color col;
        // en 2D
        for (int i = 0; i < pLandmarks.Length; ++i)
        {

            col = Color.white;
            col.r = i % 32 / 32f + 0.015625f;
            col.g = Mathf.FloorToInt(i / 32f) / 32f + 0.015625f;
            vertices[idx_v] = pLandmarks[i].worldPos;
            uv[idx_v] = bottomLeft;
            colors[idx_v] = col;

            vertices[idx_v + 1] = pLandmarks[i].worldPos;
            uv[idx_v + 1] = topLeft;
            colors[idx_v + 1] = col;

            vertices[idx_v + 2] = pLandmarks[i].worldPos;
            uv[idx_v + 2] = topRight;
            colors[idx_v + 2] = col;

            vertices[idx_v + 3] = pLandmarks[i].worldPos;
            uv[idx_v + 3] = bottomRight;
            colors[idx_v + 3] = col;

            Vector4 textureCoord = new Vector4(pLandmarks[i].textureCoords.x, pLandmarks[i].textureCoords.y, pLandmarks[i].textureCoords.z, pLandmarks[i].textureCoords.w);
            // Turns pixel texture coordinates into fractions of the atlas width; for example,
            // (256, 0, 512, 64) in a 1024-wide atlas gives (0.25, 0, 0.5, 0.0625).
            textureCoord /= font_texSize;
            tangents[idx_v] = textureCoord;
            tangents[idx_v + 1] = textureCoord;
            tangents[idx_v + 2] = textureCoord;
            tangents[idx_v + 3] = textureCoord;

            idx[idx_t++] = idx_v;
            idx[idx_t++] = idx_v + 1;
            idx[idx_t++] = idx_v + 2;
            idx[idx_t++] = idx_v;
            idx[idx_t++] = idx_v + 2;
            idx[idx_t++] = idx_v + 3;

            idx_v += 4;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = idx;
        mesh.tangents = tangents;
        mesh.colors = colors;
        mf.mesh = mesh;

    }
}
