using System;

public class LoadingManager
{
    public static bool isDownloading;

    public static void SetInfo(string pMessage) => throw new NotImplementedException();

    public static void SetMainCompletion(float pCompletion) => throw new NotImplementedException();

    public static void SetSecondCompletion(float pCompletion) => throw new NotImplementedException();

    public static void Close() => throw new NotImplementedException();
}
