/*
 * Tests the main menu's request to the server under changing reachability and loaded level. It
 * also tests a rate button that waits for game settings, AdjustUI's root height at two screen
 * sizes, and the other-games panel. The panel fixture builds a camera, an inactive icon prefab, a
 * panel with its icon strip and scrollbar, and a provider of twelve games, then steps once. Its
 * tests open the panel through a queued server answer or Show, close it by taps, feed it game-data
 * events, and read icon positions, textures and colliders.
 */
using System.Collections.Generic;
using System.Linq;
using ND.ClientServer;
using UnityEngine;
using Xunit;

/// <summary>Counts the server's answers that reach the menu.</summary>
[RequireComponent(typeof(AutoResponseSubscriber))]
public class Answers : MonoBehaviour
{
    /// <summary>
    /// This is the number of MainMenu/show answers delivered to this object.
    /// </summary>
    public int Count;

    [ResponseHandler("MainMenu", "show")]
    void HandleShow() { ++Count; }
}

public class MenuTests : SceneTest
{
    /// <summary>
    /// Steps one frame so components react to the new reachability before the test asserts.
    /// </summary>
    static void Network(bool on)
    {
        Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        EngineHost.Step();
    }

    [Fact]
    public void MainMenuReportsUntilTheServerHasAnswered()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        var answers = Make("menu", typeof(MainMenuController), typeof(AppLaunchState), typeof(Answers)).GetComponent<Answers>();
        EngineHost.Step();
        // Offline, the request made at start is dropped, as the log shows.
        AssertLogged("request 'MainMenu/show' is dropped");
        // Going online while another level is loaded brings no answer to the menu.
        Application.loadedLevel = 1;
        Network(true);
        Assert.Equal(0, answers.Count);

        Network(false);
        // Back on level 0, reconnecting brings exactly one answer, and a further reconnect brings
        // none.
        Application.loadedLevel = 0;
        Network(true);
        Assert.Equal(1, answers.Count);
        Network(false);
        Network(true);
        Assert.Equal(1, answers.Count);
    }

    [Fact]
    public void RateButtonWaitsForTheGameSettings()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        var button = Make("rate", typeof(BoxCollider), typeof(ButtonDoRate));
        EngineHost.Run(0.1f);
        // After 0.1 s offline, the button's collider is still off and the settings aren't ready.
        Assert.False(button.collider.enabled);
        Assert.False(Singleton<GameInfo>.Instance.GameSettingsIsReady);

        // One step online is enough for the button's collider to be enabled.
        Network(true);
        Assert.True(button.collider.enabled);
    }

    [Fact]
    public void AdjustUIScalesTheRootToTheScreen()
    {
        Screen.SetResolution(1920, 1080, false);
        var wide = Make<AdjustUI>();
        EngineHost.Step();
        Screen.SetResolution(1024, 768, false);
        var classic = Make<AdjustUI>();
        EngineHost.Step();
        // Both heights fit 1024 × height ÷ width: 1024 × 1080 ÷ 1920 = 576, and 1024 × 768 ÷ 1024
        // = 768.
        Assert.Equal(576, wide.GetComponent<UIRoot>().manualHeight);
        Assert.Equal(768, classic.GetComponent<UIRoot>().manualHeight);
    }
}

/// <summary>The "other games" panel of the menu, with twelve games, two icon lines of six.</summary>
public class OtherGamesPanelTests : SceneTest
{
    readonly OtherGamesPanel2 Panel;
    readonly UIOtherGamesPanel Strip;
    /// <summary>
    /// These are two distinct textures, so Assert.Same can tell the loaded icon from the default
    /// one.
    /// </summary>
    readonly Texture Default = new Texture2D(1, 1), Icon = new Texture2D(1, 1);

