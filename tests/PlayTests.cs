/*
 * Exercises each stage of play as a player would meet it. Every test calls Load to clear
 * PlayerPrefs and load a scene, then advances the engine with Engine.Run or Engine.Frame and sends
 * input as text commands through Do. Checks read GameManager's static fields, the current Gm
 * instance and UI transforms found under the UI object. Console output captured by Output is also
 * checked: sound and sdk calls appear there as bracketed lines. A scene reload replaces the
 * GameManager instance, so tests that hold Gm across a reload compare references instead of
 * reusing the old one.
 */
using System.Linq;
using DG.Tweening;
using LWF.UnityRenderer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>One test for each part of play, through the scenes as the program builds them.</summary>
public class PlayTests {
    [Fact]
    public void SplashLoadsGame() {
        // The start scene is still active at 1.5 seconds and the game scene is active by 2.1
        // seconds, so the switch must fall between those two times.
        Load("start");
        Engine.Run(1.5f);
        Assert.Equal("start", SceneManager.GetActiveScene().name);
        Engine.Run(0.6f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BeginScreen() {
        // Load runs this setter after PlayerPrefs.DeleteAll, so the stored best of 12.34 survives
        // to be shown as "12.34" on the begin screen.
        Load("game", () => PlayerPrefs.SetFloat("BestScore", 12.34f));
        Assert.Equal("( 5 s )", Gm.videoTime_t.text);
        Engine.Run(0.25f);
        // At 0.25 s the touch image only has to be partway through its fade, with alpha between
        // 0.21 and 0.99.
        Assert.InRange(Find("BeginView/touch").GetComponent<Image>().color.a, 0.21f, 0.99f);
        Engine.Run(0.3f);
        // By 0.55 s the title and buttons must have reached zero offset, compared to three decimal
        // places.
        Assert.Equal(0, Find("BeginView/title").GetComponent<RectTransform>().anchoredPosition.x, 3);
        Assert.Equal(0, Find("BeginView/btns").GetComponent<RectTransform>().anchoredPosition.y, 3);
        // Exactly one background child may be active.
        Assert.Single(Enumerable.Range(0, Gm.bgs.childCount), i => Gm.bgs.GetChild(i).gameObject.activeSelf);
        Assert.Equal("12.34", Read("BeginView/best/num"));
        // The countdown reads "( 5 s )" at load and "( 1 s )" about four seconds later, and the
        // offer hides itself one second after that.
        Engine.Run(4);
        Assert.Equal("( 1 s )", Gm.videoTime_t.text);
        Engine.Run(1);
        Assert.False(Gm.VideoView.activeSelf);
    }

    [Fact]
    public void VideoGivesShield() {
        Load();
        // Taking the video closes the offer and grants the shield, which is visible as the
        // player's guard object.
        Do("click video_btn");
        Assert.False(Gm.VideoView.activeSelf);
        Assert.True(Gm.hasShield);
        Assert.True(Hero.GetComponent<Player>().guard.activeSelf);
        // Once the offer is closed, the countdown text stays at "( 5 s )" after five seconds.
        Engine.Run(5);
        Assert.Equal("( 5 s )", Gm.videoTime_t.text);
    }

    [Fact]
    public void NoVideoClosesOffer() {
        Load();
        Do("click novideo_btn");
        Assert.False(Gm.VideoView.activeSelf);
        Assert.False(Gm.hasShield);
    }

    [Fact]
    public void Share() {
        Load();
        // The sdk call is detected only through its console line, so Output has to wrap each
        // click.
        Assert.Contains("[sdk] share", Output(() => Do("click share_btn")));
        // The end-screen button is hidden before game over, and Do refuses hidden buttons, so its
        // onClick is invoked directly.
        Assert.Contains("[sdk] share", Output(() => Gm.endShare_btn.onClick.Invoke()));
    }

    [Fact]
    public void OkBeginsPlay() {
        Load();
        // Return acts as OK on the begin screen and starts play straight away.
        Do("press Return");
        Assert.False(Gm.LeftTip.activeSelf || Gm.RightTip.activeSelf || Gm.BeginView.activeSelf || Gm.VideoView.activeSelf);
        Assert.True(Gm.GameView.activeSelf);
        Assert.InRange(GameManager.timer, 0.01f, 0.1f);
        Assert.True(Global.instance.BgmMgr.isPlaying);
        // GameCnt is 1 because Load cleared PlayerPrefs before this first start.
        Assert.Equal(1, PlayerPrefs.GetInt("GameCnt"));
        Engine.Run(0.9f);
        Assert.False(Gm.forwardBgLeft.gameObject.activeSelf || Gm.forwardBgRight.gameObject.activeSelf);
    }

    [Fact]
    public void TimerAndBar() {
        Load();
        Do("click begin_btn");
        Engine.Run(1);
        // After one second of play the timer reads 0.94 to two places, and the bar's head number
        // shows the same value formatted "0.00".
        Assert.Equal(0.94f, GameManager.timer, 2);
        Assert.Equal(Read("GameView/time_bar/head/num"), GameManager.timer.ToString("0.00"));
        // Setting 9.97 and running 0.1 s must tint the bar with Global.Color[1] and the land
        // sprite, and leave the fill only just above empty.
        GameManager.timer = 9.97f;
        Engine.Run(0.1f);
        var bar = Find("GameView/time_bar").GetComponent<Image>();
        Assert.Equal(Global.Color[1], bar.color);
        Assert.InRange(bar.fillAmount, 0.001f, 0.02f);
        Assert.NotEqual(Color.white, Gm.land.GetChild(0).GetComponent<SpriteRenderer>().color);
        GameManager.timer = 15;
        Engine.Frame();
        Assert.Equal(0.5f, bar.fillAmount, 2);
        // The head's x must equal fill × 1940, so a half-full bar puts it at 970.
        Assert.Equal(bar.fillAmount * 1940, Find("GameView/time_bar/head").GetComponent<RectTransform>().anchoredPosition.x, 1);
        // The number's parent is the head, so the number moves along with the end of the bar.
        Assert.Equal("head", Gm.timeNum.parent.gameObject.name);
    }

    [Fact]
    public void BallsFlyFromBothSides() {
        Load();
        Do("click begin_btn");
        // At 1.35 s exactly two balls are active in the running pool, while each side pool still
        // holds 11 children.
        Engine.Run(1.35f);
        var balls = Balls();
        Assert.Equal(2, balls.Length);
        Assert.Equal(11, Gm.poolL.childCount);
        Assert.Equal(11, Gm.poolR.childCount);
        var left = balls.Single(b => b.position.x < 0);
        var x = left.position.x;
        Engine.Run(0.5f);
        Assert.True(left.position.x > x);
        Assert.NotEqual(0, left.Find("ball").eulerAngles.z);
        Assert.Equal(left.position.x, left.Find("shadow").position.x, 3);
        // The ball is placed low and moving down, and every ball is untagged so none can kill the
        // player. A bounce then shows as a "[sound] ball" line and an upward velocity.
        left.position = new Vector3(0, -2.6f, 0);
        left.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -1);
        Harmless();
        left.gameObject.tag = "Untagged";
        Assert.Contains("[sound] ball", Output(() => Engine.Run(0.1f)));
        Assert.True(left.GetComponent<Rigidbody2D>().velocity.y > 0);
        // Past x 16.1 the ball is deactivated and put back under poolL.
        left.position = new Vector3(16.1f, 2, 0);
        Engine.Frame();
        Assert.False(left.gameObject.activeSelf);
        Assert.Equal(Gm.poolL, left.parent);
    }

    [Fact]
    public void EdgeMarkersFollowBalls() {
        Load();
        Do("click begin_btn");
        // At 1.8 s marker 0 tracks the left ball within 0.3 in y, takes its colour from
        // Global.Color[colorId] and has a y scale of eight times its size.
        Engine.Run(1.8f);
        var first = Balls().Single(b => b.position.x < 0);
        var tip = Gm.ballTips[0];
        Assert.InRange(tip.position.y - first.position.y, -0.3f, 0.3f);
        Assert.Equal(Global.Color[first.GetComponent<Ball>().colorId], tip.GetComponent<SpriteRenderer>().color);
        Assert.Equal(8 * first.GetComponent<Ball>().size, tip.localScale.y, 3);
        Engine.Run(1);
        // Taking the lowest x picks the farthest-left ball, which is expected to be a ball other
        // than first.
        var second = Balls().Where(b => b.position.x < 0).OrderBy(b => b.position.x).First();
        // After first is moved to x ≈ −8.89, marker 0 must switch to following second within 0.05
        // s.
        first.position = new Vector3(-5 * 16f / 9, first.position.y, 0);
        Engine.Run(0.05f);
        Assert.InRange(tip.position.y - second.position.y, -0.3f, 0.3f);
    }

    [Fact]
    public void PlayerRuns() {
        Load();
        Do("click begin_btn");
        Do("press RightArrow");
        Engine.Run(0.5f);
        // Half a second of running right puts the player between x 3 and 4, facing right, with a
        // run animation playing.
        Assert.InRange(Hero.position.x, 3, 4);
        Assert.True(Hero.localScale.x > 0);
        Assert.StartsWith("run", Hero.GetComponent<PlayerAnim>().AnimState);
        // Pressing left while right is held flips the player to face left, and releasing left
        // flips them back because right is still held.
        Do("press LeftArrow");
        Assert.True(Hero.localScale.x < 0);
        Do("release LeftArrow");
        Assert.True(Hero.localScale.x > 0);
        Assert.True(Global.instance.FootSoundMgr.isPlaying);
        // After another 1.5 s the player stops 0.12 to 0.28 short of the screen's right edge.
        Engine.Run(1.5f);
        Assert.InRange(Hero.position.x, Global.ScreenRT.x - 0.28f, Global.ScreenRT.x - 0.12f);
        Do("release RightArrow");
        Assert.Equal("stay", Hero.GetComponent<PlayerAnim>().AnimState);
        Assert.False(Global.instance.FootSoundMgr.isPlaying);
    }

    [Fact]
    public void HitBreaksShieldThenKills() {
        Load();
        Do("click video_btn");
        Do("click begin_btn");
        Engine.Run(1.35f);
        var balls = Balls();
        // The first hit only breaks the shield.
        Hit(balls[0]);
        Assert.False(Gm.hasShield || Hero.GetComponent<Player>().guard.activeSelf || GameManager.isGameover);
        // A hit straight after the shield breaks does not end the game, but a hit 0.5 s later
        // does.
        Hit(balls[1]);
        Assert.False(GameManager.isGameover);
        Engine.Run(0.5f);
        Assert.Contains("[sound] die", Output(() => Hit(balls[0])));
        Assert.True(GameManager.isGameover);
        var bone = GameObject.Find("DeadEffect(Clone)").transform.Find("bones").GetChild(0);
        // The first bone of the death effect is tinted with the chosen character's colour.
        Assert.Equal(Global.CharacterColor[Global.instance.CharacterId], bone.GetComponent<SpriteRenderer>().color);
        Engine.Run(1.1f);
        // After 1.1 s no object is tagged Player, so Hero's null-conditional access yields null.
        Assert.Null(Hero);
    }

    [Fact]
    public void GameOver() {
        // A best of 0.5 is below any score reached by 1.35 s, so this run sets a new best.
        Load("game", () => PlayerPrefs.SetFloat("BestScore", 0.5f));
        Do("click begin_btn");
        Engine.Run(1.35f);
        var output = Output(() => {
            Hit(Balls()[0]);
            Engine.Run(1.9f);
        });
        // The interstitial must not be requested within 1.9 s of death, but must be requested in
        // the next 0.2 s.
        Assert.DoesNotContain("[sdk] interstitial", output);
        Assert.Contains("[sdk] interstitial", Output(() => Engine.Run(0.2f)));
        Assert.Equal(4.65f, Camera.main.orthographicSize, 3);
        Assert.False(Global.instance.BgmMgr.isPlaying);
        Assert.True(Find("GameoverView").gameObject.activeSelf);
        Assert.Equal(100, Gm.endbg.GetComponent<RectTransform>().anchoredPosition.y, 1);
        var score = GameManager.timer.ToString("0.00");
        Assert.Equal(score, Read("GameoverView/score/your/num"));
        Assert.Equal(score, Read("GameoverView/score/best/num"));
        Assert.Equal(GameManager.timer, PlayerPrefs.GetFloat("BestScore"));
    }

    [Fact]
    public void GiftAddsSeconds() {
        Load();
        Do("click begin_btn");
        // The balls are made harmless so the player survives the wait for a gift.
        Harmless();
        GameObject gift = null;
        // Up to 600 frames are allowed for a Score-tagged object to appear. The !gift test relies
        // on UnityEngine.Object's implicit conversion to bool.
        for (int i = 0; i < 600 && !gift; i++) {
            Engine.Frame();
            gift = GameObject.FindGameObjectWithTag("Score");
        }
        Hero.position = new Vector3(gift.transform.position.x, Hero.position.y, 0);
        for (int i = 0; i < 100 && Gm.hasGift; i++) Engine.Frame();
        Assert.False(Gm.hasGift);
        Assert.Equal("staySmile", Hero.GetComponent<PlayerAnim>().AnimState);
        var name = gift.GetComponent<SpriteRenderer>().sprite.name;
        var before = GameManager.timer;
        Engine.Run(1);
        // The sprite name's last digit is the number of seconds added. For a name ending in '3',
        // one second later the timer is before + 3 + 0.9, within 0.05.
        Assert.Equal(before + (name[^1] - '0') + 0.02f * 45, GameManager.timer, 0.05f);
        Assert.Equal(6, gift.transform.position.y, 2);
        // After ten more seconds there are two or three gifts.
        Engine.Run(10);
        Assert.InRange(GameObject.FindGameObjectsWithTag("Score").Length, 2, 3);
        // Another gift eaten while standing keeps the standing smile.
        UnityEngine.Object.Instantiate(gift).transform.position = Hero.position;
        Engine.Frame();
        Assert.Equal("staySmile", Hero.GetComponent<PlayerAnim>().AnimState);
    }

    [Fact]
    public void ReplayReloadsWithTipsHidden() {
        Load();
        Do("click begin_btn");
        Engine.Run(1.35f);
        Hit(Balls()[0]);
        Engine.Frame();
        var old = Gm;
        // Replay plays a click sound but reloads only after a delay: Gm is unchanged at first and
        // replaced within 0.2 s.
        Assert.Contains("[sound] click", Output(() => Do("click replay_btn")));
        Assert.Same(old, Gm);
        Engine.Run(0.2f);
        Assert.NotSame(old, Gm);
        Assert.True(Gm.BeginView.activeSelf);
        // Load resets TipsFlag through reflection, so this check starts from the same hidden-tips
        // state in every run.
        Assert.False(Gm.LeftTip.activeSelf || Gm.RightTip.activeSelf || GameManager.isGameover);
    }

    [Fact]
    public void ExitDialog() {
        Load();
        var input = GameObject.Find("InputHandler").GetComponent<InputHandler>();
        Do("press Escape");
        Assert.True(input.ExitView.activeSelf);
        // The highlighted exit button is scaled to 1.5 and the others to 1.
        Assert.Equal(1.5f, input.ExitButton[0].transform.localScale.x);
        Do("press RightArrow");
        Assert.Equal(1, input.ExitButton[0].transform.localScale.x);
        Assert.Equal(1.5f, input.ExitButton[1].transform.localScale.x);
        // Confirming the second button only closes the dialog, and play has not started.
        Do("press Return");
        Assert.False(input.ExitView.activeSelf);
        Assert.False(Gm.GameView.activeSelf);
        // Load resets Engine.quit and ExitIndex, so quit being set here comes only from code 4
        // followed by Left and Return.
        Do("press 4");
        Do("press LeftArrow");
        Do("press Return");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void RoleAnimation() {
        // The shared texture cache entry is white when Role1 is set and black after a Load without
        // it.
        Load("start", () => PlayerPrefs.SetInt("Role1", 1));
        var cache = ResourceCache.SharedInstance().textureCache;
        Assert.Equal(Color.white, cache["CoolQ/CoolQ/CoolQ1/CoolQ"].Entity().material.color);
        Load("start");
        Assert.Equal(new Color(0, 0, 0), cache["CoolQ/CoolQ/CoolQ1/CoolQ"].Entity().material.color);
        // Registers a "roles" scene whose builder makes a single LWFAnim named main.
        SceneManager.scenes["roles"] = () => {
            var main = new GameObject("main", typeof(LWFAnim)).GetComponent<LWFAnim>();
            main.AnimPath = "CoolQ/CoolQ";
            main.TexturePath = "CoolQ/MainPlayer";
        };
        SceneManager.LoadScene("roles");
        Engine.Frame();
        Assert.Equal("CoolQ/CoolQ0/CoolQ", cache["CoolQ/CoolQ/MainPlayer/CoolQ"].Entity().material.mainTexture.name);
        var role = GameObject.Find("main").GetComponent<LWFAnim>();
        var movie = role.lwf.rootMovie.SearchAttachedMovie(role.TexturePath);
        // PlayAnim(3) attaches "zhuanshen", which plays once and stops on its last frame within
        // one second.
        role.PlayAnim(3);
        var once = role.lwf.rootMovie.SearchAttachedMovie(role.TexturePath);
        Assert.Equal("zhuanshen", once.name);
        Engine.Run(1);
        Assert.False(role.bo_isplaying);
        Assert.Equal(once.totalFrames, once.currentFrame);
        role.PlayAnim(1);
        Engine.Run(0.1f);
        // Switching to PlayAnim(0) stops playback, and the frame stays fixed through 0.2 s.
        role.PlayAnim(0);
        var frame = role.lwf.rootMovie.SearchAttachedMovie(role.TexturePath).currentFrame;
        Engine.Run(0.2f);
        Assert.False(role.bo_isplaying);
        Assert.Equal(frame, role.lwf.rootMovie.SearchAttachedMovie(role.TexturePath).currentFrame);
    }
}
