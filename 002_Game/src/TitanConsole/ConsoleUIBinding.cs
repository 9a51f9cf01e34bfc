/*
 * Toggles the console game object when the device is shaken. A shake is detected by comparing each
 * accelerometer reading with a low-pass filtered average. Further shakes are ignored for 0.6
 * seconds after one is seen.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TitanConsole
{
    public class ConsoleUIBinding : MonoBehaviour
    {
        private static float accelerometerUpdateInterval = 1.0f / 60.0f;
        private static float lowPassKernelWidthInSeconds = 1.0f;
        /// <summary>
        /// The factor is (1/60) / 1, about 0.0167, so each frame moves the average about 1.7%
        /// toward the current reading.
        /// </summary>
        private static float lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
        private static float shakeDetectionThreshold = 2.0f;
        private static float detectionWaitInterval = 0.6f;

        public GameObject consoleGameObject;

        private bool isShakeDetected;
        private Vector3 lowPassValue = Vector3.zero;

        private IEnumerator ShakeDetected()
        {
            isShakeDetected = true;
            yield return new WaitForSeconds(detectionWaitInterval);
            isShakeDetected = false;
        }

        private void Start()
        {
            isShakeDetected = false;
            lowPassValue = Input.acceleration;

            if (Console.instance.defaultHide)
            {
                consoleGameObject.SetActive(false);
            }
        }

        private void Update()
        {
            bool show = false;

            if (!isShakeDetected)
            {
                Vector3 acc = Input.acceleration;
                lowPassValue = Vector3.Lerp(lowPassValue, acc, lowPassFilterFactor);
                // Squared magnitude is compared, so a threshold of 2 means a deviation of about
                // 1.41 in acceleration units.
                if ((acc - lowPassValue).sqrMagnitude >= shakeDetectionThreshold)
                {
                    StartCoroutine(ShakeDetected());
                    show = true;
                }
            }

            // A shake while a text field has focus still starts the cooldown but does not toggle
            // the console.
            if (show && !UICamera.inputHasFocus && consoleGameObject)
            {
                consoleGameObject.SetActive(!consoleGameObject.activeSelf);
            }
        }
    }
}
