/*
 * These tests drive the loading screen and the scene loaders through a simulated host. Each test
 * resets the host, registers named scene builders, builds the screen the way the first scene holds
 * it, then advances time in fixed steps. It then checks the labels, the progress bar, the active
 * scene and which objects survived. The screen's panel and labels are wired while its GameObject
 * is inactive, so its start-up code sees every reference already set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoadingTests
{
    // The first scene as it holds the loading screen: the screen, its panel, labels and bar.
    static LoadingScreen BuildLoadingScreen(bool dontDestroy)
    {
        // Built inactive so the component's awake logic waits for SetActive(true) below, after the
        // callback has assigned every field.
        GameObject go = SceneKit.Inactive("LoadingScreen");
        GameObject panel = SceneKit.Inactive("Panel", go.transform);
        LoadingScreen screen = SceneKit.Add<LoadingScreen>(go, s =>
        {
            s.dontDestroy = dontDestroy;
            s.loadingScreen = panel;
            s.loadingLabel = SceneKit.Make<UILabel>("Label", null, panel.transform);
            s.progressBarUI = SceneKit.Make<UI2DSprite>("Bar", null, panel.transform);
            s.progressPercentLabelUI = SceneKit.Make<UILabel>("Percent", null, panel.transform);
        });
        // Activating runs the screen's start-up with the wired fields; with dontDestroy true the
        // screen is kept across scene loads, as the first test checks.
        go.SetActive(true);
        return screen;
    }

    /// <summary>
    /// The Hub builder sets this when that scene loads, so a non-null value proves the load ran;
    /// being static, it is cleared before use in the click test.
    /// </summary>
    static GameObject hubMarker;

    static void AddScenes()
    {
        // The Loading scene builds nothing, so loading it again clears scene objects and leaves
        // only what is kept.
        Host.AddScene("Loading", () => { });
        Host.AddScene("Hub", () => hubMarker = new GameObject("Hub"));
    }

    [Fact]
    public void StartingTheGame_LoadsTheHubBehindTheLoadingScreen()
    {
        Host.Reset();
        AddScenes();
        LoadingScreen screen = BuildLoadingScreen(true);
        SceneKit.Make<LoadSceneGame>("Loader", l => l.levelName = "Hub");
        Assert.Equal("加载中", screen.loadingLabel.text);

        // Trace in 0.4 s steps: after the first step the load has begun, after the second the bar
        // reads 30% (0.3), after the fourth the label has one dot and 90%, and the fifth finishes.
        Host.Step(0.4f);
        Assert.True(Application.isLoadingLevel);
        Host.Step(0.4f);
        Assert.True(screen.loadingScreen.activeSelf);
        Assert.Equal("30%", screen.progressPercentLabelUI.text);
        Assert.Equal(0.3f, screen.progressBarUI.fillAmount, 3);
        Host.Step(0.4f);
        Host.Step(0.4f);
        Assert.Equal("加载中.", screen.loadingLabel.text);
        Assert.Equal("90%", screen.progressPercentLabelUI.text);

        Host.Step(0.4f);
        Assert.False(Application.isLoadingLevel);
        Assert.True(hubMarker != null);
        Assert.Equal("Hub", SceneManager.GetActiveScene().name);
        // Unity's overloaded == treats a destroyed component as null, so this shows the kept
        // screen outlived the scene change while the Loader did not.
        Assert.True(screen != null);
        Assert.Null(GameObject.Find("Loader"));
        Assert.False(screen.loadingScreen.activeSelf);
        Assert.Equal("加载中", screen.loadingLabel.text);

        // Three more seconds in 0.5 s steps leave the bare prefix, so the dot animation stopped
        // with the load.
        Host.Run(3f, 0.5f);
        Assert.Equal("加载中", screen.loadingLabel.text);

        // A fresh load through a new Loader restarts the shown progress: two steps again give 30%
        // on the same kept screen.
        SceneManager.LoadScene("Loading");
        SceneKit.Make<LoadSceneGame>("Loader", l => l.levelName = "Hub");
        Host.Step(0.4f);
        Host.Step(0.4f);
        Assert.Equal("30%", screen.progressPercentLabelUI.text);
    }

    [Fact]
    public void LoadingScreen_ProgressOnlyMovesForward()
    {
        Host.Reset();
        LoadingScreen screen = BuildLoadingScreen(false);
        // The lower value is ignored; 0.999 then shows 99%, not 100%, so the percentage is cut,
        // not rounded.
        screen.UpdateProgress(0.5f);
        screen.UpdateProgress(0.25f);
        Assert.Equal("50%", screen.progressPercentLabelUI.text);
        Assert.Equal(0.5f, screen.progressBarUI.fillAmount, 3);
        screen.UpdateProgress(0.999f);
        Assert.Equal("99%", screen.progressPercentLabelUI.text);
    }

    [Fact]
    public void LoadingScreen_TheDotsCycleBackToThePrefix()
    {
        Host.Reset();
        LoadingScreen screen = BuildLoadingScreen(false);
        // Three seconds in 0.5 s steps reach three dots; one more second wraps back to the bare
        // prefix.
        screen.StartCoroutine(screen.LabelUpdate());
        Host.Run(3f, 0.5f);
        Assert.Equal("加载中...", screen.loadingLabel.text);
        Host.Run(1f, 0.5f);
        Assert.Equal("加载中", screen.loadingLabel.text);
    }

    [Fact]
    public void LoadingScreen_ASecondKeptScreenDestroysItselfAndAnUnkeptOneTakesOver()
    {
        Host.Reset();
        LoadingScreen first = BuildLoadingScreen(true);
        LoadingScreen second = BuildLoadingScreen(true);
        // The duplicate kept screen is gone one frame later and the first stays Instance; an
        // unkept screen then replaces Instance at once.
        Host.Step();
        Assert.True(second == null);
        Assert.Same(first, LoadingScreen.Instance);

        LoadingScreen third = BuildLoadingScreen(false);
        Assert.Same(third, LoadingScreen.Instance);
    }

    [Fact]
    public void LoadLevelOnClickAsync_LoadsItsLevelOnClick()
    {
        Host.Reset();
        AddScenes();
        LoadingScreen screen = BuildLoadingScreen(true);
        LoadLevelOnClickAsync button = SceneKit.Make<LoadLevelOnClickAsync>("Play", b => b.levelName = "Hub");
        hubMarker = null;

        // The click starts loading at once; 0.2 s later the hub exists, the button went with the
        // old scene and the kept screen remains.
        button.SendMessage("OnClick");
        Assert.True(Application.isLoadingLevel);
        Host.Run(0.2f);
        Assert.False(Application.isLoadingLevel);
        Assert.True(hubMarker != null);
        Assert.True(button == null);
        Assert.True(screen != null);
    }
}
