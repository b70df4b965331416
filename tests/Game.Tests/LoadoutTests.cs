// Loadouts in the main menu: browse, edit with both menu sets, save and load through PlayerPrefs.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its own handlers, scene objects and menus through the World helpers and runs
/// frames itself with Frames, so any work a component does on a frame only happens where the test
/// asks for it.
/// </summary>
public class LoadoutTests : World
{
    /// <summary>GunHandler, MenuGunHandler (gun models with a sight mount) and LoadoutHandler, started.</summary>
    static void Handlers()
    {
        // GunHandler comes first: the menu handler, the loadouts and every later GetGun, GetSight
        // and GetGunLogo call in these tests read it through GunHandler.instance.
        Arsenal.Handler();
        MenuGunHandler menu = Arsenal.MenuHandler();
        foreach (var (gun, _, _) in Arsenal.Guns)
        {
            // The menu model of each gun is read from the MenuGunHandler member named pf_ plus the
            // gun name, e.g. pf_AK for AK; only the first tuple element of Arsenal.Guns is used.
            GameObject model = Get<GameObject>(menu, "pf_" + gun);
            // The sight test later reads the children of this SightPoint through
            // env.primaryWeaponGO's Menu_Weapon, so every menu model needs the component and the
            // point.
            model.AddComponent<Menu_Weapon>().sightPoint = Obj("SightPoint", model).transform;
        }
        // LoadoutHandler is built after both gun handlers, and one frame then runs so all three
        // are started before a test touches them.
        Arsenal.Loadouts();
        Frames(1);
    }

    static Loadout_Environement Environement(out GameObject[] points)
    {
        // One object per slot, in the order primary, secondary, grenade 1 to 3; the same array
        // goes back through points, so Models reports the slots in this order, e.g. AK, PX9, HE,
        // Smoke, Flash for the first default loadout.
        GameObject[] p = points = new[] { "Primary", "Secondary", "Grenade1", "Grenade2", "Grenade3" }.Select(n => Obj(n + "Point")).ToArray();
        return Add<Loadout_Environement>("LoadoutEnvironement", null, ("primaryWeaponParent", p[0]), ("secondaryWeaponParent", p[1]),
            ("grenade1Parent", p[2]), ("grenade2Parent", p[3]), ("grenade3Parent", p[4]));
    }

    /// <summary>
    /// Lists only the direct children of the point (enumerating a Transform yields its direct
    /// children), strips the " Menu Model(Clone)" suffix and joins them with commas, so a child
    /// named "AK Menu Model(Clone)" reads "AK" and a point with no children reads "".
    /// </summary>
    static string Shown(GameObject point) => string.Join(",", point.transform.Cast<Transform>().Select(t => t.name.Replace(" Menu Model(Clone)", "")));
    static string[] Models(GameObject[] points) => points.Select(Shown).ToArray();

    /// <summary>A menu as the scene holds it: its MenuPanel if it reads one, each text, image and panel field given its own object.</summary>
    static T Menu<T>(params (string field, object value)[] fields) where T : MonoBehaviour
    {
        // Created through Obj with false and only activated once every field is filled, so
        // anything the menu runs on being enabled finds its references set.
        GameObject go = Obj(typeof(T).Name, null, false);
        // GetField with Instance and NonPublic only finds a non-public field, so a menu with a
        // public menuPanel field gets no MenuPanel from here; the panel is added before T so it is
        // already on the object next to the menu.
        if (typeof(T).GetField("menuPanel", BindingFlags.Instance | BindingFlags.NonPublic) != null) go.AddComponent<MenuPanel>();
        T menu = go.AddComponent<T>();
        // DeclaredOnly limits this to T's own fields, and the match is on the exact field type: a
        // field typed TextMeshProUGUI, Button or any other type is left unset and has to come in
        // through the fields argument; each matched field gets a child named after it.
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            if (f.FieldType == typeof(TMP_Text)) f.SetValue(menu, Add<TextMeshProUGUI>(f.Name, go));
            else if (f.FieldType == typeof(Image)) f.SetValue(menu, Add<Image>(f.Name, go));
            else if (f.FieldType == typeof(RectTransform)) f.SetValue(menu, Add<Image>(f.Name, go).rectTransform);
            else if (f.FieldType == typeof(GameObject)) f.SetValue(menu, Obj(f.Name, go, false));
        // Explicit values are set after the generated ones, so a field given here replaces the
        // object made for it above.
        foreach (var (f, v) in fields) Set(menu, f, v);
        go.SetActive(true);
        return menu;
    }

