using UnityEngine;

public class DragItems : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Empty virtual hook for subclasses to handle mouse release.
    /// </summary>
    public virtual void MouseUp()
    {
        
    }
}
