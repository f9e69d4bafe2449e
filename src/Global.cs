/*
 * Holds shared state for the scene: prefabs, sprite sets, colour palettes, audio sources and the
 * world-space screen corners. Awake stores the component in a static field so other scripts reach
 * it through Global.instance, and it measures the camera corners that Player uses to keep movement
 * on screen. The sound helpers send music, effects, footsteps and shield breaks to separate
 * AudioSources, so each kind of sound plays on its own source. SetImageNum draws a number as five
 * digit images under a given transform.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Global : MonoBehaviour
{
    public GameObject ballPrefab;
  
    public GameObject scorePrefab;

    public Sprite[] BallSp;

    public Sprite[] GiftSp;
    
    public Sprite[] NumGamingSp;

    public Sprite[] NumMainSp;

    public Sprite[] NumEndSp;

    //左下角
    public static Vector2 ScreenLB;
    //右上角
    public static Vector2 ScreenRT;

    /// <summary>
    /// Both palettes have five entries; CharacterColor is indexed by CharacterId, which PlayerAnim
    /// draws from 0 to 4.
    /// </summary>
    public static Color[] Color = new Color[]
    {
        new Color32(193, 48, 48, 255),
        new Color32(130, 182, 26, 255),
        new Color32(4, 153, 205, 255),
        new Color32(175, 84, 207, 255),
        new Color32(228, 163, 8, 255)
    };

    /// <summary>
    /// Player tints every bone of the spawned death effect with the entry for the current
    /// character.
    /// </summary>
    public static Color[] CharacterColor = new Color[]
    {
        new Color32(194, 113, 248, 255),
        new Color32(248, 113, 122, 255),
        new Color32(115, 248, 113, 255),
        new Color32(113, 183, 248, 255),
        new Color32(255, 224, 000, 255)
    };



    //角色Id
    public int CharacterId;

    //背景音乐音源
    public AudioSource BgmMgr;
    //音效音源
    public AudioSource SoungMgr;
    //脚步声音源
    public AudioSource FootSoundMgr;
    //小球声音源
    public AudioSource BallSoundMgr;
    //背景音乐
    public AudioClip AudioClip_Bgm;
    //按钮点击
    public AudioClip AudioClip_BtnClick;

    //死亡
    public AudioClip AudioClip_Die;

    //吃礼盒
    public AudioClip AudioClip_EatGift;

    //加1s
    public AudioClip AudioClip_AddGift;

    //脚步声
    public AudioClip AudioClip_Foot;

    //小球发射声音
    public AudioClip AudioClip_Ball;

    //护盾破碎
    public AudioClip AudioClip_Broken;
   
    /// <summary>
    /// Each Global that wakes overwrites this, so with several in a scene the last one becomes the
    /// instance. Scripts that read it from Start onward find it set, because all Awake calls run
    /// before any Start.
    /// </summary>
    private static Global _instance;

    public static Global instance {
        get {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
        // Camera.main must exist here. Viewport (0,0) and (1,1) map to the world-space bottom-left
        // and top-right corners of the view, and Player stops 0.28 units inside these x values.
        ScreenLB = Camera.main.ViewportToWorldPoint(Vector2.zero);
        ScreenRT = Camera.main.ViewportToWorldPoint(Vector2.one);
    }

    //播放背景音乐
    public void PlayBgm() {
        // Assigning the clip before Play restarts the music from the beginning on every call.
        BgmMgr.clip = AudioClip_Bgm;
        BgmMgr.Play();
    }

    //播放音效
    public void PlaySound(AudioClip ac) {
        // All effects share one source, so a new effect replaces and stops the one that is still
        // playing.
        SoungMgr.clip = ac;
        SoungMgr.Play();
    }

    //播放脚步声
    public void PlayFootSound(bool isPlay) {
      
        // Plays whatever clip is already on FootSoundMgr. Player passes true on each direction
        // press and false when it goes idle or dies.
        if (isPlay)
        {
            FootSoundMgr.Play();
        }
        else {
            FootSoundMgr.Stop();
        }
    }

    //播放护盾破碎
    public void PlayShieldSound() {
        // PlayOneShot layers the clip over whatever BallSoundMgr is playing instead of replacing
        // its clip.
        BallSoundMgr.PlayOneShot(AudioClip_Broken);
    }

    //总次数获取
    public int GetGameCnt() {
        // Each counter reads 0 until its PlayerPrefs key has been written.
        return PlayerPrefs.GetInt("GameCnt", 0);
    }
    
    //插屏次数获取
    public int GetGameInsertCnt() {
        return PlayerPrefs.GetInt("GameInsertCnt", 0);
    }

    //视频次数获取
    public int GetGameVideoCnt() {
        return PlayerPrefs.GetInt("GameVideoCnt", 0);
    }

    //数字赋值 小数
    public void SetImageNum(Transform t ,float num,Sprite[] sp) {
        // Adding 0.005 before truncating rounds to two decimals. For example 3.499 becomes 3.504,
        // so whole is 3, fraction is about 0.504, and the digits come out 0,0,3,5,0.
        num += 0.005f;
        int whole = (int)num;
        float fraction = num - whole;

        // The digits are hundreds, tens, ones, tenths and hundredths, shown by children 0 to 4 of
        // t. Values from 0 up to 999.99 keep every digit within 0–9, so each one can index sp,
        // which needs ten sprites.
        int[] arr = new int[5];
        arr[0] = whole / 100;
        arr[1] = (whole - arr[0] * 100) / 10;
        arr[2] = (int)(num - arr[0] * 100 - arr[1] * 10);
        arr[3] = (int)(fraction * 10);
        arr[4] = (int)(fraction * 100) - arr[3] * 10;

        for (int i = 0; i < 5; i++)
        {
            // Leading zeros are hidden. The hundreds image shows only when that digit is nonzero,
            // and the tens image shows when hundreds or tens is nonzero, so 105 still shows its
            // middle 0.
            t.GetChild(0).gameObject.SetActive(arr[0] == 0 ? false : true);

            if (arr[0] != 0)
            {
                t.GetChild(1).gameObject.SetActive(true);
            }
            else {
                t.GetChild(1).gameObject.SetActive(arr[1] == 0 ? false : true);
            }
            Image img = t.GetChild(i).GetComponent<Image>();
            // SetNativeSize gives each digit image its sprite's own pixel size.
            img.sprite = sp[arr[i]];
            img.SetNativeSize();
        }

    }
}