    static string Text(object menu, string field) => Get<TMP_Text>(menu, field).text;
    static string[] Texts(object menu, params string[] fields) => fields.Select(f => Text(menu, f)).ToArray();
    /// <summary>
    /// Name, category, type: the order in which the assertions list a primary weapon's texts.
    /// </summary>
    static readonly string[] Primary = { "primaryWeaponName", "primaryWeaponCategorie", "primaryWeaponType" };
    /// <summary>
    /// Grenade slot names in slot order; the menus show them upper case, e.g. flash as FLASH.
    /// </summary>
    static readonly string[] Grenades = { "grenade1Name", "grenade2Name", "grenade3Name" };

    [Fact]
    public void SelectionShowsTheChosenLoadoutAndItsModels()
    {
        Handlers();
        Loadout_Environement env = Environement(out GameObject[] points);
        // Each button carries a Label child, because the selection menu writes the loadout names
        // into the first TMP_Text under each button.
        List<Button> buttons = Enumerable.Range(0, 3).Select(i => { Button b = Add<Button>("Loadout" + i); Add<TextMeshProUGUI>("Label", b.gameObject); return b; }).ToList();
        LoadoutSelection_Menu menu = Menu<LoadoutSelection_Menu>(("loadoutButtons", buttons), ("loadoutEnvironement", env));
        MenuPanel panel = menu.GetComponent<MenuPanel>();
        // Hooks OpenMenu to the panel's OpenEvents as the scene would, so the panel.OpenMenu call
        // below reaches the menu.
        On(panel, "OpenEvents", menu.OpenMenu);
        // id is copied per pass because the closures would otherwise all share the loop's i and
        // see 3 once the loop ends; clicking a button both selects the loadout and updates the
        // environment preview.
        for (int i = 0; i < 3; i++) { int id = i; buttons[i].onClick.AddListener(() => { menu.SelectLoadout(id); menu.UpdateEnvironementPreview(id); }); }
        Frames(1);
        // Before any menu opens, one frame already shows loadout 0 in the environment: frag, fumi
        // and flash appear as HE, Smoke and Flash.
        Assert.Equal(new[] { "AK", "PX9", "HE", "Smoke", "Flash" }, Models(points));

        panel.OpenMenu();
        // The labels are the default loadout names, in list order.
        Assert.Equal(new[] { "Assault", "Sniper", "Close" }, buttons.Select(b => b.GetComponentInChildren<TMP_Text>().text));
        Assert.Equal(new[] { "AK", "Assault Rifle", "Automatic" }, Texts(menu, Primary));
        // A click runs the listener added above; the frame lets the preview models change before
        // they are checked.
        buttons[1].onClick.Invoke();
        Frames(1);
        Assert.Equal(new[] { "HSRC", "Sniper", "Semi-automatic" }, Texts(menu, Primary));
        Assert.Equal(new[] { "PX9", "Handgun", "Semi-automatic" }, Texts(menu, "secondaryWeaponName", "secondaryWeaponCategorie", "secondaryWeaponType"));
        // Loadout 1 holds flash, shield and frag, shown as FLASH, SHIELD and HE.
        Assert.Equal(new[] { "FLASH", "SHIELD", "HE" }, Texts(menu, Grenades));
        // Same checks identity: the logo must be the very sprite GunHandler hands out for HSRC.
        Assert.Same(GunHandler.instance.GetGunLogo("HSRC"), Get<Image>(menu, "primaryWeaponLogo").sprite);
        Assert.Equal(new[] { "HSRC", "PX9", "Flash", "Shield", "HE" }, Models(points));
    }

