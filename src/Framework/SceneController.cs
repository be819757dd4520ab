using UnityEngine;

namespace Alpha
{
    // What a screenshot shows.
    public enum ViewType
    {
        World
    }

    // Lives on the boot camera: runs the actions every frame, holds the dialog queue and the global touch switch.
    public class SceneController : MonoBehaviour
    {
        private static SceneController _instance;
        private readonly ActionManager _actionManager = new ActionManager();
        private DialogsPool _dialogsPool;

        public static bool IsShuttingDown;

        public static SceneController Instance
        {
            get
            {
                if (_instance == null && !IsShuttingDown)
                    new GameObject("SceneController").AddComponent<SceneController>();
                return _instance;
            }
        }

        public ActionManager ActionManager
        {
            get { return _actionManager; }
        }

        public DialogsPool DialogsPool
        {
            get
            {
                if (_dialogsPool == null)
                    _dialogsPool = new DialogsPool();
                return _dialogsPool;
            }
        }

        // False: no button or gesture of the game answers touches.
        public bool TouchEnabled { get; set; }

        // World units are design pixels.
        public float PixelsPerMeter
        {
            get { return 1f; }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public tk2dCamera tk2dCamera
        {
            get { return GetComponent<tk2dCamera>(); }
        }

        private void Awake()
        {
            _instance = this;
            IsShuttingDown = false;
            TouchEnabled = true;
        }

        private void Update()
        {
            _actionManager.Update(Time.deltaTime);
        }

        private void OnApplicationQuit()
        {
            IsShuttingDown = true;
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
                IsShuttingDown = true;
            }
        }

        // Nothing renders here: the picture is a blank texture of the asked size.
        public void TakeScreenshot(ViewType view, Rect rect, System.Action<Texture2D> done)
        {
            var texture = new Texture2D(Mathf.Max(1, (int)rect.width), Mathf.Max(1, (int)rect.height));
            if (done != null)
                done(texture);
        }
    }
}
