/*
 * Checks the edge cases that play depends on: number display, keeping the best score, spawning
 * when a pool is empty, remote key codes, exit-dialog wrapping, late time gains and rejected
 * commands. Each test starts from Load's fresh state. Some set GameManager statics or destroy pool
 * children directly, so a state can be reached without playing up to it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>The rules that play rests on, where a fault can hide.</summary>
public class RuleTests {
    [Fact]
    public void NumbersHideLeadingZerosAndRoundToTheHundredth() {
        Load();
        var num = Find("BeginView/best/num");
        // Each value shows with two decimals and no padding: 0.29 as "0.29", 20.5 as "20.50" and
        // 999 as "999.00".
        foreach (var (value, shown) in new[] { (0.29f, "0.29"), (20.5f, "20.50"), (105.07f, "105.07"), (999f, "999.00") }) {
            Global.instance.SetImageNum(num, value, Global.instance.NumMainSp);
            Assert.Equal(shown, Program.Read(num));
        }
    }

    [Fact]
    public void BestScoreIsKeptWhenNotBeaten() {
        // A best of 50 beats any score reached by 1.35 s, so it is neither overwritten nor
        // replaced on screen.
        Load("game", () => PlayerPrefs.SetFloat("BestScore", 50));
        Do("click begin_btn");
        Engine.Run(1.35f);
        Hit(Balls()[0]);
        Engine.Frame();
        Assert.Equal(50, PlayerPrefs.GetFloat("BestScore"));
        Assert.Equal("50.00", Read("GameoverView/score/best/num"));
        Assert.Equal(GameManager.timer.ToString("0.00"), Read("GameoverView/score/your/num"));
    }

    [Fact]
    public void EachSideGetsItsOwnBallAndMarkerWhenAPoolIsEmpty() {
        Load();
        while (Gm.poolR.childCount > 0) Object.Destroy(Gm.poolR.GetChild(0).gameObject);
        Do("click begin_btn");
        Engine.Run(1.35f);
        var balls = GameObject.FindGameObjectsWithTag("Enemy").Select(b => b.transform).ToArray();
        Assert.Equal(2, balls.Length);
        var left = balls.Single(b => b.position.x < 0);
        var right = balls.Single(b => b.position.x > 0);
        // Each marker must follow its own side's ball, and both balls must stay inside ±13.5 in x.
        Engine.Run(0.4f);
        Assert.InRange(Gm.ballTips[0].position.y - left.position.y, -0.3f, 0.3f);
        Assert.InRange(Gm.ballTips[1].position.y - right.position.y, -0.3f, 0.3f);
        Assert.True(left.position.x > -13.5f && right.position.x < 13.5f);
    }

    [Fact]
    public void RemoteCodesReachTheControlsThroughOnGUI() {
        Load();
        // Code 23 starts play like OK, code 22 runs right and code 21 turns the player left.
        Do("press 23");
        Assert.True(Gm.GameView.activeSelf);
        Do("press 22");
        Engine.Run(0.2f);
        Assert.True(Hero.position.x > 1 && Hero.localScale.x > 0);
        Do("release 22");
        Assert.Equal("stay", Hero.GetComponent<PlayerAnim>().AnimState);
        Do("press 21");
        Assert.True(Hero.localScale.x < 0);
    }

    [Fact]
    public void ExitDialogHighlightWrapsRound() {
        Load();
        var input = GameObject.Find("InputHandler").GetComponent<InputHandler>();
        Do("press Escape");
        // With two buttons, Left from the first wraps to the second and Right from the second
        // wraps back to the first.
        Do("press LeftArrow");
        Assert.Equal(new[] { 1f, 1.5f }, input.ExitButton.Select(b => b.transform.localScale.x));
        Do("press RightArrow");
        Assert.Equal(new[] { 1.5f, 1f }, input.ExitButton.Select(b => b.transform.localScale.x));
    }

    [Fact]
    public void AddTimeIsIgnoredAfterGameOver() {
        Load();
        Do("click begin_btn");
        // Once isGameover is set, AddTime adds nothing and the timer stops advancing.
        GameManager.isGameover = true;
        var before = GameManager.timer;
        GameManager.AddTime(3, new GameObject("gift"));
        Engine.Run(1);
        Assert.Equal(before, GameManager.timer);
    }

    [Fact]
    public void OkDoesNothingDuringPlayAndReplaysAfterGameOver() {
        Load();
        Do("click begin_btn");
        Engine.Run(1.35f);
        var before = GameManager.timer;
        // Return during play neither restarts play nor raises GameCnt, but after a death it
        // reloads the scene within 0.25 s.
        Do("press Return");
        Assert.True(GameManager.timer > before && Gm.GameView.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("GameCnt"));
        Hit(Balls()[0]);
        Engine.Frame();
        var old = Gm;
        Do("press Return");
        Engine.Run(0.25f);
        Assert.NotSame(old, Gm);
    }

    [Fact]
    public void OffScreenClicksAndUnknownCommandsChangeNothing() {
        Load();
        // Do reports a refused click as text and leaves the begin screen in place.
        Assert.Equal("no button replay_btn on screen", Do("click replay_btn"));
        Assert.StartsWith("unknown command", Do("jump"));
        Assert.True(Gm.BeginView.activeSelf);
        Assert.False(Gm.GameView.activeSelf);
    }
}
