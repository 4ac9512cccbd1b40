/*
 * Installs a font file on Windows by copying it into the system fonts folder and adding a registry
 * entry, each through an elevated cmd.exe call. Nothing happens if a file of the same name is
 * already in the fonts folder or the source file does not exist. Problems are only logged.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

internal class FontManager {
    internal static void InstallFont(string fontFile) {
        string fontDestination = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts), Path.GetFileName(fontFile));
        if (File.Exists(fontDestination)){
            return;
        }
        
        if (File.Exists(fontFile))
        {
            // The path is placed inside double quotes on a cmd line, where a quote would end the
            // argument and a percent sign would start variable expansion.
            if (fontFile.IndexOfAny(new[] { '"', '%' }) >= 0)
            {
                Debug.LogError("Font file path contains unsupported characters");
                return;
            }
            try
            {
                LaunchCmd(string.Format("copy /Y \"{0}\" \"%WINDIR%\\Fonts\" ", fontFile));
                // Success is checked by the file's presence because LaunchCmd gives back no exit
                // code.
                if (!File.Exists(fontDestination))
                {
                    Debug.LogError("Font file could not be copied to the fonts folder");
                    return;
                }
                FileInfo lFileInfo = new FileInfo(fontFile);
                // The registry value name is the file name without extension, and its data is the
                // file name with extension.
                LaunchCmd(string.Format("reg add \"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Fonts\" /v \"{0}\" /t REG_SZ /d \"{1}\" /f", Path.GetFileNameWithoutExtension(fontFile), lFileInfo.Name));
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                Debug.LogError("Font installation was not permitted: " + e.Message);
                return;
            }
            Debug.LogWarning("Font installed but not visible before a computer or session restart");
        }
    }

    /// <summary>
    /// Runs the command through cmd /c with the runas verb, which needs UseShellExecute, and blocks
    /// until it exits when a process was returned.
    /// </summary>
    public static void LaunchCmd(string pCmd)
    {
        ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe")
        {
            Arguments = string.Format("/c {0}", pCmd)
        };


        Debug.Log(startInfo.Arguments);

        startInfo.UseShellExecute = true;
        startInfo.Verb = "runas";

        Process lProcess = Process.Start(startInfo);
        if (lProcess != null)
        {
            lProcess.WaitForExit();
        }
    }
}
