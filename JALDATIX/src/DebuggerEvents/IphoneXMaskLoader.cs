/*
 * Unity component whose Start callback performs no work when the scene starts.
 */
using UnityEngine;


namespace DebuggerEvents
{
    public class IphoneXMaskLoader : MonoBehaviour
    {
        private void Start()
        {

        }



    }

}
