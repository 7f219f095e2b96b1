/*
 * Deletes its own GameObject on start, with Destroy in play mode and DestroyImmediate in edit
 * mode.
 */
using UnityEngine;

namespace Braroria
{
    [ExecuteInEditMode]
    public class TakeScreenshot : MonoBehaviour
    {
        void Start()
        {
            // Edit mode allows only DestroyImmediate.
            if (Application.isPlaying)
                Destroy(gameObject);
            else
                DestroyImmediate(gameObject);
        }
    }
}