    [Fact]
    public void ModificationMenuRenamesAndChangesWeaponSightAndGrenades()
    {
        Handlers();
        Loadout_Environement env = Environement(out GameObject[] points);
        TMP_InputField nameField = Add<TMP_InputField>("LoadoutName");
        LoadoutModification_Menu menu = Menu<LoadoutModification_Menu>(("loadoutEnvironement", env), ("loadoutNameInputField", nameField));
        LoadoutPrimaryWeapon_Menu primary = Menu<LoadoutPrimaryWeapon_Menu>(("loadoutModificationMenu", menu), ("loadoutEnvironement", env));
        // A sprite of its own so the None case below can be recognised by identity.
        Sprite noSight = new Sprite();
        LoadoutPrimaryWeaponAttachment_Menu sights = Menu<LoadoutPrimaryWeaponAttachment_Menu>(("loadoutEnvironement", env), ("loadoutModification", menu), ("noneSightLogo", noSight));
        // The popup starts inactive and is only switched on once the name is to be typed; its
        // enterEvents copy the input field into the loadout.
        LoadoutModification_Rename_Popup rename = Add<LoadoutModification_Rename_Popup>("RenamePopup");
        rename.gameObject.SetActive(false);
        On(rename, "enterEvents", () => menu.ChangeLoadoutName(nameField));
        Frames(1);

        env.SetSelectedLoadout(2); // the selection menu's loadout 2, then its edit button
        // Marks loadout 2 for editing and fills the preview from it, as the edit button would.
        menu.InitSelectedLoadout(2);
        menu.UpdatePreview();
        rename.gameObject.SetActive(true);
        // Fills the input field from the loadout being edited, here the default name Close.
        menu.UpdateLoadoutNameInputField();
        Assert.Equal("Close", nameField.text);
        nameField.text = "Rush";
        // Return is expected to fire the active popup's enterEvents, which rename both the menu
        // title and the stored loadout.
        Press(KeyCode.Return);
        Assert.Equal("Rush", Text(menu, "title"));
        // The new name must reach the entry in LoadoutHandler's list, not only the menu's title.
        Assert.Equal("Rush", LoadoutHandler.instance.loadoutList[2].loadoutName);

        GameObject attachmentPanel = Get<GameObject>(menu, "primaryAttachmentPanel");
        // With HSRC as primary the attachment panel is expected hidden; with M3A2 it is shown.
        primary.ChangePrimaryWeapon("HSRC");
        menu.UpdatePreview();
        Assert.False(attachmentPanel.activeSelf);
        primary.ChangePrimaryWeapon("M3A2");
        // Only SetPrimaryWeaponPreview moves the selection markers, so it is called before
        // checking that M3A2's marker is on and HSRC's off.
        primary.SetPrimaryWeaponPreview("M3A2");
        menu.UpdatePreview();
        Assert.True(attachmentPanel.activeSelf);
        Assert.True(Get<GameObject>(primary, "m3a2SelectedImg").activeSelf);
        Assert.False(Get<GameObject>(primary, "hsrcSelectedImg").activeSelf);
        Assert.Equal(new[] { "M3A2", "Assault Rifle", "Burst" }, Texts(menu, Primary));

        // The sight name, its GunHandler logo and a single model under the weapon's sight point
        // all follow the chosen sight.
        sights.ChangeSight("Reflex");
        Frames(1);
        Assert.Equal("Reflex", Text(sights, "sightName"));
        Assert.Same(GunHandler.instance.GetSightLogo("Reflex"), Get<Image>(sights, "sightLogo").sprite);
        Assert.Equal("ReflexSight", Shown(env.primaryWeaponGO.GetComponent<Menu_Weapon>().sightPoint.gameObject));
        // None clears the sight point and falls back to the menu's noneSightLogo.
        sights.ChangeSight("None");
        Frames(1);
        Assert.Equal("None", Text(sights, "sightName"));
        Assert.Same(noSight, Get<Image>(sights, "sightLogo").sprite);
        Assert.Equal("", Shown(env.primaryWeaponGO.GetComponent<Menu_Weapon>().sightPoint.gameObject));

        // Grenades are set by lower-case ids; the menu shows FLASH, SHIELD and SMOKE, and the
        // models Flash, Shield and Smoke, so fumi appears as Smoke.
        menu.ChangeGrenade1("flash");
        menu.ChangeGrenade2("shield");
        menu.ChangeGrenade3("fumi");
        Frames(1);
        Assert.Equal(new[] { "FLASH", "SHIELD", "SMOKE" }, Texts(menu, Grenades));
        Assert.Equal(new[] { "M3A2", "PX9", "Flash", "Shield", "Smoke" }, Models(points));
    }

