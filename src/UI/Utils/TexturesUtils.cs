/*
 * Loads image files from disk into Unity textures and sprites, either at once or through
 * coroutines that use UnityWebRequestTexture. It also rewrites or shrinks image files with
 * System.Drawing. Each loader first resolves an extensionless path by trying .png, then .jpg.
 * ConvertImage and GenerateThumbnail share the same scale, redraw and encode steps: for .png paths
 * they use a 32-bit ARGB bitmap and the PNG codec, and otherwise a 24-bit bitmap and the JPEG
 * codec.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

public class TexturesUtils
{

    /// <summary>
    /// Returns the first existing path among pFile plus .png and pFile plus .jpg, or else pFile
    /// unchanged, so a path that already has an extension passes through.
    /// </summary>
    private static string FindImageFileWithoutExtension(string pFile)
    {
        string lCheck = pFile + ".png";
        if (System.IO.File.Exists(lCheck))
            return lCheck;
        lCheck = pFile + ".jpg";
        if (System.IO.File.Exists(lCheck))
            return lCheck;
        return pFile;
    }

    public static Texture2D TextureFromFile(string pFilepath, FilterMode filter = FilterMode.Bilinear, TextureWrapMode wrap = TextureWrapMode.Clamp)
    {

        pFilepath = FindImageFileWithoutExtension(pFilepath);

        // Returns null when neither the path nor its .png or .jpg variant exists.
        if (!System.IO.File.Exists(pFilepath))
            return null;

        byte[] lFileData = System.IO.File.ReadAllBytes(pFilepath);
        // LoadImage replaces the 1x1 contents and resizes the texture to the decoded image's
        // dimensions.
        Texture2D lTex2d = new Texture2D(1, 1);   //Create new texture

        ImageConversion.LoadImage(lTex2d, lFileData);
        lTex2d.filterMode = filter;
        lTex2d.wrapMode = wrap;
        return lTex2d;
    }


    public static IEnumerator TextureFromFile_Coroutine(string pFilePath, RawImage pImage, Action<Texture2D> callback = null)
    {
        pFilePath = FindImageFileWithoutExtension(pFilePath);

        // The path is turned into a file URI so the request reads from local disk without blocking
        // the frame.
        var request = UnityEngine.Networking.UnityWebRequestTexture.GetTexture("file:///" + pFilePath);
        yield return request.SendWebRequest();
        // On any request error the callback receives null and pImage is left unchanged.
        if (!string.IsNullOrEmpty(request.error))
        {
            callback?.Invoke(null);
            yield break;
        }
        Texture2D texture = UnityEngine.Networking.DownloadHandlerTexture.GetContent(request);
        // The filter mode is fixed to bilinear here, whereas TextureFromFile takes it as a
        // parameter.
        texture.filterMode = FilterMode.Bilinear;

        if (pImage != null)
            pImage.texture = texture;

        callback?.Invoke(texture);
    }

    public static Sprite SpriteFromFile(string pFilepath)
    {
        pFilepath = FindImageFileWithoutExtension(pFilepath);

        if (!System.IO.File.Exists(pFilepath))
            return null;

        byte[] lFileData = System.IO.File.ReadAllBytes(pFilepath);
        // LoadImage resizes the texture to the file's dimensions, so the 1024x1024 size lasts only
        // until decoding.
        Texture2D lTex2d = new Texture2D(1024, 1024);   //Create new texture filter as bilinear
        lTex2d.filterMode = FilterMode.Bilinear;
        ImageConversion.LoadImage(lTex2d, lFileData);

        lTex2d.Apply();

        // The rect covers the whole texture and the pivot sits at the centre (0.5, 0.5).
        Sprite lSprite = Sprite.Create(lTex2d, new Rect(0, 0, lTex2d.width, lTex2d.height), new Vector2(0.5f, 0.5f));
        // The sprite is named after the resolved file without its extension; for example, icon.png
        // gives icon.
        lSprite.name = Path.GetFileNameWithoutExtension(pFilepath);

        return lSprite;
    }


    public static IEnumerator SpriteFromFile_Coroutine(string pFilePath, UnityEngine.UI.Image pImage, Action<Sprite> callback = null)
    {
        pFilePath = FindImageFileWithoutExtension(pFilePath);

        var request = UnityEngine.Networking.UnityWebRequestTexture.GetTexture("file:///" + pFilePath);
        yield return request.SendWebRequest();
        if (!string.IsNullOrEmpty(request.error))
        {
            if (callback != null)
                callback(null);
            yield break;
        }
        Texture2D texture = UnityEngine.Networking.DownloadHandlerTexture.GetContent(request);
        texture.filterMode = FilterMode.Bilinear;

        Sprite returnedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        returnedSprite.name = Path.GetFileNameWithoutExtension(pFilePath);

        if (pImage != null)
            pImage.sprite = returnedSprite;

        if (callback != null)
            callback(returnedSprite);
    }


    /// <summary>
    /// Overwrites filePath with a re-encoded copy, optionally shrunk to fit within maxWidth by
    /// maxHeight while keeping the aspect ratio. With resize false the size is kept and only the
    /// encoding changes.
    /// </summary>
    public static void ConvertImage(string filePath, int maxWidth, int maxHeight, bool resize, int quality = 90)
    {
        if (!File.Exists(filePath))
            return;

        Bitmap img = (Bitmap)Bitmap.FromFile(filePath);

        int srcWidth = img.Width;
        int srcHeight = img.Height;

        int newWidth = srcWidth;
        int newHeight = srcHeight;

        if (resize)
        {
            // Width is fitted first, then height if the image is still too tall: 4000x3000 into
            // 1920x1080 gives 1920x1440, then 1440x1080.
            if (srcWidth > maxWidth)
            {
                newWidth = maxWidth;
                // Integer division truncates; for example, 1000x333 at width 500 gives a height of
                // 166.
                newHeight = srcHeight * newWidth / srcWidth;
                if (newHeight > maxHeight)
                {
                    newHeight = maxHeight;
                    newWidth = newHeight * srcWidth / srcHeight;
                }
            }
            else
            {
                if (srcHeight > maxHeight)
                {
                    newHeight = maxHeight;
                    newWidth = newHeight * srcWidth / srcHeight;
                }
            }
        }

        PixelFormat fmt = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
        if (filePath.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            fmt = System.Drawing.Imaging.PixelFormat.Format32bppArgb;

        Bitmap resizedImg = new Bitmap(newWidth, newHeight, fmt);
        using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(resizedImg))
        {
            gfx.CompositingQuality = CompositingQuality.HighSpeed;
            gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
            gfx.SmoothingMode = SmoothingMode.HighSpeed;
            gfx.DrawImage(img, 0, 0, newWidth, newHeight);
        }

        // The codec is chosen by extension, so a .jpg path is re-encoded as JPEG and a .png path
        // as PNG.
        ImageCodecInfo codecInfo = GetEncoderInfo(ImageFormat.Jpeg);

        if (filePath.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            codecInfo = GetEncoderInfo(ImageFormat.Png);

        // Quality defaults to 90 and is passed to the encoder as the long value that
        // EncoderParameter takes.
        var encoder = System.Drawing.Imaging.Encoder.Quality;
        var encoderParameters = new EncoderParameters(1);
        var encoderParameter = new EncoderParameter(encoder, (long)quality);
        encoderParameters.Param[0] = encoderParameter;

        // The source is disposed before saving because Image.FromFile keeps the file locked, which
        // would block writing to the same path.
        img.Dispose();
        resizedImg.Save(filePath, codecInfo, encoderParameters);
    }

    private static ImageCodecInfo GetEncoderInfo(ImageFormat format)
    {
        return ImageCodecInfo.GetImageDecoders().SingleOrDefault(c => c.FormatID == format.Guid);
    }

    /// <summary>
    /// Writes a scaled copy of filePath to thumbnailPath unless the source is missing or the
    /// thumbnail already exists. The result keeps the source's aspect ratio and covers at least
    /// minWidth by minHeight.
    /// </summary>
    public static void GenerateThumbnail(string filePath, string thumbnailPath, int minWidth, int minHeight, int quality = 90)
    {
        if (!File.Exists(filePath) || File.Exists(thumbnailPath))
            return;

        Bitmap img = null;

        // An unreadable or non-image file is logged and skipped instead of throwing.
        try
        {
            img = (Bitmap)System.Drawing.Image.FromFile(filePath);
        }
        catch (Exception e)
        {
            Debug.LogError("Error on create thumbnail : " + filePath + " : " + e.Message);
            return;
        }


        int srcWidth = img.Width;
        int srcHeight = img.Height;

        int newWidth = srcWidth;
        int newHeight = srcHeight;

        float ratio = (float)srcWidth / (float)srcHeight;

        // Width is set to minWidth and height follows the ratio; if that height is below
        // minHeight, height is raised and width follows. For example, 1000x500 into 200x200 gives
        // 200x100, then 400x200.
        newWidth = minWidth;
        newHeight = Mathf.RoundToInt(newWidth / ratio);

        if (newHeight < minHeight)
        {
            newHeight = minHeight;
            newWidth = Mathf.RoundToInt(newHeight * ratio);
        }

        PixelFormat fmt = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
        if (filePath.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            fmt = System.Drawing.Imaging.PixelFormat.Format32bppArgb;

        Bitmap resizedImg = new Bitmap(newWidth, newHeight, fmt);
        using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(resizedImg))
        {
            gfx.CompositingQuality = CompositingQuality.HighSpeed;
            gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
            gfx.SmoothingMode = SmoothingMode.HighSpeed;
            gfx.DrawImage(img, 0, 0, newWidth, newHeight);
        }

        ImageCodecInfo codecInfo = GetEncoderInfo(ImageFormat.Jpeg);

        if (filePath.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            codecInfo = GetEncoderInfo(ImageFormat.Png);

        var encoder = System.Drawing.Imaging.Encoder.Quality;
        var encoderParameters = new EncoderParameters(1);
        var encoderParameter = new EncoderParameter(encoder, (long)quality);
        encoderParameters.Param[0] = encoderParameter;

        img.Dispose();


        resizedImg.Save(thumbnailPath, codecInfo, encoderParameters);
    }



}
