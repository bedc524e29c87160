// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems), TextMeshPro (TMPro), the video
// player (UnityEngine.Video) and the web requests (WWW, UnityEngine.Networking): the members that the
// kiosk's scripts call. Web requests go over real HTTP, or read the file for a file:// address.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public FontStyle fontStyle { get; set; }
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public struct ColorBlock
    {
        public Color highlightedColor;
    }

    public class Selectable : UIBehaviour
    {
        public ColorBlock colors { get; set; }
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    /// <summary>Its text shows in textComponent.</summary>
    public class InputField : Selectable
    {
        string value = "";
        public Text textComponent;
        public string text
        {
            get => value;
            set { this.value = value ?? ""; if (textComponent != null) textComponent.text = this.value; }
        }
        protected virtual void Start() { }
        public virtual void OnSelect(BaseEventData eventData) { }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public bool isPlaying { get; private set; } = true;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine
{
    /// <summary>Fetches an http(s) or file:// address in the background.</summary>
    public class WWW : YieldInstruction, IPendingOperation
    {
        static readonly HttpClient http = new HttpClient();
        readonly Task<byte[]> fetch;

        public WWW(string url) { fetch = Fetch(url); }
        public bool isDone => fetch.IsCompleted;
        public byte[] bytes => fetch.IsCompletedSuccessfully ? fetch.Result : null;
        public string error => fetch.IsFaulted ? fetch.Exception.InnerException.Message : null;

        internal static Task<byte[]> Fetch(string url) => url.StartsWith("file://")
            ? Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath))
            : http.GetByteArrayAsync(url);
    }
}

namespace UnityEngine.Networking
{
    public static class DownloadHandlerTexture
    {
        /// <summary>The picture downloaded, or null when the request failed.</summary>
        public static Texture2D GetContent(UnityWebRequest www) =>
            www.fetch != null && www.fetch.IsCompletedSuccessfully ? Texture2D.FromPng(www.fetch.Result) : null;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        internal Task<byte[]> fetch;
        public string url { get; set; }
        public string error => fetch != null && fetch.IsFaulted ? fetch.Exception.InnerException.Message : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            fetch = WWW.Fetch(url);
            return new UnityWebRequestAsyncOperation { doneCheck = () => fetch.IsCompleted };
        }

        /// <summary>
        /// Dispose does nothing in this stub, so a fetch still under way runs on; in Unity, Dispose
        /// frees the request's resources.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest { url = uri };
    }
}
