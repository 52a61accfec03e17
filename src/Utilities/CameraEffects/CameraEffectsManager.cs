using System.Collections.Generic;

namespace Utilities.CameraEffects
{
    /// <summary>
    /// Holds the scene's camera effects, looked up by name, and plays them.
    /// </summary>
    public class CameraEffectsManager : MonoBehaviourSingleton<CameraEffectsManager>
    {
        public List<CameraEffect> Effects = new List<CameraEffect>();

        /// <summary>
        /// Null when no effect has the name.
        /// </summary>
        public CameraEffect this[string effectName]
        {
            get { return Effects.Find(effect => effect.Name == effectName); }
        }

        private void Update()
        {
            for (int i = 0; i < Effects.Count; i++)
            {
                Effects[i].Update();
            }
        }
    }
}
