using UnityEngine;
using UnityEngine.UI;

public class CoffeeScript : MonoBehaviour
{
    public int coffeeID;
    public GameObject ownTable;
    public Sprite emptyTea;
    public GameObject particle;
    public bool canDrag;
    public bool isEmpty;
    private Vector2 m_mousePos;
    private bool m_isClick;
    private Vector2 m_startPos;

    // Start is called before the first frame update
    void Start()
    {
        m_startPos = transform.position;
        particle.SetActive(false);
    }

    public void Init(int id)
    {
        // The new cup follows the pointer straight away, as m_isClick starts true.
        coffeeID = id;
        GetComponent<SpriteRenderer>().sprite = CoffeePanel.instance.coffeeCups[id].transform.GetChild(0).GetComponent<Image>().sprite;
        m_isClick = true;
    }

    // Update is called once per frame
    void Update()
    {
        m_mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (m_isClick)
        {
            transform.position = m_mousePos;
        }

        if (Input.GetMouseButtonUp(0) && m_isClick)
        {
            // Any release that CharScript does not accept sends the cup back; a full one is
            // restored on the desk.
            PutItem(false, m_startPos);
        }
    }

    public void EatFinish()
    {
        canDrag = true;
        isEmpty = true;
        GetComponent<SpriteRenderer>().sprite = emptyTea;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Char" || col.tag == "NoMoney")
        {
            col.GetComponent<CharScript>().OnEnter(GetComponent<Collider2D>());
            
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Char" || col.tag == "NoMoney")
        {
            col.GetComponent<CharScript>().OnExit(GetComponent<Collider2D>());
        }
    }

    public void PutItem(bool isCorrect, Vector2 pos)
    {
        m_isClick = false;
        if (isCorrect)
        {
            transform.position = pos;
            m_startPos = pos;
            particle.SetActive(true);
        }
        else
        {
            transform.position = m_startPos;
            // Only a full cup is destroyed on a bad drop, and goes back to the desk; an empty one
            // stays at its start position.
            if (!isEmpty)
            {
                CoffeePanel.instance.RestoreCoffee(coffeeID);
                Destroy(gameObject);
            }
        }
    }

    private void OnMouseDown()
    {
        if (!canDrag)
        {
            return;
        }
        m_isClick = true;
        // "Above UI" keeps the dragged cup drawn over the interface.
        GetComponent<SpriteRenderer>().sortingLayerName = "Above UI";
    }
}
