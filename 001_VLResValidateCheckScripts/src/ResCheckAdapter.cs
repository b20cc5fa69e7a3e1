using System;
using UnityEngine;
using VLResValidateCheck.Scripts;
using System.Collections.Generic;
using VLHttpClient;
using VLTool;
using System.Collections;
using Object = UnityEngine.Object;
using MessageHelper = VLEditorLogic.Message;
using VLEngine;
using VLConUtility;
namespace VLResValidateCheck.Scripts
{
    public class ResCheckAdapter : MonoBehaviour
    {
        private static ResCheckAdapter mInstance;
        public static ResCheckAdapter Instance {get{return mInstance;}}

        private void Awake()
        {
            // Last instance to wake wins; a second copy in a later scene replaces the static
            // reference.
            mInstance = this;
            DontDestroyOnLoad(gameObject);
            // Touching the singleton here forces the checker to exist before any UI asks for
            // dependencies.
            var check = ResValidateCheck.ResValidateCheck.instance;
            

        }

        private void OnDestroy()
        {

        }

        private IEnumerator EndNetwork()
        {
            

            // Waits one frame before the coroutine finishes.
            yield return 0;
            

        }
    }
}
