// Stand-in for the terrain maker's World assembly (terrainData.txt rgb_data_path in a "Manual" world): the component that
// ManualWorld adds to the terrain and drives by SendMessage. It keeps and logs the season; nothing is drawn.
using UnityEngine;

public class World : MonoBehaviour
{
    public string season;

    void Setup() => SetSummerMode();

    void SetSummerMode() => SetSeason("summer");

    void SetWinterMode() => SetSeason("winter");

    void SetSeason(string pSeason)
    {
        season = pSeason;
        Debug.Log("World: " + pSeason);
    }
}
