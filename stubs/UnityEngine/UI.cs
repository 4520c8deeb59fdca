// Stand-in for the Unity engine: UI, TextMeshPro, video, pointer events and scene management,
// written from the scripts that call them and shared/ENGINE.md.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;

        /// <summary>
        /// Unity's SetNativeSize does nothing when there is no sprite; this stub reads sprite.rect
        /// straight away, so it throws on a null sprite.
        /// </summary>
        public void SetNativeSize() => ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveAllListeners() => listeners.Clear();
            public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public int maxVisibleCharacters = 99999;
    }
}

namespace UnityEngine.Video
{
    /// <summary>Records the url it was told to play; nothing is fetched or shown.</summary>
    public class VideoPlayer : Behaviour
    {
        public string url;
        public bool isLooping, playOnAwake = true;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public Scene(int buildIndex) { this.buildIndex = buildIndex; }
        public int buildIndex { get; }
        public string name => buildIndex < 0 ? "" : Host.scenes[buildIndex].name;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(Host.activeScene);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Host.pendingScene = sceneBuildIndex;

        public static void LoadScene(string sceneName) => LoadScene(Host.scenes.FindIndex(s => s.name == sceneName));

        internal static void ClearSceneLoaded() => sceneLoaded = null;

        internal static void RaiseSceneLoaded(Scene scene)
        {
            foreach (var handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                try { ((Action<Scene, LoadSceneMode>)handler)(scene, LoadSceneMode.Single); }
                catch (Exception e) { Host.LogException(e); }
            }
        }
    }
}
