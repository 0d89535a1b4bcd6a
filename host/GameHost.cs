// The example host: it does the Unity player's and the game scene's part only. It builds the one
// scene ("game") in code with the project's components, wires their fields as the scene's inspector
// would, runs the engine stand-in's frames, turns typed commands into keys, hits and button clicks,
// and prints what the scene's display objects show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the Unity player for the one scene "game": the constructor registers Build and loads it,
/// Run turns each command into Engine frames with keys held or into direct edits of components, and
/// Screen prints state read back from the objects Build made.
/// </summary>
public class GameHost {
    /// <summary>
    /// Set only through Application.quitting; once it is true, Frames runs no more frames and
    /// Program stops reading commands.
    /// </summary>
    public bool quit;
    /// <summary>
    /// These and the handles below are reassigned by Build on every scene load, so after a reload
    /// they point at the new scene's objects.
    /// </summary>
    public GameManager gameManager;
    public PlayerManager player;
    public SceneManagerOrg sceneOrg;
    public GeneralSettingManager gsm;
    public SceneHighScore highScore;
    public SceneTitle title;
    public CriAtomSource audio;
    /// <summary>
    /// Command words that hold a key; Run holds it for the given seconds.
    /// </summary>
    static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode> {
        { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "up", KeyCode.UpArrow },
        { "down", KeyCode.DownArrow }, { "space", KeyCode.Space } };
    /// <summary>
    /// Objects that the "shown:" line reports while they are active in the hierarchy, in the order
    /// Build made them.
    /// </summary>
    readonly List<GameObject> listed = new List<GameObject>();
    /// <summary>
    /// The three title menu items in menu order; Screen prints the menu only while the first one is
    /// visible.
    /// </summary>
    readonly List<GameObject> menu = new List<GameObject>();
    GameObject mainUI, gameClearUI, highScoreUI, hpBonus, techBonus, totalBonus, banner;
    GameObject[] scoreDigits, tableRows, stages;
    Text[] names;
    Text[] texts;

    public GameHost() {
        // Subscribed here and not in Build, so a scene reload adds no second handler.
        Application.quitting += () => quit = true;
        Engine.AddScene("game", Build);
        // Load clears the behaviour list and runs Build at once; a later SceneManager.LoadScene
        // reruns Build after the frame that asked for it.
        Engine.Load("game");
    }

