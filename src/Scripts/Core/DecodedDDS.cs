/*
 * Reads DirectDraw Surface files from disk and splits them into a fixed 128-byte header and the
 * pixel payload that follows it. Header parsing takes width, height and a texture format from
 * fixed byte offsets. The combined readers load the whole file once, parse the info from its
 * leading bytes and copy everything after byte 128 out as the image data.
 */
using System.IO;
using UnityEngine;

public class DDSInfoAndData {
    public byte[] imageDataBytes;
    public int width;
    public int height;
    public TextureFormat format;

    public DDSInfoAndData(int w, int h, TextureFormat f, byte[] b){
        width = w;
        height = h;
        format = f;
        imageDataBytes = b;
    }
}

public class DDSInfo {
    public int width;
    public int height;
    public TextureFormat format;

    public DDSInfo(int w, int h, TextureFormat f){
        width = w;
        height = h;
        format = f;
    }
}

public static class DDSHandler {
    public static byte[] ReadDDSFile(string path) {
        byte[] _DDSBytes = File.ReadAllBytes(path);

        return _DDSBytes;
    }

    public static byte[] ReadDDSImageData(string path)
    {
        byte[] _DDSBytes;
        int DDS_HEADER_SIZE = 128;
        // Setting Position to 128 before reading skips the header, so only the payload is read
        // from disk.
        using (FileStream fileStream = new FileStream(path, FileMode.Open))
        {
            fileStream.Position = DDS_HEADER_SIZE;

            using(BinaryReader reader=new BinaryReader(fileStream))
            {
                // The byte count is the file length minus 128; a file of exactly 128 bytes yields
                // an empty array.
                _DDSBytes=reader.ReadBytes((int)fileStream.Length-DDS_HEADER_SIZE);
            }
        }
        return _DDSBytes;
    }

    public static byte[] ReadDDSFileHeader(string path)
    {
        byte[] _DDSHeaderBytes;
        int DDS_HEADER_SIZE=128;

        using (FileStream fileStream = new FileStream(path, FileMode.Open))
        {
            using(BinaryReader reader=new BinaryReader(fileStream))
            {
                // ReadBytes returns fewer than 128 bytes if the file is shorter, and
                // GetDDSInfoFromBytes would then index past the end.
                _DDSHeaderBytes=reader.ReadBytes(DDS_HEADER_SIZE);
            }
        }
        return _DDSHeaderBytes;
    }

    public static DDSInfo GetDDSInfoFromBytes (byte[] ddsHeaderBytes) {
        TextureFormat format;
        // Bytes 84 to 87 are combined most significant byte first into one int. One constant
        // selects DXT5 and the other DXT1, and any other value also falls back to DXT1.
        int i = 16777216 * ddsHeaderBytes[84] + 65536  * ddsHeaderBytes[85]+ 256 * ddsHeaderBytes[86] +ddsHeaderBytes[87];
        if (i == 1146639413) {
            format = TextureFormat.DXT5;
        }
        else if (i == 1146639409) {
            format = TextureFormat.DXT1;
        }
        else {
            format = TextureFormat.DXT1;
        }

        // Only two bytes per field are read, low byte first. For example, byte 12 = 0x00 and byte
        // 13 = 0x02 give a height of 512.
        int height = ddsHeaderBytes[13] * 256 + ddsHeaderBytes[12];
        int width = ddsHeaderBytes[17] * 256 + ddsHeaderBytes[16];

        return new DDSInfo(width, height, format);
    }

    public static DDSInfo ReadDDSInfoFromFile(string path){
        byte[] _DDSHeaderBytes = ReadDDSFileHeader(path);
        return GetDDSInfoFromBytes(_DDSHeaderBytes);
    }

    public static DDSInfoAndData GetDDSInfoAndDataFromBytes(byte[] ddsAllBytes){
        int bytesHeaderSize = 128;

        byte[] _DDSBytes = new byte[ddsAllBytes.Length - bytesHeaderSize];
        // The header is still parsed from the full array afterwards, so both steps read the same
        // buffer.
        System.Buffer.BlockCopy(ddsAllBytes, bytesHeaderSize, _DDSBytes, 0, _DDSBytes.Length);

        DDSInfo info = GetDDSInfoFromBytes(ddsAllBytes);
        return new DDSInfoAndData(info.width, info.height, info.format, _DDSBytes);
    }

    public static DDSInfoAndData ReadDDSInfoAndDataFromFile(string path)
    {
        byte[] ddsAllBytes = ReadDDSFile(path);
        return GetDDSInfoAndDataFromBytes(ddsAllBytes);
    }
}
