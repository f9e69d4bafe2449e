/*
 * Plays the player's LWF clips for one randomly chosen character. Start picks CharacterId from 0
 * to 4, stores it on Global and loads that character's texture folder; Global's Awake has already
 * run, so Global.instance is set. Idle, IdleSmile, Run and RunSmile pick a clip and record
 * AnimState, which Player reads to choose between idle and running smiles.
 */
using UnityEngine;
using LWF;
using LWF.UnityRenderer;


public class PlayerAnim : LWFObject
{
    public string AnimPath;
    public string TexturePath;

    private Movie movie;
    public bool bo_isplaying;
    public string CurrentAttach;
    public int CurrentAttachID;
    public string AnimState = string.Empty;
    private Texture t;
    /// <summary>
    /// When false, Start plays nothing; Player.Start calls Idle in any case.
    /// </summary>
    public bool isPlayIdle = false;

    void Start()
    {
        // Random.Range with int arguments excludes the maximum, giving 0–4 to match the five
        // CharacterColor entries.
        Global.instance.CharacterId = Random.Range(0, 5);
        Debug.Log(Global.instance.CharacterId);
        TexturePath = "lwfPlayer" + Global.instance.CharacterId;
        Load(AnimPath, TexturePath + "/", string.Empty, 0, 1f);
        CheckTexture();

        if (isPlayIdle)
        {
            Play("stay");
        }
    }

    public void Idle() {
        Play("stay");
        AnimState = "stay";
    }

    public void IdleSmile()
    {
        Play("stay2");
        AnimState = "staySmile";
    }

    public void Run() {
        // Picks run1 to run4, while RunSmile picks run5 or run6. Both play at 1.5 times 24, which
        // is 36 frames per second.
        int ran = Random.Range(1, 5);
        Play("run"+ran,1.5f);
        AnimState = "run";
    }

    public void RunSmile()
    {
        int ran = Random.Range(5, 7);
        Play("run" + ran, 1.5f);
        AnimState = "runSmile";

    }

    void OnEnable()
    {
    }

    void OnDisable() {
    }

    void CheckRole() {
    }

    void CheckTexture() {
    }


    //播放循环
    private void Play(string name, float framerate = 1f)
    {
        // Also attaches again after Stop has cleared bo_isplaying, so a stopped clip can restart.
        // If Run draws the clip already playing, that clip simply keeps running.
        if (CurrentAttach != name || !bo_isplaying)
        {
            bo_isplaying = true;
            CurrentAttach = name;
            SetFrameRate(framerate);
            movie = lwf.rootMovie.AttachMovie(name, TexturePath, -1);
        }
    }

    //播放一次
    private void PlayOnce(string name, float framerate = 1f)
    {
        if (CurrentAttach != name)
        {
            bo_isplaying = true;
            CurrentAttach = name;
            SetFrameRate(framerate);
            movie = lwf.rootMovie.AttachMovie(name, TexturePath, -1, false, null, null, null, EnterFrame);
        }
        else
        {
            bo_isplaying = true;
            SetFrameRate(framerate);
            movie.Play();
        }

    }

    //停止动画
    public void Stop()
    {
        movie.Stop();
        bo_isplaying = false;
    }

    //设置动画速度
    private void SetFrameRate(float framerate)
    {
        lwf.SetFrameRate((int)(24 * framerate));
    }

    private bool IsPlaying(string name)
    {
        if (name == CurrentAttach) { return true; }
        else { return false; }
    }

    /// <summary>
    /// Stops once the movie reaches its last frame. Only PlayOnce registers this callback.
    /// </summary>
    private void EnterFrame(Movie m)
    {
        if (m.currentFrame == m.totalFrames)
        {
       
            Stop();
        }
    }

    private void PlayAnim(int id, int AnimID)
    {
    }

}
