// Stand-in for the ski area's open/closed feed: a compact JSON object {"<id>":true|false} computed at each request from
// OpenCloseServer.csv (ids and daily opening hours: open when the local time is inside them), non-ASCII escaped as \uXXXX.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.Json;

public class OpenCloseServer : LocalServer
{
    readonly List<(string Id, int Opens, int Closes)> mHours = new List<(string, int, int)>();

    public OpenCloseServer(int pPort) : base(pPort)
    {
        foreach (string lLine in File.ReadAllLines(DataFile()))
        {
            if (lLine.Length == 0 || lLine[0] == '#')
                continue;
            string[] f = lLine.Split(';');
            mHours.Add((f[0], Minutes(f[1]), Minutes(f[2])));
        }
        Start();
    }

    protected override void Serve(HttpListenerContext pContext)
    {
        int lNow = (int)DateTime.Now.TimeOfDay.TotalMinutes;
        var lOpen = new Dictionary<string, bool>();
        foreach (var lHours in mHours)
            lOpen[lHours.Id] = lNow >= lHours.Opens && lNow < lHours.Closes;
        byte[] lBody = JsonSerializer.SerializeToUtf8Bytes(lOpen);
        pContext.Response.ContentType = "application/json";
        pContext.Response.OutputStream.Write(lBody, 0, lBody.Length);
    }

    // "HH:mm" en minutes depuis minuit ("24:00" pour la fin de la journée)
    static int Minutes(string pTime) => int.Parse(pTime.Split(':')[0]) * 60 + int.Parse(pTime.Split(':')[1]);

    static string DataFile([CallerFilePath] string pSource = "") => Path.ChangeExtension(pSource, ".csv");
}
