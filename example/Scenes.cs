// Unity's scenes "start" and "game", built in code with blank placeholder art: the objects, components
// and inspector values that the scripts look up.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes {
    /// <summary>
    /// LoadScene only stores a name; Engine then runs the matching builder with loading set, so no
    /// Awake runs until every object and inspector value below is in place.
    /// </summary>
    public static void Register() {
        SceneManager.scenes["start"] = BuildStart;
        SceneManager.scenes["game"] = BuildGame;
    }

    /// <summary>
    /// The parent is set first, so x and y are local to it; with a null parent they are world
    /// coordinates.
    /// </summary>
    static GameObject Go(string name, Transform parent, float x, float y, params Type[] types) {
        var g = new GameObject(name, types);
        g.transform.SetParent(parent);
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>
    /// Putting RectTransform in the type list makes the GameObject use it as its transform, which
    /// the GetComponent&lt;RectTransform&gt; calls below and the anchoredPosition tweens need.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, params Type[] types) =>
        Go(name, parent, x, y, types.Append(typeof(RectTransform)).ToArray());

    /// <summary>
    /// The Button starts with no listeners, so a click from Program.Do does nothing until a script
    /// adds one.
    /// </summary>
    static Button Btn(string name, Transform parent) => Ui(name, parent, 0, 0, typeof(Image), typeof(Button)).GetComponent<Button>();

    /// <summary>
    /// Size is scaled by the object's world scale at each test, so the player's 0.5 by 0.8 box at
    /// scale 1.5 covers 0.75 by 1.2; a pair raises OnTriggerEnter2D only if one box is a trigger,
    /// and solid boxes stop falling bodies.
    /// </summary>
    static BoxCollider2D Box(GameObject g, float w, float h, bool trigger) {
        var c = g.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>
    /// Program.Read prints these names, so digit sprites named "0" to "9" read back as the digits
    /// themselves.
    /// </summary>
    static Sprite[] Sprites(params string[] names) => names.Select(n => new Sprite { name = n }).ToArray();
    static Sprite[] Digits() => Sprites(Enumerable.Range(0, 10).Select(i => i.ToString()).ToArray());
    static AudioClip Clip(string name) => new AudioClip { name = name };

    static AudioSource Audio(string name, Transform parent, AudioClip clip = null) {
        var a = Go(name, parent, 0, 0, typeof(AudioSource)).GetComponent<AudioSource>();
        a.clip = clip;
        return a;
    }

    // Five digit Images: hundreds, tens, ones, tenths, hundredths.
    static RectTransform Num(Transform parent) {
        var num = Ui("num", parent).GetComponent<RectTransform>();
        for (int i = 0; i < 5; i++) Ui(i.ToString(), num, 0, 0, typeof(Image));
        return num;
    }

    static void BuildStart() {
        var splash = Go("splash", null, 0, 0, typeof(GoStart), typeof(Animator)).GetComponent<Animator>();
        // The Animator is enabled from the start, so about 2 seconds (120 frames) after loading it
        // sends TestMethod to the scripts on splash.
        splash.length = 2;
        splash.endEvent = "TestMethod";
        var role = Go("role1", null, 0, 0, typeof(LWFAnim)).GetComponent<LWFAnim>();
        role.AnimPath = "CoolQ/CoolQ";
        role.TexturePath = "CoolQ/CoolQ1";
        role.AnimName = "zhanli";
    }

    static void BuildGame() {
        // Half the camera's width: orthographic size 5 times aspect 16/9, about 8.89, so the walls
        // and tips sit at the screen edges.
        float edge = 5 * 16f / 9;
        // The tag lets Camera.main find this camera.
        Go("Main Camera", null, 0, 0, typeof(Camera)).tag = "MainCamera";

        // A Rigidbody2D with a solid box, so copies fall under gravity and bounce off the land;
        // its child reuses the name "ball".
        var ball = Go("ball", null, 0, 0, typeof(Rigidbody2D), typeof(AudioSource), typeof(Ball));
        ball.tag = "Enemy";
        Box(ball, 1, 1, false);
        ball.GetComponent<AudioSource>().clip = Clip("ball");
        Go("ball", ball.transform, 0, 0, typeof(SpriteRenderer));
        Go("shadow", ball.transform, 0, 0, typeof(SpriteRenderer));
        var gift = Go("gift", null, 0, 7, typeof(SpriteRenderer));
        gift.tag = "Score";
        Box(gift, 0.6f, 0.6f, true);
        var dead = Go("DeadEffect", null, 0, 0);
        var bones = Go("bones", dead.transform, 0, 0);
        for (int i = 0; i < 4; i++) Go("bone" + i, bones.transform, 0, 0, typeof(SpriteRenderer));
        // Prefab takes these templates out of the object list, so they never update, fall or match
        // Find; only copies made by Instantiate live in the scene.
        foreach (var prefab in new[] { ball, gift, dead }) Engine.Prefab(prefab);

        var globalGo = Go("Global", null, 0, 0, typeof(Global));
        var global = globalGo.GetComponent<Global>();
        global.ballPrefab = ball;
        global.scorePrefab = gift;
        global.BallSp = Sprites("ball0", "ball1", "ball2", "ball3", "ball4");
        global.GiftSp = Sprites("gift1", "gift2", "gift3");
        global.NumGamingSp = Digits();
        global.NumMainSp = Digits();
        global.NumEndSp = Digits();
        global.AudioClip_Bgm = Clip("bgm");
        global.AudioClip_BtnClick = Clip("click");
        global.AudioClip_Die = Clip("die");
        global.AudioClip_EatGift = Clip("eatGift");
        global.AudioClip_AddGift = Clip("addGift");
        global.AudioClip_Foot = Clip("foot");
        global.AudioClip_Ball = Clip("ball");
        global.AudioClip_Broken = Clip("broken");
        global.BgmMgr = Audio("bgm", globalGo.transform);
        global.SoungMgr = Audio("sound", globalGo.transform);
        // Only the foot source gets a clip here; the other three start with none.
        global.FootSoundMgr = Audio("foot", globalGo.transform, global.AudioClip_Foot);
        global.BallSoundMgr = Audio("ballSound", globalGo.transform);

        // The solid land's top is the ground line at y = -2.85; the Ground trigger lies along it.
        var land = Go("land", null, 0, -4, typeof(SpriteRenderer));
        // Half of 2.3 is 1.15, so the top edge is -4 + 1.15 = -2.85; the ground trigger at -2.8
        // with height 0.1 spans -2.85 to -2.75.
        Box(land, 40, 2.3f, false);
        // Three tiles at x = -6, 0 and 6 under the land.
        for (int i = -1; i <= 1; i++) Go("tile", land.transform, 6 * i, 0, typeof(SpriteRenderer));
        var ground = Go("ground", null, 0, -2.8f);
        ground.tag = "Ground";
        Box(ground, 40, 0.1f, true);
        // One trigger wall at each side, at x of about ±8.89, 20 units tall.
        foreach (var side in new[] { -1, 1 }) {
            var wall = Go("wall", null, side * edge, 0);
            wall.tag = "Wall";
            Box(wall, 0.1f, 20, true);
        }
        var tipL = Go("tipL", null, -edge, 0, typeof(SpriteRenderer));
        var tipR = Go("tipR", null, edge, 0, typeof(SpriteRenderer));
        var bgs = Go("bgs", null, 0, 0);
        for (int i = 0; i < 3; i++) Go("bg" + i, bgs.transform, 0, 0, typeof(SpriteRenderer));

        // The player has no Rigidbody2D, so physics never moves it; its box, 1.2 tall after
        // scaling, spans y -2.9 to -1.7 and already overlaps the Ground trigger on the first
        // physics frame.
        var playerGo = Go("Player", null, 0, -2.3f, typeof(Animator), typeof(PlayerAnim), typeof(Player));
        playerGo.tag = "Player";
        playerGo.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        Box(playerGo, 0.5f, 0.8f, true);
        var animator = playerGo.GetComponent<Animator>();
        // While disabled the clip does not count down; once a script enables it, DestoryMe is sent
        // to every script on the Player object 1 second later.
        animator.enabled = false;
        animator.length = 1;
        animator.endEvent = "DestoryMe";
        var guard = Go("guard", playerGo.transform, 0, 0, typeof(SpriteRenderer));
        guard.SetActive(false);
        var player = playerGo.GetComponent<Player>();
        player.lwfPlayer = playerGo.GetComponent<PlayerAnim>();
        player.lwfPlayer.AnimPath = "Player/Player";
        player.DeadEffect = dead;
        player.guard = guard;
        player.MeAniamtion = animator;

        // GameObject.Find skips inactive objects, so the views switched off below appear in
        // Program's status only once a script shows them.
        var ui = Ui("UI", null).transform;
        var begin = Ui("BeginView", ui);
        Ui("title", begin.transform, -1000, 300);
        var btns = Ui("btns", begin.transform, 0, -400);
        var begin_btn = Btn("begin_btn", btns.transform);
        var share_btn = Btn("share_btn", btns.transform);
        Num(Ui("best", begin.transform).transform);
        Ui("touch", begin.transform, 0, -200, typeof(Image));
        var video = Ui("VideoView", ui);
        var video_btn = Btn("video_btn", video.transform);
        var novideo_btn = Btn("novideo_btn", video.transform);
        var videoTime = Ui("time", video.transform, 0, 0, typeof(Text)).GetComponent<Text>();
        var gameView = Ui("GameView", ui);
        var bar = Ui("time_bar", gameView.transform, -970, 500, typeof(Image));
        bar.GetComponent<Image>().fillAmount = 0;
        // Program.Status labels this display "time", because its parent is named head.
        var timeNum = Num(Ui("head", bar.transform, 0, 0, typeof(Image)).transform);
        Ui("RedHaloEffect", gameView.transform, 0, 0, typeof(Image));
        gameView.SetActive(false);
        var over = Ui("GameoverView", ui);
        var score = Ui("score", over.transform, -1000, 0);
        Num(Ui("your", score.transform).transform);
        Num(Ui("best", score.transform).transform);
        var overBtns = Ui("btns", over.transform, 0, -600);
        Btn("replay_btn", overBtns.transform);
        var endShare_btn = Btn("endShare_btn", overBtns.transform);
        var endbg = Ui("endbg", over.transform, 0, 1000, typeof(Image));
        over.SetActive(false);
        var curtainL = Ui("forwardBgLeft", ui, 0, 0, typeof(Image));
        var curtainR = Ui("forwardBgRight", ui, 0, 0, typeof(Image));
        var leftTip = Ui("LeftTip", ui, -700, 0, typeof(Image));
        var rightTip = Ui("RightTip", ui, 700, 0, typeof(Image));
        var exitView = Ui("ExitView", ui);
        // Quit comes first, then cancel; Program reports whichever ExitView child is scaled wider
        // than 1.
        var exitButtons = new[] { Btn("quit_btn", exitView.transform).gameObject, Btn("cancel_btn", exitView.transform).gameObject };
        exitView.SetActive(false);

        // Program.Status looks runingPool up by this exact name and counts its active children.
        var gmGo = Go("GameManager", null, 0, 0, typeof(GameManager));
        var pool = Go("pool", gmGo.transform, 0, 0);
        Go("L", pool.transform, 0, 0);
        Go("R", pool.transform, 0, 0);
        Go("runingPool", gmGo.transform, 0, 0);
        var gm = gmGo.GetComponent<GameManager>();
        gm.land = land.transform;
        gm.timeNum = timeNum;
        gm.endbg = endbg.transform;
        gm.endShare_btn = endShare_btn;
        gm.BeginView = begin;
        gm.forwardBgLeft = curtainL.GetComponent<RectTransform>();
        gm.forwardBgRight = curtainR.GetComponent<RectTransform>();
        gm.share_btn = share_btn;
        gm.GameView = gameView;
        gm.VideoView = video;
        gm.video_btn = video_btn;
        gm.novideo_btn = novideo_btn;
        gm.videoTime_t = videoTime;
        gm.begin_btn = begin_btn;
        gm.bgs = bgs.transform;
        gm.LeftTip = leftTip;
        gm.RightTip = rightTip;
        gm.ballTips = new[] { tipL.transform, tipR.transform };
        gm._player = playerGo.transform;

        var input = Go("InputHandler", null, 0, 0, typeof(InputHandler)).GetComponent<InputHandler>();
        input.p = player;
        input.ExitView = exitView;
        input.ExitButton = exitButtons;
    }
}
