using UnityEngine;
using VLEditorLogic;

namespace VLResValidateCheck.Scripts
{
    public class CommandLineBehaviour : MonoBehaviour
    {

        void Awake()
        {
            // Kept across scene loads so this object lives for the whole tool session.
            DontDestroyOnLoad(gameObject);
        }

        // Use this for initialization
        void Start () {
		
        }
	
        // Update is called once per frame
        void Update () {
		
        }
    }
}
