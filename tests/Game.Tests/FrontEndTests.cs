// Title screen, menu navigation, player name, host, join, settings.
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Front-end tests drive the title, menu, name, network and settings scripts through the helpers
/// and key presses, then check panel activity, texts and network state.
/// </summary>
public class FrontEndTests : World
{
    /// <summary>
    /// Builds a title screen whose fade group starts at 0 alpha, with a front transition that runs
    /// at speed 2.
    /// </summary>
    static CanvasGroup BuildTitle(out StartScreen_Menu title)
    {
        CanvasGroup fade = Add<CanvasGroup>("FrontFade");
        fade.alpha = 0;
        Add<TransitionScreenFront>("TransitionFront", null, ("canvasGroup", fade), ("speed", 2f));
        TransitionScreenApplier applier = Add<TransitionScreenApplier>("Applier", null, ("transitionIsFront", true));
        title = Add<StartScreen_Menu>("StartScreen", null, ("transitionScreen", applier));
        return fade;
    }

    [Fact]
    public void TitleFadesInOnFirstLoadOnlyAndSpaceOrEnterContinues()
    {
        CanvasGroup fade = BuildTitle(out StartScreen_Menu title);
        int continued = 0;
        On(title, "continueEvent", () => continued++);
        Frames(1);
        // On first load the fade jumps to 1 and then falls at 2 per second: after one frame it is
        // about 0.967, and it reaches 0 after 0.5 s.
        Assert.InRange(fade.alpha, 0.9f, 1f);
        Seconds(0.6f);
        Assert.Equal(0f, fade.alpha);

        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        fade = BuildTitle(out title);
        On(title, "continueEvent", () => continued++);
        Frames(2);
        Assert.Equal(0f, fade.alpha);

        Press(KeyCode.Space);
        Press(KeyCode.Return);
        Frames(1);
        // A count of 2 means each of the two keys continued exactly once.
        Assert.Equal(2, continued);
    }

    /// <summary>
    /// Builds an inactive panel whose open and close events switch it on and off, so activeSelf
    /// shows what the menu opened.
    /// </summary>
    static GameObject Panel(string name, MenuManager _ = null)
    {
        GameObject go = Obj(name, null, false);
        MenuPanel panel = go.AddComponent<MenuPanel>();
        On(panel, "OpenEvents", () => go.SetActive(true));
        On(panel, "CloseEvents", () => go.SetActive(false));
        return go;
    }

    /// <summary>
    /// Same as Panel, but as a MenuPopup.
    /// </summary>
    static GameObject Popup(string name)
    {
        GameObject go = Obj(name, null, false);
        MenuPopup popup = go.AddComponent<MenuPopup>();
        On(popup, "OpenEvents", () => go.SetActive(true));
        On(popup, "CloseEvents", () => go.SetActive(false));
        return go;
    }