    [Fact]
    public void SecondMenuSetChoosesWeaponsAndSightAndPreviewsThem()
    {
        Handlers();
        GunHandler guns = GunHandler.instance;
        // Deagle is added after Handlers, so it exists in GunHandler but in none of the default
        // loadouts; it is built with its own model and logo.
        guns.gunList.Add(new GunData { gun = Arsenal.Gun("Deagle", GunCategorie.HANDGUN, GunType.SEMIAUTO), model = Arsenal.Prefab("Deagle"), logo = new Sprite() });
        // The tab's panel starts inactive so a later check can tell whether the menu opened it.
        LoadoutModificationWeaponTabData Tab(string n) => new LoadoutModificationWeaponTabData { tabButton = Add<Button>(n + "Tab"), panelGO = Obj(n + "Panel", null, false) };
        // First throws when no gun has the given name, so every option name must be in
        // GunHandler's list.
        List<LoadoutModificationWeaponData> Options(params string[] names) =>
            names.Select(n => new LoadoutModificationWeaponData { gun = guns.gunList.First(d => d.gun.gunName == n).gun, button = Add<Button>(n) }).ToList();
        LoadoutModificationCrosshairData Sight(string n) => new LoadoutModificationCrosshairData { sight = guns.GetSight(n), button = Add<Button>(n + "Button") };

        // The visual handler gets every GunHandler gun with its model, Deagle included, and the
        // points it places the primary and secondary models under.
        LoadoutMainMenuVisualHandler visual = Add<LoadoutMainMenuVisualHandler>("MainMenuVisual", null,
            ("weaponList", guns.gunList.Select(d => new LoadoutMainMenuVisualData { gun = d.gun, model = d.model }).ToList()),
            ("primaryWeaponPoint", Obj("PrimaryPoint").transform), ("secondaryWeaponPoint", Obj("SecondaryPoint").transform), ("loadoutCamera", Obj("LoadoutCamera")));
        // Each preset button gets an Image, since selecting a preset changes that Image's color.
        List<Button> presets = Enumerable.Range(0, 3).Select(i => { Button b = Add<Button>("Preset" + i); b.gameObject.AddComponent<Image>(); return b; }).ToList();
        // The weapon previews come from Menu, which gives their TMP_Text fields their own text
        // objects.
        LoadoutSelectionMenu selection = Add<LoadoutSelectionMenu>("LoadoutSelection", null, ("loadoutPresetButtonList", presets),
            ("primaryWeaponPreview", Menu<LoadoutWeaponPreviewMenu>()), ("secondaryWeaponPreview", Menu<LoadoutWeaponPreviewMenu>()));
        LoadoutModificationMenu modification = Add<LoadoutModificationMenu>("LoadoutModification", null, ("loadoutNameText", Add<TextMeshProUGUI>("LoadoutName")),
            ("primaryWeaponPreview", Menu<LoadoutWeaponPreviewMenu>()), ("secondaryWeaponPreview", Menu<LoadoutWeaponPreviewMenu>()));
        // Razor and Vector make up the SMG list; the shotgun tab has no weapon list.
        LoadoutModificationPrimaryWeaponMenu primary = Add<LoadoutModificationPrimaryWeaponMenu>("Primary", null, ("loadoutModificationMenu", modification),
            ("assaultRifleList", Options("AK", "M3A2")), ("smgList", Options("Razor", "Vector")), ("sniperList", Options("HSRC")),
            ("assaultRifleTab", Tab("Rifle")), ("smgTab", Tab("SMG")), ("sniperTab", Tab("Sniper")), ("shotgunTab", Tab("Shotgun")));
        LoadoutModificationSecondaryWeaponMenu secondary = Add<LoadoutModificationSecondaryWeaponMenu>("Secondary", null, ("loadoutModificationMenu", modification),
            ("handgunList", Options("PX9", "Deagle")), ("handgunTab", Tab("Handgun")));
        LoadoutModificationAccessoriesMenu accessories = Add<LoadoutModificationAccessoriesMenu>("Accessories", null, ("loadoutModificationMenu", modification),
            ("crosshairList", new List<LoadoutModificationCrosshairData> { Sight("None"), Sight("Reflex"), Sight("ACOG") }), ("crosshairTab", Tab("Crosshair")));
        Frames(1);
        // After one frame the visual handler has spawned loadout 0's primary; Instantiate appends
        // (Clone) to the name.
        Assert.Equal("AK(Clone)", Get<GameObject>(visual, "primaryWeaponGO").name);

        // Selecting preset 1 sets its Image to white at half alpha, leaves preset 0 plain white
        // and fills both previews from loadout 1: HSRC, Sniper, PX9, Handgun.
        selection.SetLoadoutPresetButtonOverlap(1);
        Assert.Equal(new Color(1f, 1f, 1f, 0.5f), presets[1].GetComponent<Image>().color);
        Assert.Equal(Color.white, presets[0].GetComponent<Image>().color);
        Assert.Equal(new[] { "HSRC", "Sniper", "PX9", "Handgun" }, new[] { selection.primaryWeaponPreview, selection.secondaryWeaponPreview }
            .SelectMany(p => new[] { p.weaponNameText.text, p.weaponCategorieText.text }));
        selection.SpawnModelInMainMenu();

        // Loadout 1 is picked for editing before the menus are initialised from it.
        modification.SetSelectedLoadout(1);
        modification.InitModificationMenu();
        Assert.Equal("Sniper", modification.loadoutNameText.text);
        // With HSRC still the primary, the crosshair panel is expected to stay hidden.
        accessories.InitModificationAccessoriesMenu();
        Assert.False(accessories.crosshairTab.panelGO.activeSelf);
        // Initialising opens the tab of the current primary's category, sniper for HSRC.
        primary.InitModificationPrimaryWeaponMenu();
        Assert.Same(primary.sniperTab, primary.selectedTab);
        // The chosen option is the one made non-interactable; the previous choice, HSRC, becomes
        // clickable again.
        primary.ChangePrimaryWeapon(primary.smgList[0].button);
        Assert.False(primary.smgList[0].button.interactable);
        Assert.True(primary.sniperList[0].button.interactable);
        secondary.InitModificationSecondaryWeaponMenu();
        secondary.ChangeSecondaryWeapon(secondary.handgunList[1].button);
        // Initialising again after Razor was chosen shows the crosshair panel, with None at index
        // 0 as the current, non-interactable choice.
        accessories.InitModificationAccessoriesMenu();
        Assert.True(accessories.crosshairTab.panelGO.activeSelf);
        Assert.False(accessories.crosshairList[0].button.interactable);
        accessories.ChangeAccessory(accessories.crosshairList[2].button);
        Assert.False(accessories.crosshairList[2].button.interactable);
        Assert.True(accessories.crosshairList[0].button.interactable);
        // Switches the accessories menu to the secondary weapon before choosing Reflex for Deagle.
        accessories.SetIsPrimaryWeapon(false);
        accessories.InitModificationAccessoriesMenu();
        accessories.ChangeAccessory(accessories.crosshairList[1].button);
        primary.SpawnPrimaryModelInMainMenu();
        secondary.SpawnSecondaryModelInMainMenu();
        Frames(1);

        // Re-initialising reads the edited loadout back into the previews, and the visual handler
        // now holds Razor and Deagle models.
        modification.InitModificationMenu();
        Assert.Equal(new[] { "Razor", "SMG", "Deagle", "Handgun" }, new[] { modification.primaryWeaponPreview, modification.secondaryWeaponPreview }
            .SelectMany(p => new[] { p.weaponNameText.text, p.weaponCategorieText.text }));
        Assert.Equal(new[] { "Razor(Clone)", "Deagle(Clone)" }, new[] { "primaryWeaponGO", "secondaryWeaponGO" }.Select(f => Get<GameObject>(visual, f).name));
        LoadoutData edited = LoadoutHandler.instance.loadoutList[1];
        // The sights must be stored on the loadout's guns, while GunHandler's Razor and Deagle
        // entries keep no sight.
        Assert.Equal(new[] { "ACOG", "Reflex" }, new[] { edited.primaryWeapon.sight.accesoryName, edited.secondaryWeapon.sight.accesoryName });
        Assert.Null(guns.GetGun("Razor").sight);
        Assert.Null(guns.GetGun("Deagle").sight);
    }

