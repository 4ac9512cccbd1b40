// Starts every local replacement of the kiosk's outside services on 127.0.0.1 (dotnet run --project stubs/Servers).
using System;
using System.Collections.Generic;
using System.Threading;

public static class Servers
{
    // Un serveur par service ; pSamples est le dossier publié par le serveur de contenu.
    public static List<IDisposable> StartAll(string pSamples)
    {
        List<IDisposable> lServers = new List<IDisposable>();
        lServers.Add(new ContentServer(pSamples, 8765));
        lServers.Add(new OrsServer(8766));
        lServers.Add(new WeatherServer(8768));
        lServers.Add(new OpenCloseServer(8769));
        lServers.Add(new MailServer(MailServer.DefaultFolder(), 2525));
        lServers.Add(new InstantSystemServer(8767));
        return lServers;
    }

    static void Main(string[] pArgs)
    {
        StartAll(pArgs.Length > 0 ? pArgs[0] : ContentServer.DefaultDataFolder());
        Console.WriteLine("Local servers started on 127.0.0.1: content 8765, ORS 8766, Instant System 8767, weather 8768, open/close 8769, mail 2525");
        Thread.Sleep(Timeout.Infinite);
    }
}
