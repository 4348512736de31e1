/*
 * Makes an object follow the mouse while GameManager reports the button held. On any mouse release
 * it snaps back to where it stood in Start.
 */
using UnityEngine;

public class DragObjectScript : DragItems
{
    [HideInInspector] public int originObjID;
    [HideInInspector] public bool isMainIng;
    private Vector2 m_mousePos;
    private Vector2 m_startPos;
    
    // Start is called before the first frame update
    void Start()
    {
        m_startPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        m_mousePos = Camera.main.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));

        if (GameManager.instance.isMousePressing)
        {
            transform.position = m_mousePos;
        }

        // Every release resets the position, whatever is under it.
        if (Input.GetMouseButtonUp(0))
        {
            ResetPosition();
        }
    }

    public void ResetPosition()
    {
        transform.position = m_startPos;
    }

    public void SetID(int id)
    {
        originObjID = id;
    }
}