    public OtherGamesPanelTests()
    {
        var camera = Make("camera", typeof(Camera), typeof(UICamera));
        camera.tag = "MainCamera";
        camera.camera.orthographicSize = 384;
        camera.transform.position = new Vector3(0, 0, -100);
        Make<InputEvents>();

        // The prefab is a template left inactive. Its collider starts off, and the tests expect
        // every icon's collider off until the panel opens.
        var prefab = Inactive("icon", typeof(OtherGameIcon2), typeof(UIOtherGameIcon), typeof(BoxCollider), typeof(MeshRenderer));
        prefab.renderer.material = new Material("");
        prefab.collider.enabled = false;
        prefab.GetComponent<UIOtherGameIcon>().IsEnabled = true;
        prefab.transform.localPosition = new Vector3(0, 80, 0);
        var panel = Inactive("panel", typeof(OtherGamesPanel2), typeof(UIPanel), typeof(FadeUiHelper));
        Panel = panel.GetComponent<OtherGamesPanel2>();
        Panel.Panel = panel.GetComponent<UIPanel>();
        Panel.FadeHelper = panel.GetComponent<FadeUiHelper>();
        Panel.OtherGameIconPrefab = prefab;
        Panel.DefaultIconTexture = Default;
        Panel.Background = Make("background", typeof(BoxCollider));
        // The background is a 600 × 300 box at the origin, so Tap(100, 0) falls inside it and
        // Tap(0, 300) outside.
        Panel.Background.transform.localScale = new Vector3(600, 300, 1);
        var strip = Inactive("strip", typeof(UIOtherGamesPanel));
        strip.transform.parent = panel.transform;
        Strip = strip.GetComponent<UIOtherGamesPanel>();
        Strip.Scrollbar = Make<UIScrollBar>();
        Panel.GameIconsRoot = strip.transform;
        strip.SetActive(true);
        panel.SetActive(true);

        var games = Inactive("games", typeof(OtherGamesDataProvider2));
        // Only the first of the twelve games has an icon, so the rest show DefaultIconTexture.
        games.GetComponent<OtherGamesDataProvider2>().Games = Enumerable.Range(1, 12).Select(i =>
            new OtherGamesDataProvider2.GameEntry { Uid = "g" + i, Title = "Game " + i, Icon = i == 1 ? Icon : null }).ToList();
        games.SetActive(true);
        EngineHost.Step();
    }

    OtherGameIcon2[] Icons { get { return Panel.GameIconsRoot.GetComponentsInChildren<OtherGameIcon2>(); } }

    void Advert()
    {
        // Queues the server's reply to MainMenu/show so that the request below receives it.
        GameServer.Queue("MainMenu", "show", "Advert", "showOtherGames");
        ServerInteraction.Instance.DoRequest("MainMenu", "show");
    }

    static void Tap(float x, float y)
    {
        // Offsets are from the screen centre (512, 384), which is the world origin for this
        // camera. Press and release fall on separate frames.
        EngineHost.SetMouse(new Vector3(512 + x, 384 + y), true);
        EngineHost.Step();
        EngineHost.SetMouse(new Vector3(512 + x, 384 + y), false);
        EngineHost.Step();
    }