    /// <summary>Runs one command line and returns the screen after it.</summary>
    public string Run(string line) {
        // Splits at the first space only: "set GameManager.x 3" gives "set" and "GameManager.x 3".
        // An empty line gives "" and returns just the screen, with no frame run.
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1] : "";
        if (Keys.TryGetValue(words[0], out KeyCode key)) {
            // The key is held on each of these frames, then one frame with no key lets GetKeyUp
            // see the release; "left 0.5" holds LeftArrow for 30 frames, then releases it.
            Frames(rest == "" ? 1 : Seconds(rest), key);
            Frames(1);
        } else if (words[0] == "wait") {
            Frames(Seconds(rest));
        } else if (words[0] == "hit") {
            // Hides the first active block in gameManager.blocks, skipping null slots; Build
            // leaves all 20 slots null, and when no block is found only the frame runs.
            Block block = gameManager.blocks.FirstOrDefault(b => b != null && b.gameObject.activeSelf);
            block?.gameObject.SetActive(false);
            Frames(1);
        } else if (words[0] == "type") {
            // A field counts only once ActivateInputField has focused it and it is also
            // interactable and visible; Build leaves every entry non-interactable.
            InputField field = highScore.nameEntry.FirstOrDefault(f => f.isFocused && f.interactable && f.gameObject.activeInHierarchy);
            if (field == null) return "no input field has the focus\n" + Screen();
            // The text is set and OnNameEntry is called directly before the frame runs; with no
            // such field the method returns before any frame.
            field.text = rest;
            highScore.OnNameEntry();
            Frames(1);
        } else if (words[0] == "call" || words[0] == "set") {
            // "call Type.Method [value]" or "set Type.field value": the component is the first
            // behaviour whose type name matches, and the member path must have exactly two parts.
            string[] target = rest.Split(new[] { ' ' }, 2);
            string[] member = target[0].Split('.');
            object component = Engine.Behaviours.FirstOrDefault(b => b.GetType().Name == member[0]);
            if (component == null || member.Length != 2) return "no such component: " + target[0] + "\n" + Screen();
            string value = target.Length > 1 ? target[1] : null;
            if (words[0] == "call") {
                MethodInfo method = component.GetType().GetMethod(member[1]);
                ParameterInfo[] parameters = method?.GetParameters();
                // Accepts a method with no parameter and no value, or one parameter and a value;
                // anything else is refused without running a frame.
                if (method == null || parameters.Length > 1 || (parameters.Length == 1) != (value != null)) return "cannot call " + target[0] + "\n" + Screen();
                try {
                    // The value is converted with the invariant culture, so "0.5" parses the same
                    // everywhere; an exception thrown by the method itself is logged to standard
                    // error and the frame still runs.
                    method.Invoke(component, parameters.Select(p => Convert.ChangeType(value, p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
                } catch (TargetInvocationException e) {
                    Debug.Log(e.InnerException);
                }
            } else {
                // Only public instance fields are found here, unlike Wire.
                FieldInfo field = component.GetType().GetField(member[1]);
                if (field == null || value == null) return "cannot set " + target[0] + "\n" + Screen();
                field.SetValue(component, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
            }
            Frames(1);
        } else if (words[0] != "") {
            // Returns without the screen and without running a frame.
            return "unknown command: " + words[0] + "\n";
        }
        return Screen();
    }

    static int Seconds(string text) {
        // Seconds to frames at 60 per second, rounded, at least one: "0.25" gives 15 frames, while
        // "0.001" rounds to 0 and becomes 1.
        return Math.Max(1, (int)Math.Round(double.Parse(text, CultureInfo.InvariantCulture) * 60));
    }

    void Frames(int count, params KeyCode[] keys) {
        // Stops early once quit is set, for example by Application.Quit during a frame.
        for (int i = 0; i < count && !quit; i++) {
            Engine.Frame(keys);
        }
    }

    /// <summary>What the screen shows, read from the scene's display objects.</summary>
    public string Screen() {
        var lines = new List<string>();
        // The fade level at the simulated time, printed to two decimals only while it is above
        // zero.
        float fade = FadeManager.Level();
        lines.Add("scene " + sceneOrg.sceneName + (fade > 0 ? "  fade " + fade.ToString("0.00", CultureInfo.InvariantCulture) : ""));
        lines.Add("shown: " + string.Join(" ", listed.Where(o => o.activeInHierarchy).Select(o => o.name)));
        if (menu[0].activeInHierarchy) {
            // The item whose y equals the SceneTitle cursor's y is bracketed; the comparison is
            // exact, so an item is marked only when the cursor sits at one of the menuY values.
            lines.Add("menu: " + string.Join("  ", menu.Select(m => m.transform.position.y == title.transform.position.y ? "[" + m.name + "]" : m.name)));
        }
        if (mainUI.activeInHierarchy) {
            var status = new[] { "StateHP", "StateHP (2)", "Power" }.Select(n => Drawn(mainUI.transform.Find(n).gameObject)).ToArray();
            // scoreDigits run from "Image (6)" to "Image (2)", so the score reads left to right;
            // Transform.Find looks only at direct children of mainUI.
            lines.Add("score " + string.Concat(scoreDigits.Select(Drawn)) + "  hp " + status[0] + status[1] + "  power " + status[2]
                + "  player x " + player.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture));
        }
        // Counts the active blocks of each visible stage by tag; a full stage shows "Lv1 10  Lv2 6
        // Lv3 4". activeSelf is used, so blocks hidden by "hit" drop out.
        foreach (GameObject stage in stages.Where(s => s.activeInHierarchy)) {
            var rest = Enumerable.Range(0, 20).Select(i => stage.transform.Find("block " + i).gameObject).Where(b => b.activeSelf).ToList();
            lines.Add(stage.name + " blocks: " + string.Join("  ", new[] { "Lv1", "Lv2", "Lv3" }.Select(lv => lv + " " + rest.Count(b => b.tag == lv))));
        }
        if (gameClearUI.activeInHierarchy) {
            // Banner y rounded to a whole number; Build places it at 384.
            lines.Add("clear banner y " + banner.transform.position.y.ToString("0", CultureInfo.InvariantCulture)
                + "  bonus hp " + Digits(hpBonus) + "  tech " + Digits(techBonus) + "  total " + Digits(totalBonus));
        }
        if (highScoreUI.activeInHierarchy) {
            for (int i = 0; i < 5; i++) {
                InputField entry = highScore.nameEntry[i];
                // A row shows "* " when its symbol is active, and the entry text only while the
                // entry is interactable.
                lines.Add((i + 1) + ". " + Digits(tableRows[i]) + " " + (highScore.symbols[i].activeSelf ? "* " : "") + names[i].text
                    + (entry.interactable ? "  entry: " + entry.text : ""));
            }
        }
        string shownTexts = string.Join("  ", texts.Where(t => t.gameObject.activeInHierarchy).Select(t => t.text));
        // Left out when the joined text is empty, which also happens when the only shown label has
        // empty text.
        if (shownTexts != "") lines.Add("text: " + shownTexts);
        lines.Add("audio: " + (audio.playing == null ? "stopped" : audio.playing + " block " + audio.block)
            + (audio.lastCueId >= 0 ? "  last cue id " + audio.lastCueId : ""));
        return string.Join("\n", lines) + "\n";
    }

    static string Drawn(GameObject digit) {
        Sprite sprite = digit.GetComponent<Image>().sprite;
        // "-" for no sprite, a space for the blank sprite (index 10 of Build's set), otherwise the
        // digit name "0" to "9".
        return sprite == null ? "-" : sprite.name == "" ? " " : sprite.name;
    }

    /// <summary>The digits that a group of NumberBonusUI drew, "Bonus" first.</summary>
    static string Digits(GameObject group) {
        // Looks up "Bonus", then "Bonus (1)" to "Bonus (6)"; names a group lacks, as six-digit
        // groups lack "Bonus (6)", are skipped, and so are inactive digits.
        return string.Concat(Enumerable.Range(0, 7).Select(i => group.transform.Find(i == 0 ? "Bonus" : "Bonus (" + i + ")"))
            .Where(t => t != null && t.gameObject.activeSelf).Select(t => Drawn(t.gameObject)));
    }

    /// <summary>Sets a field as the inspector does, private [SerializeField] ones too.</summary>
    static void Wire(object target, string field, object value) {
        // Only fields declared on the runtime type are found, not private fields of base classes;
        // a wrong name leaves GetField null and throws NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    GameObject Obj(string name, GameObject parent = null, bool active = true, bool list = false) {
        var obj = new GameObject(name);
        // With no parent the object is a root; its active flag is its own, and it is visible only
        // while every parent is too.
        obj.transform.SetParent(parent?.transform);
        obj.SetActive(active);
        if (list) listed.Add(obj);
        return obj;
    }

    Text Label(string name, GameObject parent, string text, bool active = true) {
        Text label = Obj(name, parent, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A digit object: an Image drawn by the given number component.</summary>
    GameObject Digit<T>(string name, GameObject parent, Sprite[] sprites, string spritesField) where T : MonoBehaviour, new() {
        GameObject obj = Obj(name, parent);
        obj.AddComponent<Image>();
        T number = obj.AddComponent<T>();
        // The sprites go to the field name given ("suuji" or "nums"); T must have that field,
        // image and player, or Wire throws, and player must already be built.
        Wire(number, spritesField, sprites);
        Wire(number, "image", obj);
        Wire(number, "player", player);
        return obj;
    }

    /// <summary>A row of NumberBonusUI digits, "Bonus" to "Bonus (n)".</summary>
    GameObject Bonus(string name, GameObject parent, int children, int digits, int category, Sprite[] sprites, SceneGameClear gameClear, bool active) {
        GameObject group = Obj(name, parent, active);
        for (int i = 0; i < children; i++) {
            // The total group has seven digit objects but maxDigits 6, while each high score row
            // has seven of each.
            NumberBonusUI number = Digit<NumberBonusUI>(i == 0 ? "Bonus" : "Bonus (" + i + ")", group, sprites, "nums").GetComponent<NumberBonusUI>();
            number.gsm = gsm;
            number.maxDigits = digits;
            number.bonusCategoryID = category;
            number.gameClear = gameClear;
            number.scene = sceneOrg;
        }
        return group;
    }

    /// <summary>The scene "game", as the inspector wires it. Behaviours update in the order added.</summary>
    void Build() {
        // Build reruns on each scene load; clearing keeps objects from earlier loads off the
        // screen lists.
        listed.Clear();
        menu.Clear();
        // Eleven sprites named "0" to "9" plus a blank one at index 10; the score digits get only
        // the first ten.
        var sprites = Enumerable.Range(0, 11).Select(i => new Sprite(i < 10 ? i.ToString() : "")).ToArray();
        GameObject canvas = Obj("Canvas");
        GameObject manager = Obj("GameManager");
        // Behaviours start and update in the order they are added, so GameManager runs first each
        // frame and the title cursor last; CriAtomSource is a plain Component and never updates.
        gameManager = manager.AddComponent<GameManager>();
        audio = manager.AddComponent<CriAtomSource>();
        gsm = manager.AddComponent<GeneralSettingManager>();
        sceneOrg = manager.AddComponent<SceneManagerOrg>();
        SceneGameClear gameClear = manager.AddComponent<SceneGameClear>();
        highScore = manager.AddComponent<SceneHighScore>();
        GameObject playerObj = Obj("player", null, true, true);
        player = playerObj.AddComponent<PlayerManager>();
        playerObj.transform.position = new Vector3(-3.5f, -4f, 0);

        gsm.code1 = "A7c3F9e1";
        gsm.mainCode = "host-example-key";
        gsm.code2 = "5dB8e2F4";
        gsm.cueBGM = new[] { "Title", "神々の遊戯-Overture-", "Stage2", "Stage3", "Ranked", "TopRank" };
        gsm.hitWallSE = 10;
        gsm.damageSE = 11;
        gsm.brakeLv1SE = 12;
        gsm.brakeLv2SE = 13;
        gsm.brakeLv3SE = 14;
        gsm.bonusSE = 15;
        gsm.gameVersion = "1.0";
        gsm.versionTxt = Label("version", canvas, "", false);
        gsm.dbm = Obj("debug").AddComponent<DebugManager>();
        gsm.dbm.debugTxt = Label("debugText", canvas, "DEBUG", false);

        GameObject titleUI = Obj("titleUI", canvas, true, true);
        // Indexed by menu.Count, so New Game sits at 310.5, High Score at 255 and Quit at 200.5.
        float[] menuY = { 310.5f, 255f, 200.5f };
        foreach (string item in new[] { "New Game", "High Score", "Quit" }) {
            GameObject obj = Obj(item, titleUI);
            obj.transform.position = new Vector3(0, menuY[menu.Count], 0);
            menu.Add(obj);
        }
        mainUI = Obj("mainUI", canvas, false, true);
        highScoreUI = Obj("highScoreUI", canvas, false, true);
        gameClearUI = Obj("gameClearUI", canvas, false, true);
        GameObject gameOverUI = Obj("gameOverUI", canvas, false, true);
        GameObject gameEventUI = Obj("gameEventUI", canvas, false, true);
        GameObject[] help = new[] { "helpA", "helpB", "helpC" }.Select(n => Obj(n, canvas, false, true)).ToArray();
        stages = new[] { "stage1", "stage2", "stage3" }.Select(n => Obj(n, null, false, true)).ToArray();
        var allBlocks = new Block[60];
        for (int i = 0; i < 60; i++) {
            // Twenty blocks per stage: i / 20 picks the stage, and i % 20 picks the name and tag
            // (0-9 Lv1, 10-15 Lv2, 16-19 Lv3); i = 33 gives "block 13" in stage2, tagged Lv2.
            GameObject obj = Obj("block " + i % 20, stages[i / 20]);
            obj.tag = i % 20 < 10 ? "Lv1" : i % 20 < 16 ? "Lv2" : "Lv3";
            allBlocks[i] = obj.AddComponent<Block>();
        }
        GameObject[] gimics = new[] { "gimic_1", "gimic_2", "gimic_3" }.Select(n => Obj(n, null, false, true)).ToArray();
        foreach (GameObject gimic in gimics) {
            // The gimics start inactive, so their GimicManager gets no Start until a gimic is
            // shown.
            gimic.AddComponent<Rigidbody>();
            gimic.AddComponent<GimicManager>().plManager = player;
        }
        // Only light0 starts active.
        Light[] lights = new[] { "light0", "light1", "light2" }.Select((n, i) => Obj(n, null, i == 0, true).AddComponent<Light>()).ToArray();
        GameObject ball = Obj("ball", null, false, true);

        gameManager.gsm = gsm;
        gameManager.plr = player;
        gameManager.scene = sceneOrg;
        gameManager.gameClear = gameClear;
        gameManager.gHS = highScore;
        gameManager.titleUI = titleUI;
        gameManager.highScoreUI = highScoreUI;
        gameManager.mainUI = mainUI;
        gameManager.gameClearUI = gameClearUI;
        gameManager.gameOverUI = gameOverUI;
        gameManager.gameEventUI = gameEventUI;
        gameManager.stage1 = stages[0];
        gameManager.stage2 = stages[1];
        gameManager.stage3 = stages[2];
        gameManager.gimic_1 = gimics[0];
        gameManager.gimic_2 = gimics[1];
        gameManager.gimic_3 = gimics[2];
        gameManager.helpA = help[0];
        gameManager.helpB = help[1];
        gameManager.helpC = help[2];
        gameManager.lights = lights;
        gameManager.blocks = new Block[20];
        gameManager.allBlocks = allBlocks;

        // Starting score table, five entries, highest first.
        player.highScore = new[] { 200000, 150000, 100000, 50000, 25000 };
        player.gameManager = gameManager;
        player.scene = sceneOrg;
        player.gameEventUI = gameEventUI;
        player.ball = ball.AddComponent<BallManager>();
        sceneOrg.player = player;
        sceneOrg.titleUI = titleUI;

        scoreDigits = Enumerable.Range(2, 5).Reverse().Select(i => Digit<NumberImage>("Image (" + i + ")", mainUI, sprites.Take(10).ToArray(), "suuji")).ToArray();
        foreach (string name in new[] { "StateHP", "StateHP (2)", "Power" }) {
            Digit<NumberStatusUI>(name, mainUI, sprites, "nums");
        }

        banner = Obj("clearBanner", gameClearUI);
        banner.transform.position = new Vector3(512, 384, 0);
        GameObject bonusUI = Obj("bonusUI", gameClearUI, false, true);
        // Bonus groups hp, tech and total take categories 0, 1 and 2, and all start hidden under
        // bonusUI.
        hpBonus = Bonus("hpBonus", bonusUI, 6, 6, 0, sprites, gameClear, false);
        techBonus = Bonus("techBonus", bonusUI, 6, 6, 1, sprites, gameClear, false);
        totalBonus = Bonus("totalBonus", bonusUI, 7, 6, 2, sprites, gameClear, false);
        gameClear.gameManager = gameManager;
        gameClear.scene = sceneOrg;
        gameClear.player = player;
        // The cast holds because every GameObject is made with a RectTransform.
        gameClear.image = (RectTransform)banner.transform;
        gameClear.bonusUI = bonusUI;
        gameClear.hpBonus = hpBonus;
        gameClear.techBonus = techBonus;
        gameClear.totalBonus = totalBonus;
        gameClear.hi_Score = Obj("hi_Score", gameClearUI);
        gameClear.nextStageControl = Obj("nextStageControl", gameClearUI, false, true);
        gameClear.gameEndUI = Obj("gameEndUI", gameClearUI, false, true);
        gameClear.help = Obj("help", gameClearUI, false, true);
        Wire(gameClear, "nums", sprites);

        // Five visible high score rows of seven digits, each using its row index as its category.
        tableRows = Enumerable.Range(0, 5).Select(i => Bonus("row " + (i + 1), highScoreUI, 7, 7, i, sprites, gameClear, true)).ToArray();
        names = Enumerable.Range(0, 5).Select(i => Label("name " + (i + 1), highScoreUI, "")).ToArray();
        // The same objects as names, so Screen reads the texts that SceneHighScore writes.
        highScore.texts = names.Select(t => t.gameObject).ToArray();
        highScore.symbols = Enumerable.Range(0, 5).Select(i => Obj("symbol " + (i + 1), highScoreUI, false)).ToArray();
        highScore.nameEntry = Enumerable.Range(0, 5).Select(i => Obj("entry " + (i + 1), highScoreUI).AddComponent<InputField>()).ToArray();
        foreach (InputField field in highScore.nameEntry) {
            field.interactable = false;
        }
        highScore.gsm = gsm;
        highScore.highScoreUI = highScoreUI;
        highScore.titleUI = titleUI;
        highScore.mainUI = mainUI;
        highScore.quitUI = Obj("quitUI", highScoreUI, false, true);
        highScore.retryUI = Obj("retryUI", highScoreUI, false, true);
        highScore.retryHelp = Obj("retryHelp", highScoreUI, false, true);
        highScore.scene = sceneOrg;
        highScore.gameManager = gameManager;
        highScore.player = player;

        // SceneTitle sits on its own root object "cursor", whose y Screen compares with the menu
        // items.
        title = Obj("cursor").AddComponent<SceneTitle>();
        title.gsm = gsm;
        title.scene = sceneOrg;
        title.gameManager = gameManager;
        title.player = player;
        // The labels read for the "text:" line.
        texts = new[] { gsm.versionTxt, gsm.dbm.debugTxt };
    }
}