    [Fact]
    public void MenuStackOpensPanelsAndPopupsAndEscapeGoesBack()
    {
        GameObject start = Panel("Start"), main = Panel("Main"), play = Panel("Play");
        GameObject quit = Popup("QuitPopup"), name = Popup("NamePopup");
        MainMenu_Quit_Popup quitPopup = quit.AddComponent<MainMenu_Quit_Popup>();
        MenuManager menu = Add<MenuManager>("MenuManager", null, ("startMenu", start), ("defaultMenu", main), ("quitPopup", quit));
        Frames(1);
        // The start menu opens on the first frame.
        Assert.True(start.activeSelf);

        // Going back from the start menu does not open the quit popup.
        menu.BackToPreviousMenu();
        Assert.False(quit.activeSelf);

        // Opening main this way drops start from the stack, so later going back ends at main, not
        // start.
        menu.OpenMenuRemovePrevFromStack(main);
        Assert.False(start.activeSelf);
        Assert.True(main.activeSelf);
        menu.OpenMenu(play);
        menu.OpenPopup(name);
        // Opening play hides main, and the popup opens over play without hiding it.
        Assert.True(play.activeSelf && name.activeSelf && !main.activeSelf);

        // Each Escape goes back one level: first the popup closes, then play closes and main
        // returns.
        Press(KeyCode.Escape);
        Assert.False(name.activeSelf);
        Assert.True(play.activeSelf);
        Press(KeyCode.Escape);
        Assert.False(play.activeSelf);
        Assert.True(main.activeSelf);

        menu.BackToPreviousMenu();
        // Going back from the default menu opens the quit popup.
        Assert.True(quit.activeSelf);
        quitPopup.QuitGame();
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void TypedNameBecomesThePlayerNameAndPrefillsPlayOnline()
    {
        TMP_InputField nameField = Add<TMP_InputField>("NameField");
        MainMenu_ChangeName_Popup popup = Add<MainMenu_ChangeName_Popup>("ChangeName", null, ("nameInputField", nameField));
        On(popup, "enterEvents", () => popup.ChangeName(nameField));
        popup.InitNameInputField();
        // With no name stored yet, the field is prefilled with "Player".
        Assert.Equal("Player", nameField.text);

        nameField.text = "Ripley";
        Press(KeyCode.Return);
        Assert.Equal("Ripley", NetworkPlayerData.Instance.PlayerName);

        TMP_InputField playField = Add<TMP_InputField>("PlayerNameField");
        Add<PlayOnlinePanel>("PlayOnline", null, ("playerNameInputField", playField));
        Frames(1);
        // The Play Online panel copies the stored name into its own field on its first frame.
        Assert.Equal("Ripley", playField.text);
    }

    static NetworkManager Manager() => Add<NetworkManager>("NetworkManager");

    [Fact]
    public void HostStartsServerAndClientOnce()
    {
        NetworkManager manager = Manager();
        NetworkMainMenu menu = Add<NetworkMainMenu>("NetworkMainMenu", null, ("manager", manager));
        Frames(1);
        menu.HostGame();
        Assert.True(NetworkServer.active);
        Assert.True(NetworkClient.active);
        Assert.True(NetworkClient.isConnected);
        int connections = NetworkServer.connections.Count;
        menu.HostGame();
        // A second HostGame call adds no connection.
        Assert.Equal(connections, NetworkServer.connections.Count);
    }

    [Fact]
    public void JoinWithNoServerFailsAndJoinToLocalhostConnects()
    {
        NetworkManager manager = Manager();
        NetworkMainMenu network = Add<NetworkMainMenu>("NetworkMainMenu", null, ("manager", manager));
        GameObject join = Obj("JoinPanel"), connecting = Obj("ConnectingPanel", null, false);
        MainMenu mainMenu = Add<MainMenu>("MainMenu", null, ("startPanel", join));
        TMP_Text errorText = Add<TextMeshProUGUI>("ErrorText");
        NetworkErrorMessage error = Add<NetworkErrorMessage>("Error", null, ("errorText", errorText));
        TMP_Text connectingText = Add<TextMeshProUGUI>("ConnectingText");
        ConnectingOnlinePanel panel = connecting.AddComponent<ConnectingOnlinePanel>();
        Set(panel, "networkManager", manager); Set(panel, "mainMenu", mainMenu); Set(panel, "joinOnlinePanel", join);
        Set(panel, "connectingText", connectingText); Set(panel, "connectionFailedErrorMessage", error);
        TMP_InputField address = Add<TMP_InputField>("Address");
        Frames(1);

        // A host name under the reserved .invalid domain never resolves, so the join must fail.
        address.text = "nohost.invalid";
        network.UpdateJoinNetworkAddress(address);
        network.JoinGame();
        mainMenu.OpenPanel(connecting);
        Frames(1);
        Assert.Equal("Connecting to nohost.invalid .", connectingText.text);
        Seconds(3f);
        Assert.False(NetworkClient.active);
        Assert.True(join.activeSelf);
        Assert.False(connecting.activeSelf);
        // Within 3 s the failed join stops the client, returns to the join panel and shows the
        // error text.
        Assert.Equal("ERROR : Connection failed !", errorText.text);

        NetworkManager server = manager;
        // The same manager starts serving, so a join to localhost connects within a second.
        server.StartServer();
        address.text = "localhost";
        network.UpdateJoinNetworkAddress(address);
        network.JoinGame();
        Seconds(1f);
        Assert.True(NetworkClient.isConnected);
    }

    [Fact]
    public void SettingsReachControlsAndPostProcess()
    {
        ControlSettingsManager controls = Add<ControlSettingsManager>("Controls", null, ("mouseSentivity", 1f));
        // The volume is built inactive so its profile already holds LiftGammaGain when PostProcess
        // wakes.
        GameObject volumeGo = Obj("PostProcess", null, false);
        Volume volume = volumeGo.AddComponent<Volume>();
        volume.profile = ScriptableObject.CreateInstance<VolumeProfile>();
        volume.profile.Add<LiftGammaGain>();
        volumeGo.AddComponent<PostProcess>();
        volumeGo.SetActive(true);

        // Unity sliders default to 0..1, so the max of 10 admits 3.5 and the min of -1 admits
        // -0.5.
        Slider sensi = Add<Slider>("Sensi", null, ("m_MaxValue", 10f));
        Slider gamma = Add<Slider>("Gamma", null, ("m_MinValue", -1f));
        Slider gain = Add<Slider>("Gain", null, ("m_MinValue", -1f));
        GameObject panel = Obj("Settings", null, false);
        InGameSettings settings = panel.AddComponent<InGameSettings>();
        Set(settings, "slideSensi", sensi); Set(settings, "slideGamma", gamma); Set(settings, "slideGain", gain);
        panel.SetActive(true);
        Assert.Equal(1f, sensi.value);

        sensi.value = 3.5f;
        gamma.value = 0.25f; settings.SetGamma();
        gain.value = -0.5f; settings.SetGain();
        // Sensitivity is checked only after the panel closes; gamma and gain were applied by their
        // setters.
        panel.SetActive(false);
        Assert.Equal(3.5f, controls.mouseSentivity);
        Assert.Equal(0.25f, PostProcess.instance.GetGammaAlpha().w);
        Assert.Equal(-0.5f, PostProcess.instance.GetGainAlpha().w);

        panel.SetActive(true);
        // Reopening the panel reads the stored gamma and gain back into the sliders.
        Assert.Equal(0.25f, gamma.value);
        Assert.Equal(-0.5f, gain.value);
    }
}
