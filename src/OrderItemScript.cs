/*
 * A plate of food that is built up, dragged to a destination and later cleared away. EnableIng
 * turns on ingredient child objects by id: 0 and 1 set the plate sprite, and higher ids go into
 * checkList. A press starts a drag that follows the mouse, and PutItem either leaves the plate in
 * the EATING state or sends it back to its start. EatFinish then turns it into an empty plate of
 * the same colour.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderItemScript : DragItems
{
    public enum State
    {
        MAKING,
        EATING,
        EMPTY,
    }

    public State itemState;

    public Sprite emptyPlateWhite;
    public Sprite emptyPlatePink;

    public int cost;
    public string itemString;
    public GameObject particle;
    
    public GameObject[] orderIngList;

    [HideInInspector]
    public GameObject ownTable;

    /// <summary>
    /// m_startPos is where a rejected drop sends the plate back; a correct drop replaces it.
    /// </summary>
    bool m_isClicked;
    bool m_isPlateWhite;
    Vector2 m_startPos;

    public List<int> checkList = new List<int>();

    private void Awake()
    {
        HideIng();
    }

    void HideIng()
    {
        foreach (GameObject ing in orderIngList)
        {
            ing.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        m_startPos = transform.position;
        particle.SetActive(false);

    }

    // Update is called once per frame
    void Update()
    {
        switch(itemState)
        {
            case State.MAKING:

                break;

            case State.EATING:

                break;

            case State.EMPTY:

                break;
        }

        if(m_isClicked)
        {
            Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            transform.position = mousePosition;
        }

        if(Input.GetMouseButtonUp(0) && m_isClicked)
        {
            m_isClicked = false;

            PutItem(false, m_startPos);
            // PutItem sets sorting order 10 for a rejected drop, and this line then leaves it at
            // 2.
            GetComponent<SpriteRenderer>().sortingOrder = 2;
        }
    }

    private void OnMouseDown()
    {
        // A plate already placed for eating can no longer be picked up.
        if (itemState == State.EATING) // eating-setting
            return;

        // Each press appends the sorted ids as digits, so checkList {6, 8} gives "68". itemString
        // is emptied only by a rejected drop in PutItem, so a second press before that gives
        // "6868".
        for (int i = 0; i < checkList.Count; i++) // check ingredient 
        {
            itemString += checkList[i].ToString();
        }

        m_isClicked = true;
        GameManager.instance.curSelectObject = gameObject;
    }

    public void EnableIng(int id)
    {
        // An id that is already shown is ignored, so this method never adds the same id to
        // checkList twice.
        if (orderIngList[id].activeInHierarchy)
            return;

        orderIngList[id].SetActive(true);

        // The plate colour is set by whichever of id 0 or 1 was enabled last, and EatFinish uses
        // it later.
        if (id == 0)
        {
            m_isPlateWhite = true;
            GetComponent<SpriteRenderer>().sprite = orderIngList[id].GetComponent<SpriteRenderer>().sprite;
            return;
        }

        if(id == 1)
        {
            m_isPlateWhite = false;
            GetComponent<SpriteRenderer>().sprite = orderIngList[id].GetComponent<SpriteRenderer>().sprite;
            return;
        }

        // Ids 0 and 1 have already returned above, so only ingredient ids reach checkList. Sorting
        // means the order in which they were added does not change itemString.
        if (id != 0 || id != 1)
        {
            checkList.Add(id);
            checkList.Sort(); // sorting list from small int to large int
        }

    }

    public void EatFinish()
    {
        itemState = State.EMPTY;
        HideIng();
        GetComponent<SpriteRenderer>().enabled = true;  // show sprite

        if (m_isPlateWhite)
        {
            GetComponent<SpriteRenderer>().sprite = emptyPlateWhite;
        }
        else
            GetComponent<SpriteRenderer>().sprite = emptyPlatePink;
    }

    public void PutItem(bool isCorrect, Vector2 pos)
    {
        m_isClicked = false;
        if(isCorrect)
        {
            transform.position = pos;
            // EATING blocks pickup in OnMouseDown, and the new position becomes the home for any
            // later drop.
            itemState = State.EATING;
            m_startPos = pos;

            particle.SetActive(true);
        }
        else
        {
            transform.position = m_startPos;

            itemString = string.Empty;
            GetComponent<SpriteRenderer>().sortingOrder = 10;
        }
    }
}
