/*
 * Drives an LWF animation that loads its movie in Awake, tints a cached texture by whether a
 * PlayerPrefs key exists, and plays named clips on request. Awake derives id from TexturePath and
 * then loads, swaps a texture, attaches the first clip and applies the tint, in that order.
 * PlayAnim maps numeric ids to clip names that play once. CurrentAttach remembers the attached
 * clip, so a repeated request resumes the movie instead of attaching it again, and EnterFrame
 * stops playback on the last frame.
 */
using System.Collections.Generic;
using UnityEngine;
using LWF;
using LWF.UnityRenderer;


public class LWFAnim : LWFObject
{
    public string AnimPath;  
    public string TexturePath;  
    public string AnimName;  
                                     
    private Movie movie;    
    public bool bo_isplaying;        
    public string CurrentAttach;
    public int CurrentAttachID;

    private string id = string.Empty;
    private void Awake()
    {
        // Drops the first 11 characters of TexturePath, so TexturePath must be at least that long.
        // The remainder becomes the suffix of both the cache key and the "Role" PlayerPrefs key.
        id = TexturePath.Remove(0, 11);
        Load(AnimPath, TexturePath + "/", string.Empty, 0, 0.001f);
        CheckRole();
        Play(AnimName);
        SetColor();

    }

    void CheckRole() {
        var cache = ResourceCache.SharedInstance().textureCache;
        // Replaces the texture of one fixed cache entry with a texture from Resources, but only
        // when that entry is cached.
        if (cache != null && cache.ContainsKey("CoolQ/CoolQ/MainPlayer/CoolQ")) {
            var item = cache["CoolQ/CoolQ/MainPlayer/CoolQ"];
            var context = item.Entity();
            context.material.mainTexture = Resources.Load("CoolQ/CoolQ0/CoolQ") as Texture;
        }
    }
   public void SetColor() {
        var cache = ResourceCache.SharedInstance().textureCache;
        if (cache != null && cache.ContainsKey("CoolQ/CoolQ/CoolQ" + id + "/CoolQ"))
        {
            var item = cache["CoolQ/CoolQ/CoolQ" + id + "/CoolQ"];
            var context = item.Entity();
            // A stored "Role"+id key leaves the material white, so the texture shows as drawn;
            // without the key the material is tinted black.
            if (PlayerPrefs.HasKey("Role" + id))
            {
                context.material.color = new Color32(255, 255, 255, 255);
            }
            else {
                context.material.color = new Color32(0, 0, 0, 255);
            }

        }
    }
    //播放循环
    private void Play(string name, float framerate = 1f)
    {
        // Attaches again only for a new name, so asking for the clip already attached does
        // nothing.
        if (CurrentAttach != name)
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
    private void Stop()
    {
        movie.Stop();
        bo_isplaying = false;
    }

    //设置动画速度
    private void SetFrameRate(float framerate)
    {
        // The rate is 24 frames per second times the multiplier, truncated, so 1.5 gives 36.
        lwf.SetFrameRate((int)(24 * framerate));
    }

    private bool IsPlaying(string name)
    {
        if (name == CurrentAttach) { return true; }
        else { return false; }
    }

    private void EnterFrame(Movie m)
    {
        // Runs each frame of a once-played movie and stops it at the last frame, which clears
        // bo_isplaying.
        if (m.currentFrame == m.totalFrames)
        {
            Stop();
        }
    }

    public void PlayAnim(int AnimID)
    {
        // Id 0 stops the current movie. Ids outside 0–8 play nothing but are still stored in
        // CurrentAttachID.
        switch (AnimID)
        {
            case 0: Stop(); break;
            case 1: PlayOnce("zuoxia"); break;
            case 2: PlayOnce("zhanqishen"); break;
            case 3: PlayOnce("zhuanshen"); break;
            case 4: PlayOnce("putongxingzou"); break;
            case 5: PlayOnce("zhunbeituishi"); break;
            case 6: PlayOnce("tuishixingzou"); break;
            case 7: PlayOnce("zhanli"); break;
            case 8: PlayOnce("cemianzhanli"); break;
        }
        CurrentAttachID = AnimID;
    }

}
