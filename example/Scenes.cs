/*
 * Builds each scene's objects in code and registers every builder with EngineHost under its scene
 * name. The builders share a few helpers. Obj makes a named, tagged object at a position local to
 * its parent. Button adds the BoxCollider2D that lets Commands find and tap the object, and Label
 * adds a TextMesh with the MeshRenderer that Commands checks before printing it. Layouts used by
 * several scenes, such as the power menu, the settings panels and the stepper rows, come from
 * shared methods, and repeated names like ButtonYes are told apart only by their parents.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the game's scene files hold: a builder for each scene that the scripts load, making only
/// the objects, names, tags, parents, components and field values that the scripts look up.
/// What a player taps is placed apart; panels wait off screen at x = -20.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Commands loads this scene first, and the same string also names the main menu's root object.
    /// </summary>
    public const string MainMenu = "MainMenu";

    /// <summary>
    /// Commands calls this before its first LoadScene. Each call pairs a scene name string with the
    /// method that creates that scene's objects.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene(MainMenu, BuildMainMenu);
        EngineHost.RegisterScene("SinglePlayer", BuildSinglePlayer);
        EngineHost.RegisterScene("Multiplayer", BuildMultiplayer);
        EngineHost.RegisterScene("PowerStore", BuildPowerStore);
        EngineHost.RegisterScene("TeamSettings", BuildTeamSettings);
        EngineHost.RegisterScene("Settings", BuildSettings);
        EngineHost.RegisterScene("PowerUps", BuildPowerUps);
        EngineHost.RegisterScene("Game", BuildGame);
        EngineHost.RegisterScene("WinScreen", BuildWinScreen);
        EngineHost.RegisterScene("CustomFormation", BuildCustomFormation);
    }

    /// <summary>
    /// SetParent with false keeps the local values, so x, y and z are taken relative to the parent,
    /// or as world coordinates when parent is null. A null tag leaves the object's tag unset.
    /// </summary>
    static GameObject Obj(string name, Transform parent, float x, float y, float z = 0, string tag = null)
    {
        var o = new GameObject(name);
        if (tag != null) o.tag = tag;
        o.transform.SetParent(parent, false);
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    /// <summary>
    /// The box collider is what lets Commands list and tap the object by name. Its size is in local
    /// units around the position: the default 3 by 0.7 spans x ± 1.5 and y ± 0.35. The sprite
    /// renderer gets no sprite.
    /// </summary>
    static GameObject Button(string name, Transform parent, float x, float y, float width = 3, float height = 0.7f)
    {
        GameObject o = Obj(name, parent, x, y);
        o.AddComponent<SpriteRenderer>();
        o.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return o;
    }

    /// <summary>
    /// Commands prints a TextMesh only when its object has no MeshRenderer or an enabled one, so
    /// disabling this renderer hides the label. The TextMesh is returned so the caller can set its
    /// text.
    /// </summary>
    static TextMesh Label(string name, Transform parent, float x, float y, string tag = null)
    {
        GameObject o = Obj(name, parent, x, y, 0, tag);
        o.AddComponent<MeshRenderer>();
        return o.AddComponent<TextMesh>();
    }

    /// <summary>
    /// UI Text with no collider; Commands prints it while the component is enabled.
    /// </summary>
    static Text UIText(string name, Transform parent, float x, float y) => Obj(name, parent, x, y).AddComponent<Text>();

    /// <summary>
    /// When the script is a SoundSource, the object also gets an AudioSource whose clip is a
    /// placeholder named after clip ("Click" by default), or no clip at all when null is passed.
    /// </summary>
    static T Script<T>(GameObject o, string clip = "Click") where T : Component, new()
    {
        T script = o.AddComponent<T>();
        if (script is SoundSource) o.AddComponent<AudioSource>().clip = clip == null ? null : new AudioClip { name = clip };
        return script;
    }

    /// <summary>
    /// The back button sits at the top left at z -1. In Unity, Physics2D.OverlapPoint returns the
    /// overlapping collider with the lowest z, so the button wins over anything at z 0 under its
    /// centre.
    /// </summary>
    static void Back() => Button("ButtonBack", null, -7.8f, 4.4f, 1.2f, 0.6f).transform.localPosition = new Vector3(-7.8f, 4.4f, -1);

    /// <summary>
    /// No parent, so x and y are world coordinates. The value label shares the Gold object's
    /// position.
    /// </summary>
    static void Gold(float x, float y)
    {
        GameObject gold = Obj("Gold", null, x, y);
        gold.AddComponent<GoldScript>();
        Label("TextGoldValue", gold.transform, 0, 0);
    }

    /// <summary>A row of two arrows, ButtonLeft and ButtonRight, under a parent that names the
    /// setting, with its value label between them.</summary>
    static void Stepper(string row, Transform panel, float y, string label, string tag = null)
    {
        // The row object carries the setting's name, so the arrows of different rows are addressed
        // as ROW/ButtonLeft, for example tap ButtonMusic/ButtonLeft.
        Transform r = Obj(row, panel, 0, y).transform;
        Button("ButtonLeft", r, -2, 0, 1, 0.6f);
        Button("ButtonRight", r, 2, 0, 1, 0.6f);
        // The optional tag goes on the value label, not on the row.
        Label(label, r, 0, 0, tag);
    }

    static void BuildMainMenu()
    {
        GameObject root = Obj("MainMenu", null, 0, 0);
        Script<MainMenuScript>(root);
        // The splash is at z -15, and its 18 by 10 box spans ±9 by ±5 around the origin. This
        // covers the centres of every menu button, Gold and ButtonSignIn, so while it is there
        // OverlapPoint returns the splash and only Splash is tappable.
        GameObject splash = Obj("Splash", root.transform, 0, 0, -15);
        splash.AddComponent<SplashScript>();
        splash.AddComponent<SpriteRenderer>();
        splash.AddComponent<BoxCollider2D>().size = new Vector2(18, 10);
        splash.AddComponent<Animator>().behaviours.Add(new SplashEnd());

        // The music player gets a null clip, and RandomMusicPlayer picks one at random in Start.
        Script<RandomMusicPlayer>(Obj("MusicPlayer", null, 0, 0, 0, "Music Player"), null);

        string[] buttons = { "SinglePlayerButton", "MultiPlayerButton", "PowerStoreButton", "TeamSettingsButton", "SettingsButton" };
        // Five buttons stack 1.2 apart, from y 2.4 down to y -2.4, and each is tagged Buttons.
        for (int i = 0; i < buttons.Length; i++) Button(buttons[i], null, 0, 2.4f - 1.2f * i).tag = "Buttons";
        Gold(6.5f, 4.4f);

        GameObject signIn = Button("ButtonSignIn", null, -6.5f, -4.2f, 2.5f);
        signIn.AddComponent<PlayGamesServicesLogin>();
        // The dialog is a child of the sign-in button. Setting the world position after Obj has
        // placed it moves the dialog to x -30, off to the left, whatever the button's position.
        GameObject mismatch = Obj("SaveGameMismatch", signIn.transform, 0, 0);
        mismatch.transform.position = new Vector3(-30, 0, 0);
        mismatch.AddComponent<SaveGameMismatch>();
        // Both choice buttons are 3 by 3 and sit at z -1 inside the dialog. Each holds its own
        // TextGameStatus, so Commands prints them as ButtonServer/TextGameStatus and
        // ButtonDevice/TextGameStatus.
        foreach (var (name, x) in new[] { ("ButtonServer", -4f), ("ButtonDevice", 4f) })
        {
            GameObject b = Button(name, mismatch.transform, x, 0, 3, 3);
            b.transform.localPosition = new Vector3(x, 0, -1);
            UIText("TextGameStatus", b.transform, 0, 0);
        }
    }

    /// <summary>The power choosing menu; from Team Settings it has no status line and only shows
    /// and hides.</summary>
    static void PowerChooseMenu(bool withStatus, float z)
    {
        // The menu is built at x -20, off screen. Callers pass z -4 or -5, lower than the -2 or -3
        // of their scene's other panel.
        GameObject menu = Obj("PowerChooseMenu", null, -20, 0, z, "Power Choose Menu");
        menu.AddComponent<PowerChooseMenu>();
        Label("ChooseYourPowers", menu.transform, 0, 4.3f);
        if (withStatus) Label("PowerStatus", menu.transform, 0, 3.7f);
        // Twenty buttons in four rows of five. (n - 1) % 5 gives the column at x = -6 + 2.6 ×
        // column, and (n - 1) / 5 gives the row at y = 2.6 - 1.5 × row. For example, ButtonPower7
        // has column 1 and row 1, so it sits at (-3.4, 1.1).
        for (int n = 1; n <= 20; n++)
        {
            GameObject b = Button("ButtonPower" + n, menu.transform, -6 + 2.6f * ((n - 1) % 5), 2.6f - 1.5f * ((n - 1) / 5), 1.6f, 1);
            b.AddComponent<PowerChooseButton>();
            // Every power button has its own SelectedSign, PowerCount and ButtonInfo, so
            // duplicates are told apart as ButtonPowerN/NAME.
            Obj("SelectedSign", b.transform, 0, 0, -0.1f).AddComponent<SpriteRenderer>();
            Label("PowerCount", b.transform, 0, -0.35f);
            // The 0.4 square info button lies inside the power button's 1.6 by 1 box near its top
            // right corner. At z -0.5 it is the collider picked at its own centre.
            Button("ButtonInfo", b.transform, 0.7f, 0.35f, 0.4f, 0.4f).transform.localPosition = new Vector3(0.7f, 0.35f, -0.5f);
        }
        Button("ButtonYes", menu.transform, 3, -3.6f, 1.6f, 0.6f);
        Button("ButtonNo", menu.transform, -3, -3.6f, 1.6f, 0.6f);
        // The info panel is a child of the menu but sits 20 units to the menu's left, so it stays
        // out of view when the menu alone is brought in.
        GameObject info = PowerChooseInfoPanel(menu.transform, false);
        info.transform.localPosition = new Vector3(-20, 0, -2);
    }

    /// <summary>What both power detail panels show: icon, title, text, state, and a Buttons
    /// row holding Yes.</summary>
    static Transform PowerDetails(Transform info, float yesX)
    {
        // The Buttons row is returned so that a caller can add buttons beside Yes, as
        // BuildPowerUps does with No.
        Obj("PowerIcon", info, -3, 1.5f).AddComponent<SpriteRenderer>();
        Label("PowerTitle", info, 0, 3.3f);
        UIText("PowerInfo", info, 1, 1.5f);
        UIText("PowerState", info, 0, -0.5f);
        Transform buttons = Obj("Buttons", info, 0, 0).transform;
        Button("ButtonYes", buttons, yesX, -3.2f, 1.6f, 0.6f);
        return buttons;
    }

    /// <summary>The details of one power; the store's version has the price and Buy.</summary>
    static GameObject PowerChooseInfoPanel(Transform parent, bool store)
    {
        // Made at the parent's origin; both callers then move it.
        GameObject info = Obj("PowerChooseInfoMenu", parent, 0, 0);
        info.AddComponent<PowerChooseInfo>();
        PowerDetails(info.transform, 0);
        // The store version adds a gold icon and price on one line, the owned count below them,
        // and Buy to the right.
        if (store)
        {
            Obj("Gold", info.transform, -1.2f, -1.6f).AddComponent<SpriteRenderer>();
            Label("TextPrice", info.transform, -0.2f, -1.6f);
            Label("TextPowerCount", info.transform, 0, -2.3f);
            Button("ButtonBuy", info.transform, 2, -1.6f, 1.6f, 0.6f);
        }
        return info;
    }

    /// <summary>
    /// Shared by the Settings scene (z -3) and the in-game menu (z -8). Both panels start at x -20,
    /// and each has its own ButtonYes, addressed as SoundSettings/ButtonYes or
    /// GraphicsSettings/ButtonYes.
    /// </summary>
    static void SettingsPanels(float z)
    {
        GameObject sound = Obj("SoundSettings", null, -20, 0, z, "Sound Settings");
        sound.AddComponent<SoundSettings>();
        Stepper("ButtonGameFX", sound.transform, 2.6f, "TextGameFX");
        Stepper("ButtonMusic", sound.transform, 1.4f, "TextMusic");
        Stepper("ButtonMenu", sound.transform, 0.2f, "TextMenu");
        Button("ButtonYes", sound.transform, 0, -1, 1.6f, 0.6f);

        GameObject graphics = Obj("GraphicsSettings", null, -20, 0, z, "Graphics Settings");
        graphics.AddComponent<GraphicsSettings>();
        Stepper("ButtonQuality", graphics.transform, -3, "TextQuality");
        Button("ButtonYes", graphics.transform, 4.5f, -3, 1.6f, 0.6f);
    }

    static void BuildSinglePlayer()
    {
        GameObject root = Obj("SinglePlayer", null, 0, 0);
        Script<SinglePlayerScript>(root);
        Button("FrendlyMatchButton", root.transform, -6, 1);
        Button("SuperPowersButton", root.transform, -6, -1);
        Back();

        // The game settings panel is tagged Menu and waits off screen at z -2. Its steppers tag
        // their value labels Difficulty, Goal Limit and Turn Time.
        GameObject menu = Obj("SinglePlayerMenu", null, -20, 0, -2, "Menu");
        menu.AddComponent<SinglePlayerGameSettingsMenu>();
        Stepper("ButtonDifficulty", menu.transform, 2.5f, "TextDifficulty", "Difficulty");
        Stepper("ButtonGoalLimit", menu.transform, 1.2f, "TextGoalLimit", "Goal Limit");
        Stepper("ButtonTurnTime", menu.transform, -0.1f, "TextTurnTime", "Turn Time");
        Label("TextReward", menu.transform, 0, -1.4f);
        Button("ButtonYes", menu.transform, 2, -2.7f, 1.6f, 0.6f);
        Button("ButtonNo", menu.transform, -2, -2.7f, 1.6f, 0.6f);
        PowerChooseMenu(true, -4);
    }

    static void BuildMultiplayer()
    {
        GameObject root = Obj("Multiplayer", null, 0, 0);
        Script<Multiplayer>(root);
        Button("ButtonPassThePhone", root.transform, -6, 1.5f);
        Button("ButtonLocalNetwork", root.transform, -6, 0);
        Button("ButtonInternet", root.transform, -6, -1.5f);
        Back();

        // Same layout as the single player panel, without the difficulty row or the reward line.
        GameObject menu = Obj("PassThePhoneMenu", null, -20, 0, -2, "Menu");
        menu.AddComponent<PassThePhoneGameMenu>();
        Stepper("ButtonGoalLimit", menu.transform, 1.5f, "TextGoalLimit", "Goal Limit");
        Stepper("ButtonTurnTime", menu.transform, 0, "TextTurnTime", "Turn Time");
        Button("ButtonYes", menu.transform, 2, -2.7f, 1.6f, 0.6f);
        Button("ButtonNo", menu.transform, -2, -2.7f, 1.6f, 0.6f);
        PowerChooseMenu(true, -4);
    }

    static void BuildPowerStore()
    {
        GameObject list = Obj("PowerStore", null, 0, 0);
        Script<PowerStoreScript>(list);
        for (int n = 1; n <= 20; n++)
        {
            // Four columns 3.6 apart from x -5.4, and five rows 2.5 apart from y 3, so tiles 17 to
            // 20 sit at y -7. Commands lists a tile as tappable only while its centre lies within
            // the camera's half view.
            GameObject tile = Button("ButtonPower" + n, list.transform, -5.4f + 3.6f * ((n - 1) % 4), 3 - 2.5f * ((n - 1) / 4), 3, 2);
            tile.AddComponent<PowerStoreButton>();
            Label("TextPowerCount", tile.transform, 0, 0.5f);
            Label("TextPrice", tile.transform, 0, -0.5f);
        }
        Back();
        Gold(6.5f, 4.4f);
        // With a null parent, the local position set below is a world position: x -20, z -5.
        GameObject info = PowerChooseInfoPanel(null, true);
        info.tag = "Menu";
        info.transform.localPosition = new Vector3(-20, 0, -5);
    }

    static void BuildTeamSettings()
    {
        GameObject root = Obj("TeamSettings", null, 0, 0);
        Script<TeamSettings>(root);
        string[] buttons = { "ButtonSuperPowers", "ButtonFormation", "ButtonPlayers", "ButtonAchivements", "ButtonStatistics" };
        for (int i = 0; i < buttons.Length; i++) Button(buttons[i], root.transform, -6, 2.4f - 1.2f * i);
        Back();
        // The Team Settings version has no PowerStatus line.
        PowerChooseMenu(false, -4);

        GameObject formations = Obj("FormationsMenu", null, -20, 0, -2, "Formations Menu");
        formations.AddComponent<Formations>();
        Obj("SellectedSign", formations.transform, 0, 0).AddComponent<SpriteRenderer>();
        // Fourteen buttons in two rows of seven, at x = -4.5 + 1.5 × column and y = 2 - 2 × row.
        // Button8 starts the second row at (-4.5, 0).
        for (int n = 1; n <= 14; n++)
        {
            GameObject b = Button("Button" + n, formations.transform, -4.5f + 1.5f * ((n - 1) % 7), 2 - 2 * ((n - 1) / 7), 1.2f, 1.6f);
            Obj("PriceLabel", b.transform, 0, -1).AddComponent<SpriteRenderer>();
        }
        Button("ButtonYes", formations.transform, 0, -3.8f, 1.6f, 0.6f);
        // The buy dialog stays 20 units left of the formations menu, one unit nearer in z.
        GameObject buy = Obj("FormationBuyMenu", formations.transform, -20, 0, -1);
        UIText("Text", buy.transform, 0, 1.5f);
        UIText("TextGoldNotEnough", buy.transform, 0, 0.8f);
        Obj("FormationIcon", buy.transform, 0, 2.5f).AddComponent<SpriteRenderer>();
        // Its Yes and No are grouped under BuyButtons, which keeps them apart from the formations
        // menu's own ButtonYes.
        Transform buyButtons = Obj("BuyButtons", buy.transform, 0, 0).transform;
        Button("ButtonYes", buyButtons, 1.5f, -1, 1.6f, 0.6f);
        Button("ButtonNo", buyButtons, -1.5f, -1, 1.6f, 0.6f);

        GameObject statistics = Obj("StatisticsMenu", null, -20, 0, -2, "Statistics Menu");
        statistics.AddComponent<Statistics>();
        // The canvas is the only collider among the panel's contents. Its 10 by 8 box spans ±5 by
        // ±4, so ButtonYes at (6, -4) lies outside it.
        Obj("StatisticsMenuCanvas", statistics.transform, 0, 0, 0.5f).AddComponent<BoxCollider2D>().size = new Vector2(10, 8);
        UIText("Labels", statistics.transform, -2, 0);
        UIText("Values", statistics.transform, 2, 0);
        Button("ButtonYes", statistics.transform, 6, -4, 1.6f, 0.6f);

        // The achievements panel gets no script, only a Yes button.
        GameObject achievements = Obj("AchivementsMenu", null, -20, 0, -2, "Achivements Menu");
        Button("ButtonYes", achievements.transform, 0, -2, 1.6f, 0.6f);
    }

    static void BuildSettings()
    {
        GameObject root = Obj("Settings", null, 0, 0);
        Script<SettingsScript>(root);
        Button("ButtonSoundSettings", root.transform, -6, 1);
        Button("ButtonGraphicsSettings", root.transform, -6, -0.2f);
        // Unlike the other buttons, ButtonLogOut starts at x -20, off screen.
        Button("ButtonLogOut", root.transform, -20, -4.3f);
        Back();
        SettingsPanels(-3);
    }

    static void BuildPowerUps()
    {
        GameObject list = Obj("PowerUps", null, 0, 0);
        Script<PowerUpsScript>(list);
        // The list's own collider is 16 by 20 and offset down by 2, so it spans y -12 to 8. The
        // items are moved to z -0.5 below, so OverlapPoint returns the items rather than this area
        // at their centres.
        BoxCollider2D area = list.AddComponent<BoxCollider2D>();
        area.size = new Vector2(16, 20);
        area.offset = new Vector2(0, -2);
        for (int n = 1; n <= 20; n++)
        {
            // Items are named just 1 to 20. They use the store's grid, but start at y 3.3.
            GameObject item = Button(n.ToString(), list.transform, -5.4f + 3.6f * ((n - 1) % 4), 3.3f - 2.5f * ((n - 1) / 4), 3, 2);
            item.transform.localPosition += new Vector3(0, 0, -0.5f);
            // Three markers named 1, 2 and 3 sit 0.7 below each item's centre, at x -0.6, 0 and
            // 0.6.
            for (int tier = 1; tier <= 3; tier++)
            {
                GameObject marker = Obj(tier.ToString(), item.transform, -1.2f + 0.6f * tier, -0.7f, -0.1f);
                marker.AddComponent<TickScript>();
                marker.AddComponent<SpriteRenderer>();
            }
        }
        // Two holders at x -30, tagged Tick and Lock, each carry a sprite with the same name.
        Obj("Tick", null, -30, 0, 0, "Tick").AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Tick" };
        Obj("Lock", null, -30, 0, 0, "Lock").AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Lock" };
        Back();

        GameObject info = Obj("PowerInfoMenu", null, -20, 0, -3, "Menu");
        info.AddComponent<PowerInfo>();
        // No goes into the Buttons row that PowerDetails returns, at x -1.5 opposite Yes at 1.5.
        Button("ButtonNo", PowerDetails(info.transform, 1.5f), -1.5f, -3.2f, 1.6f, 0.6f);
        // The power menu is at z -5, in front of the info panel at -3.
        PowerChooseMenu(true, -5);
    }

    /// <summary>
    /// The match: both physics engines, the ball and ten pieces in MainEngine, their twins for the
    /// AI's search in AIEngine (not shown, standing where the ball stands), goals, power bars,
    /// timer, scores, background, arrow and the in-game menu with its settings panels.
    /// </summary>
    static void BuildGame()
    {
        // Body links each PhysicsComponent to one of these two objects through the engine name
        // string.
        Obj("MainEngine", null, 0, 0).AddComponent<ELVERELPhysicsEngine>().name = "MainEngine";
        Obj("AIEngine", null, 0, 0).AddComponent<ELVERELPhysicsEngine>().name = "AIEngine";

        GameObject background = Obj("Background", null, 0, 0, 5, "Background");
        background.AddComponent<SpriteRenderer>();
        background.AddComponent<Animator>().behaviours.Add(new GameAnimationsScript());
        background.AddComponent<AudioSource>();

        // The ball has no Collider2D, so Commands never lists it as tappable. The field line
        // prints it because of its Ball tag.
        GameObject ball = Obj("Ball", null, 0, 0, -5, "Ball");
        Script<Ball>(ball, null);
        Body(ball, "MainEngine", 0.25f, 0.5f, 1.2f).rotate = true;
        ball.AddComponent<SpriteRenderer>();
        ball.AddComponent<TrailRenderer>();
        Obj("BallModel", ball.transform, 0, 0).AddComponent<Rigidbody>();
        foreach (string a in new[] { "BurnAnimation", "ForceFieldAnimation", "RoyalRoadAnimation", "SmokeAnimation" })
            Obj(a, ball.transform, 0, 0).AddComponent<Animator>();

        for (int side = 0; side < 2; side++)
        {
            for (int n = 1; n <= 5; n++)
            {
                // Red pieces start at x -1 to -5 and blue ones at 1 to 5, all on y 0 at z -5. For
                // example, Blue3 starts at (3, 0).
                GameObject piece = Obj((side == 0 ? "Red" : "Blue") + n, null, (side == 0 ? -1 : 1) * n, 0, -5, side == 0 ? "Player1" : "Player2");
                Script<Player>(piece, null);
                Body(piece, "MainEngine", 0.45f, 1, 1.5f);
                // The circle collider's radius matches the body's 0.45. The collider is what makes
                // each piece tappable and draggable by name.
                piece.AddComponent<CircleCollider2D>().radius = 0.45f;
                piece.AddComponent<SpriteRenderer>();
                piece.AddComponent<TrailRenderer>();
                Obj("Halo", piece.transform, 0, 0, 0.1f).AddComponent<SpriteRenderer>().enabled = false;
                Obj("PieceAnimations", piece.transform, 0, 0).AddComponent<Animator>();

                // Each twin starts two units lower, at y -2, with show off and no collider. Its
                // name, such as AIRed1, does not match the field line's ^(Red|Blue)[1-5]$, so the
                // twin is never printed.
                GameObject twin = Obj((side == 0 ? "AIRed" : "AIBlue") + n, null, (side == 0 ? -1 : 1) * n, -2, -5, side == 0 ? "AI Player1" : "AI Player2");
                twin.AddComponent<AIPlayer>();
                Body(twin, "AIEngine", 0.45f, 1, 1.5f).show = false;
            }
        }
        // Tagged AI Ball, not Ball, so the field line leaves it out.
        GameObject aiBall = Obj("AIBall", null, 0, 0, -5, "AI Ball");
        Script<AIScript>(aiBall, null);
        Body(aiBall, "AIEngine", 0.25f, 0.5f, 1.2f).show = false;

        foreach (var (goal, x) in new[] { ("LeftGoal", -7.2f), ("RightGoal", 7.2f) })
        {
            GameObject g = Obj(goal, null, x, 0, 0, "Goals");
            g.AddComponent<SpriteRenderer>();
            Obj("GoalAnimations", g.transform, 0, 0).AddComponent<Animator>();
        }
        // Red's bar is at the upper left and blue's at the lower right. power1 to power3 sit at
        // local y 1.1, 0 and -1.1, so power1 is the top one, and duplicates read as
        // RedPowersBar/power1 and BluePowersBar/power1.
        foreach (var (bar, x, y) in new[] { ("RedPowersBar", -8.3f, 3.1f), ("BluePowersBar", 8.3f, -3.1f) })
        {
            Transform b = Obj(bar, null, x, y, -2).transform;
            for (int i = 1; i <= 3; i++)
            {
                GameObject power = Button("power" + i, b, 0, 1.1f * (2 - i), 1, 1);
                power.tag = "Power Up";
                power.AddComponent<PowerUp>();
                Obj("NotUseable", power.transform, 0, 0, -0.1f).AddComponent<SpriteRenderer>().enabled = false;
                Obj("TapTutorial", power.transform, 0, 0).AddComponent<Animator>();
            }
        }
        // The turn timer gets its TextMesh and renderer directly, not through Label, since it also
        // needs TurnTimeScript.
        GameObject time = Obj("TurnTime", null, 0, 4.6f, -2, "Time");
        time.AddComponent<TurnTimeScript>();
        time.AddComponent<MeshRenderer>();
        time.AddComponent<TextMesh>();
        Label("ScoreP1", null, -1.5f, 4.6f, "Score P1").text = "0";
        Label("ScoreP2", null, 1.5f, 4.6f, "Score P2").text = "0";
        GameObject arrow = Obj("Arrow", null, 0, 0, -6, "Arrow");
        arrow.AddComponent<SpriteRenderer>();
        // The arrow starts at zero scale.
        arrow.transform.localScale = Vector3.zero;

        // At z -2, the menu button is picked over anything at z 0 at its centre.
        Button("ButtonMenu", null, 8.3f, 4.5f, 1, 0.6f).transform.localPosition = new Vector3(8.3f, 4.5f, -2);
        GameObject menu = Obj("InGameMenu", null, -20, 0, -7);
        Script<InGameMenu>(menu);
        string[] buttons = { "ButtonSoundSettings", "ButtonGraphicsSettings", "ButtonReturnToMainMenu", "ButtonYes" };
        // Four buttons one unit apart, from y 1.5 down to -1.5.
        for (int i = 0; i < buttons.Length; i++) Button(buttons[i], menu.transform, -5, 1.5f - i);
        // The settings panels use z -8, one unit in front of the in-game menu's -7.
        SettingsPanels(-8);
    }

    /// <summary>
    /// Every body gets bounciness 0.8. engineName must equal the name of one of the engine objects
    /// made in BuildGame.
    /// </summary>
    static PhysicsComponent Body(GameObject o, string engine, float radius, float mass, float drag)
    {
        PhysicsComponent body = o.AddComponent<PhysicsComponent>();
        body.engineName = engine;
        body.radius = radius;
        body.mass = mass;
        body.drag = drag;
        body.bounciness = 0.8f;
        return body;
    }

    static void BuildWinScreen()
    {
        GameObject root = Obj("WinScreen", null, 0, 0);
        root.AddComponent<WinScreen>();
        // The root's own collider spans ±8.5 by ±4.75, so WinScreen itself appears as tappable and
        // none of the labels has a collider.
        root.AddComponent<BoxCollider2D>().size = new Vector2(17, 9.5f);
        Label("ScoreRed", root.transform, -2, 1);
        Label("ScoreBlue", root.transform, 2, 1);
        Label("RewardText", root.transform, 0, -0.5f);
        Label("PowerUnlockText", root.transform, 0, -1.5f);
    }

    static void BuildCustomFormation()
    {
        GameObject root = Obj("CustomFormation", null, 0, 0);
        Script<CustomFormation>(root);
        foreach (string side in new[] { "Red", "Blue" })
        {
            for (int n = 1; n <= 5; n++)
            {
                // All ten pieces are built at the root's origin. While they overlap, only the one
                // OverlapPoint returns there is tappable, but the field line prints every one,
                // since their names match Red1 to Blue5.
                GameObject piece = Obj(side + n, root.transform, 0, 0);
                piece.AddComponent<SpriteRenderer>();
                piece.AddComponent<CircleCollider2D>().radius = 0.45f;
            }
        }
        // Yes is at the bottom right, No at the bottom left.
        Button("ButtonYes", root.transform, 8, -4.5f, 1.6f, 0.6f);
        Button("ButtonNo", root.transform, -8, -4.5f, 1.6f, 0.6f);
    }
}
