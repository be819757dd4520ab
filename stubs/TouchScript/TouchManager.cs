// Stand-in for TouchScript's TouchManager and touch layers (layer list only; touches come from InputSimulator).
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript
{
    public class TouchManager : MonoBehaviour
    {
        private static TouchManager _instance;
        private readonly List<TouchScript.Layers.TouchLayer> _layers = new List<TouchScript.Layers.TouchLayer>();

        public static TouchManager Instance
        {
            get
            {
                if (_instance == null)
                    new GameObject("TouchManager").AddComponent<TouchManager>();
                return _instance;
            }
        }

        // An existing but disabled manager takes no touches.
        internal static bool AcceptsTouches
        {
            get { return _instance == null || _instance.isActiveAndEnabled; }
        }

        public IList<TouchScript.Layers.TouchLayer> Layers
        {
            get { return _layers.AsReadOnly(); }
        }

        public bool AddLayer(TouchScript.Layers.TouchLayer layer, int index)
        {
            _layers.Remove(layer);
            _layers.Insert(Mathf.Clamp(index, 0, _layers.Count), layer);
            return true;
        }

        public void ChangeLayerIndex(int at, int to)
        {
            var layer = _layers[at];
            _layers.RemoveAt(at);
            _layers.Insert(to, layer);
        }

        private void Awake()
        {
            if (_instance == null)
                _instance = this;
        }
    }
}

namespace TouchScript.Layers
{
    public abstract class TouchLayer : MonoBehaviour
    {
    }

    public class CameraLayer2D : TouchLayer
    {
    }
}
