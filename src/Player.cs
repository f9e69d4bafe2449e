/*
 * Moves the player left and right from direction presses, keeps it inside the screen edges, and
 * handles contact with enemies and gifts. DirBtnDown and DirBtnUp track which direction keys are
 * held, so releasing one falls back to the other; they also switch PlayerAnim clips and the
 * footstep sound. An enemy hit uses up the shield when GameManager reports one, followed by a
 * half-second grace period; without a shield it spawns the death effect and sets
 * GameManager.isGameover. A gift adds time taken from the digit at the end of its sprite name and
 * triggers one second of smiling clips.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 主角操控
/// </summary>
public class Player : MonoBehaviour
{

    /// <summary>
    /// 死亡特效
    /// </summary>
    public GameObject DeadEffect;

    public PlayerAnim lwfPlayer;

    //受击护盾
    public GameObject guard;


    //死亡动画
    public Animator MeAniamtion;

    /// <summary>
    /// Its integer value serves as -1/0/1 for movement, sprite flip and comparison with DirBtnUp's
    /// dir, so Left and Right must convert to -1 and 1.
    /// </summary>
    private EPlayerMoveDir moveDir;

    private bool touchingL;

    private bool touchingR;

    /// <summary>
    /// True for 0.5 seconds after a shield absorbs a hit; further enemy contacts in that window are
    /// ignored.
    /// </summary>
    private bool triggeredGuard;

    /// <summary>
    /// While true, direction changes pick the smiling run and idle clips.
    /// </summary>
    private bool smile = false;

    private float scaleRatio = 1.5f;

    void Start()
    {
        lwfPlayer.Idle();
    }

    void Update()
    {
        // Shows the guard whenever GameManager reports a shield; OnTriggerEnter2D hides it again.
        if (GameManager.instance.hasShield && !guard.activeSelf)
        {
            guard.SetActive(true);
        }

        //超出边界
        if (transform.position.x < Global.ScreenLB.x + 0.28f && moveDir < 0) { return; }
        // Movement halts 0.28 units inside either screen edge only while still heading outward, so
        // the player can always turn back.
        if (transform.position.x > Global.ScreenRT.x - 0.28f && moveDir > 0) { return; }
        // Moves 7 units per second in moveDir's direction, scaled by deltaTime so the speed does
        // not depend on frame rate.
        transform.Translate(Vector2.right * (int)moveDir * 7 * Time.deltaTime);
    }

    public void DirBtnDown(int dir)
    {
        if (dir == -1)
        {
            touchingL = true;
        }
        else if (dir == 1)
        {
            touchingR = true;
        }

        // Any dir other than -1 is treated as right.
        moveDir = (dir == -1) ? EPlayerMoveDir.Left : EPlayerMoveDir.Right;
        // A negative x scale mirrors the sprite to face left, at 1.5 times size.
        transform.localScale = new Vector3(dir * scaleRatio, scaleRatio, 1);

        if (smile)
        {
            lwfPlayer.RunSmile();
        }
        else
        {
            lwfPlayer.Run();
        }
        Global.instance.PlayFootSound(true);

    }
    public void DirBtnUp(int dir)
    {
        if (dir == -1)
        {
            touchingL = false;
        }
        else if (dir == 1)
        {
            touchingR = false;
        }

        // Only releasing the key of the current direction changes movement. For example, hold
        // left, press right, then release right, and the player turns back left because touchingL
        // is still set.
        if (dir.Equals((int)moveDir))
        {
            if (dir == -1 && touchingR)
            {
                moveDir = EPlayerMoveDir.Right;
                transform.localScale = new Vector3((int)moveDir * scaleRatio, scaleRatio, 1);
            }
            else if (dir == 1 && touchingL)
            {
                moveDir = EPlayerMoveDir.Left;
                transform.localScale = new Vector3((int)moveDir * scaleRatio, scaleRatio, 1);
            }
            else
            {
                // With neither key held the player stops, the footsteps end, and the idle clip
                // follows the smile state.
                moveDir = EPlayerMoveDir.Idle;
                Global.instance.PlayFootSound(false);

                if (smile)
                {
                    lwfPlayer.IdleSmile();
                }
                else
                {
                    lwfPlayer.Idle();
                }
            }
        }
    }

    IEnumerator IEDelayBox()
    {
        yield return new WaitForSeconds(0.5f);
        triggeredGuard = false;

    }

    void OnTriggerEnter2D(Collider2D col)
    {
        //受击
        if (col.CompareTag("Enemy"))
        {
            //受击
            if (!triggeredGuard)
            {
                if (GameManager.instance.hasShield)
                {
                    Global.instance.PlayShieldSound();

                    // The shield absorbs this hit. Update shows the guard again once GameManager
                    // sets hasShield.
                    GameManager.instance.hasShield = false;
                    guard.SetActive(false);
                    if (!triggeredGuard)
                    {
                        triggeredGuard = true;
                        StartCoroutine(IEDelayBox());

                    }
                }
                else
                {
                    Debug.Log("--------MeAniamtion-----------------");
                    MeAniamtion.enabled = true;
                    Global.instance.PlayFootSound(false);
                    Global.instance.PlaySound(Global.instance.AudioClip_Die);
                    // Spawns the death effect at the player and tints every child of its "bones"
                    // object with the current character's colour, so each child needs a
                    // SpriteRenderer.
                    GameObject go = Instantiate(DeadEffect);
                    Transform tran = go.transform.Find("bones").transform;
                    int count = tran.childCount;
                    for (int i = 0; i < count; i++)
                    {
                        tran.GetChild(i).GetComponent<SpriteRenderer>().color = Global.CharacterColor[Global.instance.CharacterId];
                    }
                    go.transform.position = transform.position;

                    // The player object stays in place; game over is only flagged, and
                    // InputHandler reads the flag to allow a restart.
                    GameManager.isGameover = true;

                }
            }
        }
        //吃礼盒
        if (col.CompareTag("Score"))
        {
            Global.instance.PlaySound(Global.instance.AudioClip_EatGift);
            GameManager.instance.hasGift = false;
            // Pauses the gift's DOTween tweens before GameManager.AddTime receives it.
            col.transform.DOPause();
            StartCoroutine(IESmile());
            string sp = col.GetComponent<SpriteRenderer>().sprite.name;
            // The last character of the sprite name must be a digit: a name ending in 3 adds 3,
            // and any other ending makes int.Parse throw.
            int addScore = int.Parse(sp.Substring(sp.Length - 1, 1));

            GameManager.AddTime(addScore, col.gameObject);
        }

    }

    public void DestoryMe()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }

    //笑容
    IEnumerator IESmile()
    {
        // Both "stay" and "staySmile" start with "stay", so an idle player gets the idle smile and
        // any other state gets the running smile.
        if (lwfPlayer.AnimState.StartsWith("stay"))
        {
            lwfPlayer.IdleSmile();
        }
        else
        {
            lwfPlayer.RunSmile();
        }
        smile = true;

        // smile stays true for one second and affects the clips chosen by direction changes in
        // that time.
        yield return new WaitForSeconds(1.0f);

        smile = false;
    }


}
