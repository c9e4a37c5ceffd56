/*
 * Turns the camera with the mouse within limits around its starting rotation and can jitter its
 * local position with Perlin noise. Start records the starting angles and position. Update adds to
 * the yaw and pitch offsets, clamps them and rebuilds the rotation every frame. SetControl gates
 * all of Update and also locks or frees the cursor, so turning control off stops both turning and
 * the shake. SetLowLifeShake switches the jitter on or off and snaps the camera back to the
 * recorded position when it is turned off.
 */
using UnityEngine;

namespace MireNex.Player 
{
    public class CameraController : MonoBehaviour
    {
        #region Variables and Inspector
        [Header("Settings")]
        [Tooltip("Sensitivity of the mouse movement.")]
        [SerializeField] private float mouseSensitivity = 100f;
        
        [Tooltip("Maximum angle the camera can look up or down.")]
        [SerializeField] private float maxVerticalAngle = 80f; 
        
        [Tooltip("Maximum angle the camera can look left or right from its initial position.")]
        [SerializeField] private float maxHorizontalAngle = 80f;

        [Header("Low Life Shake Settings")]
        [SerializeField] private float shakeFrequency = 5f;
        [SerializeField] private float shakeAmplitude = 0.05f;

        /// <summary>
        /// These are offsets in degrees from the starting angles, kept apart from them so the clamp
        /// limits how far the camera turns from where it began.
        /// </summary>
        private float _currentYawOffset;
        private float _currentPitchOffset;
        
        private float _startX;
        private float _startY;
        
        private Vector3 _initialLocalPos;
        
        private bool _canControl = true;
        private bool _isLowLifeShakeActive;
        #endregion
        
        private void Start()
        {
            SetControl(true);
            
            Vector3 initialRotation = transform.localEulerAngles;
            _startX = initialRotation.x;
            _startY = initialRotation.y;
            
            _initialLocalPos = transform.localPosition;
        }

        private void Update()
        {
            if(!_canControl) return;
            // The 0.02 factor means a raw delta of 1 at sensitivity 100 turns the camera 2
            // degrees.
            float mouseX = Input.GetAxisRaw("Mouse X") * mouseSensitivity * 0.02f;
            float mouseY = Input.GetAxisRaw("Mouse Y") * mouseSensitivity * 0.02f;
            
            _currentYawOffset += mouseX;
            // This is subtracted because moving the mouse up gives a positive Y, and a lower X
            // angle tilts the camera up.
            _currentPitchOffset -= mouseY;

            _currentYawOffset = Mathf.Clamp(_currentYawOffset, -maxHorizontalAngle, maxHorizontalAngle);
            _currentPitchOffset = Mathf.Clamp(_currentPitchOffset, -maxVerticalAngle, maxVerticalAngle);

            float finalX = _startX + _currentPitchOffset;
            float finalY = _startY + _currentYawOffset;
            
            transform.localRotation = Quaternion.Euler(finalX, finalY, 0f);

            if (_isLowLifeShakeActive)
            {
                float time = Time.time * shakeFrequency;
                
                // Perlin output of about 0 to 1 is centred and doubled to about -1 to 1, so each
                // axis moves up to shakeAmplitude (0.05 units by default). The different sample
                // coordinates keep the three axes from moving in step.
                float offsetX = (Mathf.PerlinNoise(time, 0) - 0.5f) * 2f * shakeAmplitude;
                float offsetY = (Mathf.PerlinNoise(0, time) - 0.5f) * 2f * shakeAmplitude;
                float offsetZ = (Mathf.PerlinNoise(time, time) - 0.5f) * 2f * shakeAmplitude;

                transform.localPosition = _initialLocalPos + new Vector3(offsetX, offsetY, offsetZ);
            }
            else if (transform.localPosition != _initialLocalPos)
            {
                 transform.localPosition = _initialLocalPos;
            }
        }

        public void SetLowLifeShake(bool active)
        {
            _isLowLifeShakeActive = active;
            if(!active) transform.localPosition = _initialLocalPos; 
        }

        public void SetControl(bool active)
        {
            _canControl = active;
            if (active)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
    }
}
