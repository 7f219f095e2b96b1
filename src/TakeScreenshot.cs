using UnityEngine;

namespace Braroria
{
    [ExecuteInEditMode]
    public class TakeScreenshot : MonoBehaviour
    {
        /// <summary>
        /// This object removes itself the moment it starts.
        /// </summary>
        void Start()
        {
            Destroy(gameObject);
        }
    }
}
