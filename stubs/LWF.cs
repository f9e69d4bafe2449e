// Stand-in for the LWF renderer (LWF, LWF.UnityRenderer). The LWF data is missing art: Load makes a
// blank placeholder named by the last part of its path, with one texture of that name, and every clip
// it attaches has a fixed length. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LWF {
    public class Movie {
        public string name;
        public int currentFrame = 1, totalFrames = 12;
        internal bool playing = true;
        float frames;
        Action<Movie> enterFrame;
        Dictionary<string, Movie> attached = new Dictionary<string, Movie>();

        public Movie AttachMovie(string linkageName, string attachName, int attachDepth = -1, bool reorder = false,
            Action<Movie> load = null, Action<Movie> postLoad = null, Action<Movie> unload = null, Action<Movie> enterFrame = null) =>
            attached[attachName] = new Movie { name = linkageName, enterFrame = enterFrame };
        public Movie SearchAttachedMovie(string attachName) => attached.GetValueOrDefault(attachName);
        public void Play() { playing = true; }
        public void Stop() { playing = false; }

        // Advances by whole frames, looping, and calls enterFrame after each.
        internal void Exec(float count) {
            foreach (var m in attached.Values.ToList()) m.Exec(count);
            if (!playing) return;
            for (frames += count; frames >= 1 && playing; frames--) {
                currentFrame = currentFrame >= totalFrames ? 1 : currentFrame + 1;
                enterFrame?.Invoke(this);
            }
        }
    }

    public class LWF {
        public Movie rootMovie = new Movie();
        int frameRate = 24;
        public void SetFrameRate(int frameRate) { this.frameRate = frameRate; }
        internal void Exec(float dt) => rootMovie.Exec(frameRate * dt);
    }
}

namespace LWF.UnityRenderer {
    public class TextureContext {
        public Material material = new Material();
    }

    public class TextureItem {
        TextureContext context = new TextureContext();
        public TextureContext Entity() => context;
    }

    public class ResourceCache {
        static ResourceCache instance = new ResourceCache();
        public Dictionary<string, TextureItem> textureCache = new Dictionary<string, TextureItem>();
        public static ResourceCache SharedInstance() => instance;
    }

    public class LWFObject : MonoBehaviour {
        public global::LWF.LWF lwf;

        // The texture goes into the shared cache under lwf name + "/" + texturePrefix + texture name.
        public void Load(string path, string texturePrefix, string fontPrefix, float zOffset, float zRate) {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            lwf = new global::LWF.LWF();
            var cache = ResourceCache.SharedInstance().textureCache;
            if (!cache.ContainsKey(name + "/" + texturePrefix + name)) cache[name + "/" + texturePrefix + name] = new TextureItem();
        }

        internal override void Tick(float dt) => lwf?.Exec(dt);
    }
}
