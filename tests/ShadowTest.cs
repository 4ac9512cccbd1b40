// Ombres de défilement (ShadowScript) sur la liste d'Évlalin : la barre de défilement que le ScrollRect mène règle leur opacité.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShadowTest
{
    /// <summary>
    /// This reads the alpha of a shadow image under the DynamicMenu of the Evlalin canvas.
    /// </summary>
    static float Alpha(string pShadow) => GameObject.Find("EvlalinCanvas(Clone)/MainMenu/DynamicMenu/Shadows/" + pShadow).GetComponent<Image>().color.a;

    [Fact]
    public void ShadowsFollowTheScrollOfALongList()
    {
        Kiosk.Boot("Evlalin");
        Kiosk.TapAttractAway();
        // A scrollbar size of 1 means the first list fits on screen, so both shadows are hidden.
        Assert.Equal(1, GameObject.Find("EvlalinCanvas(Clone)/MainMenu/DynamicMenu/Scrollbar").GetComponent<Scrollbar>().size);
        Assert.Equal(0, Alpha("TopShadow"));
        Assert.Equal(0, Alpha("BottomShadow"));

        ScrollRect lScroll = GameObject.Find("EvlalinCanvas(Clone)/MainMenu/DynamicMenu/ScrollView").GetComponent<ScrollRect>();
        // Tapping the third entry opens a list of 16 items, which is at its top. Only the bottom
        // shadow shows.
        Assert.True(Engine.Click(lScroll.content.GetChild(2).gameObject));
        Engine.Run(60);
        Assert.Equal(16, lScroll.content.childCount);
        Assert.Equal(0, Alpha("TopShadow"));
        Assert.Equal(1, Alpha("BottomShadow"));

        Vector2 lFrom = new Vector2(960, 600);
        Engine.SetMouse(lFrom, true);
        // The drag goes 600 px up in 60 px steps, one frame per step. Then the finger lifts, and
        // the 90 frames let the scroll settle at the bottom, position 0.
        for (int i = 1; i <= 10; i++)
        {
            Engine.SetMouse(lFrom + new Vector2(0, 60 * i), true);
            Engine.Step();
        }
        Engine.SetMouse(lFrom + new Vector2(0, 600), false);
        Engine.Run(90);
        Assert.Equal(0, lScroll.verticalNormalizedPosition, 3);
        // At the bottom, the top shadow is nearly opaque and the bottom one nearly clear.
        Assert.Equal(0.99f, Alpha("TopShadow"), 3);
        Assert.Equal(0.01f, Alpha("BottomShadow"), 3);
        Assert.Empty(Engine.Errors);
    }
}
