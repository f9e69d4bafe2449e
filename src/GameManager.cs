/*
 * Runs one round of the game, from the start screen to game over. Awake wires the UI, fills the
 * two ball pools with 12 balls each, plays the intro tweens and starts the 5-second countdown for
 * the video offer. Begin starts three loops that run until the static isGameover flag is set:
 * IETimer keeps score, IECreateBall spawns a ball pair every 1.3 s into the left and right queues,
 * and IEGift drops gifts. ChangeTip and Update make each edge tip track the y of a queued ball.
 * Once isGameover turns true, Update runs its game-over branch a single time, saving the best
 * score and showing the end view, and replay reloads the scene.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;

public class GameManager : MonoBehaviour {
    #region props
    /// <summary>
    /// The score in seconds, plus gift bonuses. It is static so the static AddTime can change it.
    /// Static values keep their value across scene reloads.
    /// </summary>
    public static float timer = 0;
    public static bool isGameover = false;
    static bool TipsFlag = false;

    public Transform land;
    static Image time_bar, time_head;
    public RectTransform timeNum;
    Image RedHaloEffect;//红色跳出特效
    GameObject EndView;
    public Transform endbg;
    Button replay_btn;
    public Button endShare_btn;
    public GameObject BeginView;
    public RectTransform forwardBgLeft;
    public RectTransform forwardBgRight;
    public Button share_btn;
    public GameObject GameView;
    public GameObject VideoView;
    public Button video_btn;
    public Button novideo_btn;
    public Text videoTime_t;
    public Button begin_btn;
    public Transform pool, poolL, poolR;
    Transform runingPool;
    Queue<GameObject> leftBallQueue = new Queue<GameObject>();
    Queue<GameObject> rightBallQueue = new Queue<GameObject>();
    public bool hasShield;
    public Transform bgs;

    /// <summary>
    /// Index 0 is the left tip and 1 the right tip; each entry is the ball that tip is tracking.
    /// </summary>
    static Transform[] ballTipsFollow = new Transform[2];
    static bool animAddTime = false;
    #endregion

    private static GameManager _instance;
    public static GameManager instance {
        get {

            return _instance;
        }
    }
    public GameObject LeftTip;
    public GameObject RightTip;

    public Transform stars;
    public void ReStart() {
        StartCoroutine(IEReplay());
    }
    public Transform _player;
    Vector3 offsetPos;
    bool gameovered;
    private void Awake() {
        if(TipsFlag) {
            LeftTip.SetActive(false);
            RightTip.SetActive(false);
        }
        _instance = this;

        Application.targetFrameRate = 45;
        var trans = GameObject.Find("UI").transform;
        time_bar = trans.Find("GameView/time_bar").GetComponent<Image>();
        time_head = time_bar.transform.Find("head").GetComponent<Image>();
        RedHaloEffect = trans.Find("GameView/RedHaloEffect").GetComponent<Image>();
        EndView = trans.Find("GameoverView").gameObject;
        replay_btn = EndView.transform.Find("btns/replay_btn").GetComponent<Button>();
        // The replay button and ReStart both start the same coroutine, IEReplay.
        replay_btn.onClick.AddListener(() => { StartCoroutine(IEReplay()); });
        begin_btn.onClick.AddListener(Begin);
        video_btn.onClick.AddListener(() => {
            VideoView.SetActive(false);
            // The countdown was started by name, and Unity can only stop a coroutine started that
            // way by passing the same name.
            StopCoroutine("IEVideoMissTimer");
            SdkManager.instance.PlayVideo();
        });
        novideo_btn.onClick.AddListener(() => {
            VideoView.SetActive(false);
            StopCoroutine("IEVideoMissTimer");
        });
        StartCoroutine("IEVideoMissTimer");

        pool = transform.Find("pool");
        poolL = pool.Find("L");
        poolR = pool.Find("R");
        runingPool = transform.Find("runingPool");
        // Prewarms 24 balls: the first 12 go to poolL, the other 12 to poolR.
        for (int i = 0; i < 24; i++) {
            GameObject go = Instantiate(Global.instance.ballPrefab);
            go.transform.parent = i < 12 ? poolL : poolR;
            go.SetActive(false);
        }

        //开始界面 数据展示
        RectTransform title = BeginView.transform.Find("title").GetComponent<RectTransform>();
        title.DOAnchorPosX(0, 0.4f).SetEase(Ease.InOutBack);
        RectTransform startView_Btns = BeginView.transform.Find("btns").GetComponent<RectTransform>();
        startView_Btns.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutBack);

        RectTransform bestTrans = BeginView.transform.Find("best").GetComponent<RectTransform>();
        RectTransform downTouch = BeginView.transform.Find("touch").GetComponent<RectTransform>();
        Global.instance.SetImageNum(bestTrans.Find("num").transform, PlayerPrefs.GetFloat("BestScore"), Global.instance.NumMainSp);
        downTouch.GetComponent<Image>().DOFade(0.2f, 0.5f).SetLoops(-1).SetEase(Ease.InOutCubic);

        //point 按钮
        share_btn.onClick.AddListener(() => {
            SdkManager.instance.DoShare();
        });

        // Shows one randomly chosen background child and hides the others.
        int rd = UnityEngine.Random.Range(0, bgs.childCount);
        for (int i = 0; i < bgs.childCount; i++) {
            if (i == rd) {
                bgs.GetChild(i).gameObject.SetActive(true);
            } else {
                bgs.GetChild(i).gameObject.SetActive(false);
            }
        }

        endShare_btn.onClick.AddListener(() => {
            SdkManager.instance.DoShare();
        });
        //动画表现
        forwardBgLeft.DOAnchorPosX(-1100f, 0.3f);
        forwardBgRight.DOAnchorPosX(1100f, 0.3f);

    }
    IEnumerator IEVideoMissTimer() {
        // Counts down from 5 s in 0.02 steps. The label shows the rounded value, e.g. 4.48
        // displays "( 4 s )", and the offer hides when the count reaches zero.
        float cnt = 5f;
        while (cnt > 0) {
            cnt -= 0.02f;
            videoTime_t.text = "( " + Mathf.Round(cnt) + " s )";
            yield return new WaitForSeconds(0.02f);
        }
        VideoView.SetActive(false);
        StopCoroutine("IEVideoMissTimer");
    }
    public void Begin() {
        TipsFlag = true;
        if(TipsFlag) {
            LeftTip.SetActive(false);
            RightTip.SetActive(false);
        }
        VideoView.SetActive(false);
        StopCoroutine("IEVideoMissTimer");
        Global.instance.PlaySound(Global.instance.AudioClip_BtnClick);
        forwardBgLeft.DOAnchorPosX(-2400f, 0.8f);
        forwardBgRight.DOAnchorPosX(2400f, 0.8f).OnComplete(() => {
            forwardBgLeft.gameObject.SetActive(false);
            forwardBgRight.gameObject.SetActive(false);
        });
        BeginView.SetActive(false);
        GameView.SetActive(true);
        isGameover = false;
        timer = 0;
        timeColor = 0;
        // Parks both tips on the screen edges with zero height, so they stay invisible until
        // ChangeTip grows them.
        ballTips[0].transform.DOMoveX(Global.ScreenLB.x - 0.002f, 0.01f);
        ballTips[1].transform.DOMoveX(Global.ScreenRT.x - 0.002f, 0.01f);
        ballTips[0].DOScaleY(0, 0.01f);
        ballTips[1].DOScaleY(0, 0.01f);
        StartCoroutine(IETimer());
        StartCoroutine(IEGift());
        StartCoroutine(IECreateBall());

        //音效
        Global.instance.PlayBgm();
        // Adds one to the stored play count each time a round begins.
        int gameCnt = Global.instance.GetGameCnt();
        gameCnt++;
        PlayerPrefs.SetInt("GameCnt", gameCnt);
    }
    void BgMover() {

    }

    // Update is called once per frame
    void Update() {
        // gameovered latches after the first game-over frame so the shake, end view and score save
        // happen once.
        if (gameovered)
            return;
        if (isGameover) {
            Debug.Log("Gameover");
            gameovered = true;
            Camera.main.DOShakePosition(0.2f, 0.3f, 50, 180);//镜头抖动
            Camera.main.DOOrthoSize(4.65f, 0.5f).SetEase(Ease.InCirc);
            ballTips[0].DOScaleY(0, 0.1f);
            ballTips[1].DOScaleY(0, 0.1f);
            ShowEndView();
            StartCoroutine(IEShowInsert());
            Global.instance.BgmMgr.Stop();

            // The best score is kept in PlayerPrefs under "BestScore", the same key Awake reads
            // for the start screen.
            float bestScore = PlayerPrefs.GetFloat("BestScore");
            if (timer > bestScore) {
                bestScore = timer;
                PlayerPrefs.SetFloat("BestScore", bestScore);
            }
            Global.instance.SetImageNum(EndView.transform.Find("score/your/num"), timer, Global.instance.NumEndSp);
            Global.instance.SetImageNum(EndView.transform.Find("score/best/num"), bestScore, Global.instance.NumEndSp);

            return;
        }

        // Each frame a tip keeps its x on the screen edge and copies the y of the ball it follows.
        for (int i = 0; i < 2; i++) {
            if (null != ballTipsFollow[i]) {
                Vector2 pos = ballTips[i].transform.position;
                pos.y = ballTipsFollow[i].position.y;
                ballTips[i].transform.position = pos;
            }
        }
    }
    public Transform[] ballTips;
    public Camera uiCamera;
    int timeColor;

    /// <summary>
    /// Called by IECreateBall and by a Ball hitting a Wall. It returns if that side's queue is
    /// empty; otherwise it moves the tip to the oldest queued ball. The tip collapses, takes the
    /// ball's color and regrows to 8 × size after 0.3 s, e.g. size 0.5 gives scaleY 4.
    /// </summary>
    public void ChangeTip(int side) {


        if (side == 0 && leftBallQueue.Count <= 0)
            return;
        if (side == 1 && rightBallQueue.Count <= 0)
            return;
        //飞镖队列
        if (side == 0) {
            ballTipsFollow[0] = leftBallQueue.Dequeue().transform;
        } else if (side == 1) {
            ballTipsFollow[1] = rightBallQueue.Dequeue().transform;
        }

        ballTips[side].DOScaleY(0, 0.01f);
        var ball = ballTipsFollow[side].GetComponent<Ball>();
        ballTips[side].GetComponent<SpriteRenderer>().DOColor(Global.Color[ball.colorId], 0.1f);
        ballTips[side].DOScaleY(8 * ball.size, 0.05f).SetDelay(0.3f);
    }

    public bool hasGift;
    /// <summary>
    /// Spins the gift and flies it to the top at x = timer % 10 - 5, e.g. timer 23.4 puts it at x =
    /// -1.6, then adds t. The bar animation plays only if the tens digit is unchanged: 23 + 5 = 28
    /// animates, 23 + 8 = 31 does not. When the digit changes, IETimer sets the fill and calls
    /// ChangeColor instead.
    /// </summary>
    public static void AddTime(int t, GameObject gift) {
        if (isGameover)
            return;
        int prevTime = (int)timer;
        gift.transform.DORotate(new Vector3(0, 0, 2000), 0.8f);
        gift.transform.DOMove(new Vector2(timer % 10 - 5, 6f), 0.85f).SetEase(Ease.Linear).OnComplete(() => {
            timer += t;
            if ((int)timer / 10 == prevTime / 10) {
                // animAddTime stops IETimer from overwriting fillAmount until the tween finishes.
                animAddTime = true;
                var color = time_bar.color;
                time_bar.DOColor(Global.Color[UnityEngine.Random.Range(0, 5)], 0.1f);
                time_bar.DOColor(Global.Color[UnityEngine.Random.Range(0, 5)], 0.1f).SetDelay(0.1f);
                time_bar.DOColor(Global.Color[UnityEngine.Random.Range(0, 5)], 0.1f).SetDelay(0.2f);
                time_bar.DOColor(color, 0.1f).SetDelay(0.3f);
                time_bar.DOFillAmount(timer % 10 / 10, 0.2f).SetEase(Ease.InCubic).OnComplete(() => {
                    Global.instance.PlaySound(Global.instance.AudioClip_AddGift);
                    animAddTime = false;
                });

            }
        });
    }
    void ToCreateBall() {
        for (int i = 0; i < 2; i++) {
            GameObject ball = null;
            var pool = i == 0 ? poolL : poolR;
            // Takes the first pooled child if there is one and moves it under runingPool; an empty
            // pool falls back to a new instance.
            if (pool.childCount > 0) {
                ball = pool.GetChild(0).gameObject;
                ball.SetActive(true);
                ball.transform.parent = runingPool;
            }
            if (null == ball) {
                ball = Instantiate(Global.instance.ballPrefab);
            }
            float sz = UnityEngine.Random.Range(0.35f, 0.65f);
            int rdColor = UnityEngine.Random.Range(0, 5);
            float rdHeight = UnityEngine.Random.Range(0.5f, 5.5f);
            // Lower balls move faster: height 0.5 gives speed 2.8 + 0.07 × 6.5 = 3.255, and height
            // 5.5 gives 2.905. The side value 2i - 1 is -1 for the left pool and 1 for the right.
            ball.GetComponent<Ball>().SetProps(sz, rdColor, 2.8f + 0.07f * (7f - rdHeight), 2 * i - 1, rdHeight);
            if (i == 0) {
                leftBallQueue.Enqueue(ball);
            } else {
                rightBallQueue.Enqueue(ball);
            }
        }
    }
    /// <summary>
    /// The bar takes color cid and the head takes the next color, pulsing toward the one after. If
    /// hasLand is true, the land flashes through all five colors, offset by a random rd, over 0.75
    /// s and then returns to white.
    /// </summary>
    void ChangeColor(int cid, bool hasLand) {
        //颜色切换        
        var nextColorId = (cid + 1) % 5;
        time_bar.color = Global.Color[cid];
        time_head.color = Global.Color[nextColorId];
        time_head.DOColor(Global.Color[(nextColorId + 1) % 5], 0.5f).SetLoops(-1).SetEase(Ease.InOutCubic);

        //土地变色
        int rd = UnityEngine.Random.Range(0, 20);
        if (hasLand) {
            var lands = land.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < lands.Length; ++i) {
                lands[i].DOColor(Global.Color[(rd + timeColor + 1) % 5], 0.15f);
                lands[i].DOColor(Global.Color[(rd + timeColor + 2) % 5], 0.15f).SetDelay(0.15f);
                lands[i].DOColor(Global.Color[(rd + timeColor + 3) % 5], 0.15f).SetDelay(0.3f);
                lands[i].DOColor(Global.Color[(rd + timeColor + 4) % 5], 0.15f).SetDelay(0.45f);
                lands[i].DOColor(Global.Color[(rd + timeColor + 5) % 5], 0.15f).SetDelay(0.6f);
                lands[i].DOColor(Color.white, 0.1f).SetDelay(0.75f);
            }
        }
    }
    /// <summary>
    /// The end panel and score slide in after 0.8 s and the buttons after 1 s, so the camera shake
    /// and zoom play first.
    /// </summary>
    void ShowEndView() {
        EndView.SetActive(true);
        //add end view anim
        RectTransform _endbg = endbg.GetComponent<RectTransform>();

        _endbg.DOAnchorPosY(100f, 0.6f).SetDelay(0.8f);
        RectTransform your_score = EndView.transform.Find("score").GetComponent<RectTransform>();
        RectTransform bgbest_score = EndView.transform.Find("btns").GetComponent<RectTransform>();
        your_score.DOLocalMoveX(-26, 0.6f).SetDelay(0.8f).SetEase(Ease.InOutCubic);
        bgbest_score.DOLocalMoveY(-100f, 0.6f).SetDelay(1f).SetEase(Ease.InOutBack);

    }
    //间隔播放插屏
    IEnumerator IEShowInsert() {
        yield return new WaitForSeconds(2f);
        SdkManager.instance.ShowInsert(true);
    }
    //计时器
    IEnumerator IETimer() {

        while (!isGameover) {
            if (timer < 999)
                timer += 0.02f;
            Global.instance.SetImageNum(timeNum, timer, Global.instance.NumGamingSp);
            if (!animAddTime) {
                time_bar.fillAmount = timer % 10 / 10;
            }
            time_head.GetComponent<RectTransform>().anchoredPosition = new Vector2(time_bar.fillAmount * 1940, 0.01f);
            if (time_bar.fillAmount > 0.07f) {
                timeNum.SetParent(time_head.transform);
            } else {
                timeNum.SetParent(time_bar.transform);
                timeNum.DOAnchorPosX(81, 0.01f);
            }
            // The color index steps every 10 seconds and wraps after 5 steps, e.g. timer 23 gives
            // 2; Begin sets it to 0, so the first change comes at 10 s.
            if (timeColor != (int)timer / 10 % 5) {
                timeColor = (int)timer / 10 % 5;
                ChangeColor(timeColor, true);
            }
            yield return new WaitForSeconds(0.01f);
        }
    }
    //创建小球
    IEnumerator IECreateBall() {
        while (!isGameover) {
            yield return new WaitForSeconds(1.3F);
            ToCreateBall();
            if (null == ballTipsFollow[0]) {
                ChangeTip(0);
            }
            if (null == ballTipsFollow[1]) {
                ChangeTip(1);
            }
        }
    }
    //创建礼物
    IEnumerator IEGift() {
        // One gift at a time: a new one may drop once the last has been eaten.
        while (!isGameover) {
            // The integer Random.Range excludes its upper bound, so the wait is 5 to 9 whole
            // seconds.
            yield return new WaitForSeconds(UnityEngine.Random.Range(5, 10));
            if (hasGift)
                continue;
            hasGift = true;
            GameObject scoreGo = Instantiate(Global.instance.scorePrefab);
            SpriteRenderer _sr = scoreGo.GetComponent<SpriteRenderer>();
            _sr.sprite = Global.instance.GiftSp[UnityEngine.Random.Range(0, 3)];
            scoreGo.transform.position = new Vector2(UnityEngine.Random.Range(-5f, 5f), 7f);
            scoreGo.transform.DOMoveY(-2.6f, 1.5f).SetEase(Ease.OutBounce);
            scoreGo.transform.DORotate(new Vector3(0, 0, 3000f), 1.5f);
            // Picks a start color from 0 to 4. The gift then cycles through 8 colors at 0.3 s
            // each, for 2.4 s in total.
            int rdColorId = UnityEngine.Random.Range(0, 20) % 5;
            for (int i = 0; i < 8; i++) {
                _sr.DOColor(Global.Color[(rdColorId + i) % 5], 0.3f).SetDelay(0.3f * i);
            }
        }
    }
    /// <summary>
    /// Resets the static game-over flag, because statics keep their value through the reload. The
    /// 0.2 s wait lets the click sound start before the scene changes.
    /// </summary>
    public IEnumerator IEReplay() {
        isGameover = false;
        Global.instance.PlaySound(Global.instance.AudioClip_BtnClick);
        yield return new WaitForSeconds(0.2f);
        SceneManager.LoadScene("game");
    }
}