    [Fact]
    public void TheServersAdvertOpensThePanelAndItsStripScrolls()
    {
        Assert.Equal(12, Icons.Length);
        Assert.All(Icons, i => Assert.False(i.collider.enabled));
        float asked = Time.realtimeSinceStartup;
        Advert();
        EngineHost.Run(1.4f);
        // The panel is still shut 1.4 s after the advert and open by 2 s.
        Assert.False(Panel.IsOpened);
        EngineHost.Run(0.6f);

        Assert.True(Panel.IsOpened);
        Assert.Equal(1f, Panel.Panel.alpha);
        AssertLogged("Statistics event: OtherGamesPanelOpened");
        // The recorded show time lies 1.5 to 1.55 s after the request.
        Assert.InRange(AdDisplayController.LastAdvertShowedTime - asked, 1.5f, 1.55f);
        // In Rows order there are six icons per line, 170 apart. Index 11 is column 11 mod 6 = 5,
        // so x = 5 × 170 = 850, on the second line at y -80.
        Assert.Equal(new Vector3(850, -80, 0), Icons[11].transform.localPosition);
        Assert.All(Icons, i => Assert.True(i.collider.enabled));
        Assert.Same(Icon, Icons[0].renderer.material.mainTexture);
        Assert.Same(Default, Icons[1].renderer.material.mainTexture);

        Panel.ScrollNext();
        EngineHost.Run(1.5f);
        // One ScrollNext moves the strip to its end, two columns of 170 to the left (-340), with
        // the scrollbar at 1.
        Assert.Equal(-340, Strip.transform.localPosition.x, 1);
        Assert.Equal(1, Strip.Scrollbar.value, 2);
        Panel.ScrollPrev();
        EngineHost.Run(1.5f);
        Assert.Equal(0, Strip.transform.localPosition.x, 1);

        var icon = Icons[3].gameObject;
        icon.SendMessage("OnDragStart");
        icon.SendMessage("OnDrag", new Vector2(-1000, 0));
        Assert.Equal(-340, Strip.transform.localPosition.x);
        EngineHost.Run(0.2f);
        Assert.Equal(1, Strip.Scrollbar.alpha, 2);
        icon.SendMessage("OnDrag", new Vector2(130, 0));
        EngineHost.Run(0.6f);
        icon.SendMessage("OnDragEnd");
        EngineHost.Run(0.6f);
        // A drag of 1000 to the left stops at -340; the next drag of 130 leaves -210, and on
        // release the strip settles at -170.
        Assert.Equal(-170, Strip.transform.localPosition.x, 1);
    }

    [Fact]
    public void ThePanelClosesOnATouchOutsideAndOpensByItselfOnce()
    {
        var gate = Singleton<ParentalControl2>.Instance;
        var other = Make<FadeUiHelper>();
        // While another window is open, the advert does not open the panel.
        Singleton<OpenedWindowManager>.Instance.OpenWindow(other);
        Advert();
        EngineHost.Run(1.6f);
        Assert.False(Panel.IsOpened);
        Singleton<OpenedWindowManager>.Instance.CloseWindow(other);
        Panel.IconPositionOrder = OtherGamesPanel2.IconPositionOrderType.Columns;
        Panel.Show();
        // Columns order puts the second icon under the first, at (0, -80).
        Assert.Equal(new Vector3(0, -80, 0), Icons[1].transform.localPosition);

        // A tap inside the background leaves the panel open, and so does a tap outside while the
        // ParentalControl2 gate is open. Only an outside tap with the gate shut closes it.
        Tap(100, 0);
        gate.IsOpened = true;
        Tap(0, 300);
        Assert.True(Panel.IsOpened);
        gate.IsOpened = false;
        Tap(0, 300);
        Assert.False(Panel.IsOpened);
        // Closing disables every icon collider and fades alpha to 0 within 0.5 s; a later advert
        // no longer opens the panel.
        Assert.All(Icons, i => Assert.False(i.collider.enabled));
        EngineHost.Run(0.5f);
        Assert.Equal(0f, Panel.Panel.alpha);
        Advert();
        EngineHost.Run(1.6f);
        Assert.False(Panel.IsOpened);

        GEvents.ActionEvent<OtherGamesEvents2.GamesDataLoaded>.Call(new OtherGamesEvents2.GamesDataLoaded {
            GameEntries = new List<OtherGamesDataProvider2.GameEntry> { new OtherGamesDataProvider2.GameEntry { Uid = "new", Title = "Game 2" } } });
        GEvents.ActionEvent<OtherGamesEvents2.GameIconLoaded>.Call(new OtherGamesEvents2.GameIconLoaded { Uid = "new", TextureIcon = Icon });
        // New game data keeps twelve icons. The icon loaded for uid new shows on the second icon,
        // and an unknown uid only logs.
        Assert.Equal(12, Icons.Length);
        Assert.Same(Icon, Icons[1].renderer.material.mainTexture);
        GEvents.ActionEvent<OtherGamesEvents2.GameIconLoaded>.Call(new OtherGamesEvents2.GameIconLoaded { Uid = "unknown", TextureIcon = Icon });
        AssertLogged("game entry isn't exist: 'unknown'");
    }
}
