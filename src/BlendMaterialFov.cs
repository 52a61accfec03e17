/*
 * Animates a field of view from CurrentFOV to TargetFOV and gives the renderer's material a
 * perspective projection matrix built from it. Start runs a linear DOTween tween on CurrentFOV
 * over BlendTime seconds. Update rebuilds the matrix from the current value every frame, and when
 * the tween completes it calls End.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BlendMaterialFov : MonoBehaviour
{
        private Matrix4x4 customProjection;

        public float CurrentFOV = 20f;

        public float TargetFOV = 60;

        public float BlendTime = 1;

        
        private void Start()
        {
                DOTween.To(() => CurrentFOV, x => CurrentFOV = x, TargetFOV, BlendTime)
                        .SetUpdate(UpdateType.Normal)
                        .SetEase(Ease.Linear)
                        .OnComplete(End);
        }

        /// <summary>
        /// Must run before Start, for example right after AddComponent, because Start reads
        /// TargetFOV and BlendTime only once, when it creates the tween.
        /// </summary>
        public void Setup(float startFOV, float endFOV, float blendTime)
        {
                CurrentFOV = startFOV;
                TargetFOV = endFOV;
                BlendTime = blendTime;
        }
        
        private void Update()
        {
                SetMatrix(CurrentFOV);
        }

        public void End()
        {
                SetMatrix(TargetFOV);
                // Removes only this component; the last matrix stays set on the material.
                Destroy(this);
        }

        private void SetMatrix(float FOV)
        {
                if (SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL"))
                {
                        customProjection = Matrix4x4.Perspective(FOV, Camera.main.aspect, Camera.main.nearClipPlane, Camera.main.farClipPlane);
                }
                else
                {
                        customProjection = Matrix4x4.Perspective(-FOV, -Camera.main.aspect, Camera.main.nearClipPlane, Camera.main.farClipPlane);
                }
                GetComponent<Renderer>().material.SetMatrix("_CustomProjectionMatrix", customProjection);
        }
        
}
