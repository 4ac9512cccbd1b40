/*
 * Checks that ConfigurationManager reads config.json and terrainData.txt from temporary files: the
 * template, the languages, the module switches, the defaults for absent keys and the converted
 * values.
 */
using System.IO;
using System.Reflection;
using Xunit;

public class ConfigurationTest
{
    [Fact]
    public void ReadsConfigAndTerrainData()
    {
        using TempData lData = new TempData("config/terrainData.txt", "# monde\nforestFilePath = forest.png\ndetail = 80\n",
            "config/config.json", "{\"template\":\"Evlalin\",\"languages\":[\"fr\",\"en\"],\"POIModule\":false,\"JourneyModule\":true,\"nearPlane\":\"0.3\"}");
        // Clears the private static instance so the next getter builds a new one from these files,
        // not from an earlier test's.
        typeof(ConfigurationManager).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Assert.Equal("Evlalin", ConfigurationManager.GetTemplate());
        Assert.Equal(new[] { "fr", "en" }, ConfigurationManager.GetLanguages());
        Assert.False(ConfigurationManager.GetModuleActivation("POIModule"));
        Assert.True(ConfigurationManager.GetModuleActivation("JourneyModule", false));
        // ZoneModule is absent from config.json, yet it reads as active.
        Assert.True(ConfigurationManager.GetModuleActivation("ZoneModule"));
        Assert.False(ConfigurationManager.ContainsKey("timeout"));
        Assert.Equal(15, ConfigurationManager.Timeout);
        // The relative path resolves against the current directory.
        Assert.Equal(Path.GetFullPath("forest.png"), ConfigurationManager.forestFilePath);
        Assert.Equal(80, ConfigurationManager.maxTileNbrToLoadPerFrame);
        Assert.Equal(0.3f, ConfigurationManager.GetNearPlane());
    }
}