    /// <summary>
    /// Name, primary, secondary, the primary's sight or "None" when it has none, then each
    /// throwable slot, e.g. "Assault AK PX9 None frag fumi flash"; the secondary's sight is not
    /// included.
    /// </summary>
    static string Describe(LoadoutData d) => string.Join(" ", new[] { d.loadoutName, d.primaryWeapon.gunName, d.secondaryWeapon.gunName,
        d.primaryWeapon.sight?.accesoryName ?? "None" }.Concat(d.slotThrowables.Select(s => s.throwablesName)));

    [Fact]
    public void FirstRunHoldsDefaultsAndANewRunLoadsWhatWasSaved()
    {
        Handlers();
        List<LoadoutData> list = LoadoutHandler.instance.loadoutList;
        string[] defaults = { "Assault AK PX9 None frag fumi flash", "Sniper HSRC PX9 None flash shield frag", "Close Vector PX9 None fumi frag shield" };
        Assert.Equal(defaults, list.Select(Describe));
        // The selected loadout is the list's first entry itself, not an equal copy.
        Assert.Same(list[0], LoadoutHandler.instance.selectedLoadout);
        Assert.Equal(GunCategorie.SNIPER, list[1].primaryWeapon.categorie);

        list[1].loadoutName = "Long";
        list[1].ChangePrimaryWeapon(GunHandler.instance.GetGun("M3A2"));
        list[1].ChangePrimaryWeaponSight(GunHandler.instance.GetSight("ACOG"));
        list[1].ChangeGrenade3("fumi");
        // Saves after all four changes.
        LoadoutHandler.instance.Save();

        // Clearing the three static instances makes Handlers build new handlers instead of finding
        // the old ones; the saved loadouts are expected to survive this reset.
        EngineLoop.Reset();
        LoadoutHandler.instance = null;
        GunHandler.instance = null;
        MenuGunHandler.instance = null;
        PlayerPrefs.Unload();
        Handlers();
        // Only loadout 1 comes back changed, with the name, M3A2, its ACOG sight and fumi in slot
        // 3.
        Assert.Equal(new[] { defaults[0], "Long M3A2 PX9 ACOG flash shield fumi", defaults[2] }, LoadoutHandler.instance.loadoutList.Select(Describe));
    }
}
