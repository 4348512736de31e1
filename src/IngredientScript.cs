/*
 * Clicking an ingredient, unless a UI panel is showing, loads its sprite and id into the shared
 * object tagged "DragObject". It also records the ingredient in GameManager as the selected,
 * pressed object.
 */
using UnityEngine;

public class IngredientScript : DragItems
{
    public int id;
    public Sprite dragSprite;

    GameObject m_dragObject;

    void Start()
    {
        m_dragObject = GameObject.FindWithTag("DragObject");
    }

    void Update()
    {

    }

    private void OnMouseDown()
    {
        if (GameManager.instance.isUiShowing) return;

        m_dragObject.GetComponent<SpriteRenderer>().sprite = dragSprite;
        m_dragObject.GetComponent<DragObjectScript>().SetID(id);

        GameManager.instance.curSelectObject = gameObject;
        GameManager.instance.isMousePressing = true;
    }
}
