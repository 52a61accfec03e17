/*
 * Overlay callback that loads a texture and a material from Resources in OnStart; its Update and
 * OnGUI add nothing to the base timing.
 */
using UnityEngine;

    public class OverlayCallback_BlitScreen : OverlayCallback
    {
        private Texture tex;
        private Material mat;

        public override void Update()
        {
            base.Update();
        }

        void OnGUI()
        {
        }

        public override void OnStart()
        {
            tex = Resources.Load("Materials/Textures/A Gray Day_left") as Texture;

            mat = Resources.Load("Materials/testDecal") as Material;
        }
    }
