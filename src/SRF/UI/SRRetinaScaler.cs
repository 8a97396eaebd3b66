using UnityEngine;
using UnityEngine.UI;

namespace SRF.UI
{
    /// <summary>
    ///     Component to allow UI sharpness by using an increased resolution when run on high-dpi devices.
    /// </summary>
    [AddComponentMenu("SRF/UI/Retina Scaler")]
    [RequireComponent(typeof(CanvasScaler))]
    public class SRRetinaScaler : SRMonoBehaviour
    {
        /// <summary>
        ///     Setting to disable pixel perfect on start up (assumed that this is set true to enable dynamically)
        /// </summary>
        [SerializeField]
        private bool _disablePixelPerfect;

        /// <summary>
        ///     Amount to increase the number of pixels by
        /// </summary>
        [SerializeField]
        private float _retinaScale = 2;

        /// <summary>
        ///     Threshold for increasing to retina resolutions
        /// </summary>
        [SerializeField]
        private int _thresholdDpi = 250;

        /// <summary>
        ///     Threshold for increasing to retina resolutions
        /// </summary>
        public int ThresholdDpi { get { return _thresholdDpi; } }

        /// <summary>
        ///     Amount to increase retina scaling by
        /// </summary>
        public float RetinaScale { get { return _retinaScale; } }

        /// <summary>
        /// Runs once at Start, so a later change in DPI or in the scaler's settings is not picked
        /// up.
        /// </summary>
        private void Start()
        {
            // Dont do scaling, if the dpi cannot be resolved
            var dpi = Screen.dpi;
            // Screen.dpi is 0 when the platform cannot report it; this check also skips negative
            // values.
            if (dpi <= 0)
            {
                return;
            }

            // Strictly greater, so at exactly the threshold (250 by default) nothing changes.
            if (dpi > ThresholdDpi)
            {
                var comp = GetComponent<CanvasScaler>();

                // In ConstantPixelSize mode the scaler uses scaleFactor directly, so the change
                // below takes effect.
                comp.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
                // Multiplies the existing factor rather than replacing it, e.g. 1 becomes 2 with
                // the default scale of 2.
                comp.scaleFactor = comp.scaleFactor * RetinaScale;

                // Disable pixel perfect - its too 'perfect'
                if (_disablePixelPerfect)
                {
                    // Reached only on devices above the threshold.
                    GetComponent<Canvas>().pixelPerfect = false;
                }
            }
        }
    }
}
