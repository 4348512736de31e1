using UnityEngine;
using Spine.Unity;

public class AnimationLoop : MonoBehaviour
{
    public SkeletonGraphic shopLogo;
    
    // Start is called before the first frame update
    void Start()
    {
        // Queues "idle" on track 0 with looping on and zero delay, so it follows whatever is
        // already playing there.
        shopLogo.AnimationState.AddAnimation(0, "idle", true, 0);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
