/*
 * The serving bowl that builds an order from ingredients dropped onto it. Its collider is on only
 * while the mouse button is held, so a dragged object tagged DragObject is picked up through the
 * triggers. On release, ProcessIngredient applies that object by its originObjID to the
 * OrderItemScript instance that the bowl creates. Ingredients go in the order plate (0 or 1),
 * noodle (2 or 3), then toppings above 5 and sauce (4 or 5), tracked by three flags that
 * ClearOrderObject resets for the next plate.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    public static PlayerScript instance;

    public GameObject orderItemPrefab;
    public Sprite whitePlate;
    public Sprite pinkPlate;
    public GameObject bowlHighlight;

    public GameObject curOrderItem;

    bool m_havePlate;
    bool m_haveNoodle;
    bool m_haveMoatHin;

    GameObject m_curDragObj;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        bowlHighlight.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetMouseButtonUp(0)) // drop object
        {
            bowlHighlight.SetActive(false);

            if (m_curDragObj != null)
            { 
                ProcessIngredient();            
            }

            // With the collider off between clicks, trigger events only arrive while the button is
            // down.
            GetComponent<Collider2D>().enabled = false;
        }

        if(Input.GetMouseButtonDown(0)) // start drag object
        {
            GetComponent<Collider2D>().enabled = true;
        }
    }

    /// <summary>
    /// Each stage returns early when its step is still missing and the dropped id is not that step.
    /// Dropping 0 creates the order item with id 0 shown, then returns at the noodle check.
    /// Dropping 3 next adds noodle and returns at the sauce check. Dropping 7 adds that topping,
    /// and dropping 4 adds the sauce.
    /// </summary>
    void ProcessIngredient()
    {
        DragObjectScript dragScript = m_curDragObj.GetComponent<DragObjectScript>();
        int objID = dragScript.originObjID; // set object id

        if (!m_havePlate)
        {
            if (objID == 0 || objID == 1)
            {
                curOrderItem = Instantiate(orderItemPrefab, transform.position, Quaternion.identity);
                m_havePlate = true;

                if (objID == 0)
                    curOrderItem.GetComponent<OrderItemScript>().EnableIng(0);
                else
                    curOrderItem.GetComponent<OrderItemScript>().EnableIng(1);

                // Only a plate drop sends the dragged object back to its origin here.
                m_curDragObj.GetComponent<DragObjectScript>().ResetPosition();

                if (GameManager.instance.isTutorialMode)
                {
                    GameManager.instance.pointer.GetComponent<Animator>().Play("MoahToPlate");
                }
            }
            else
                return;
        }

        OrderItemScript orderScript = curOrderItem.GetComponent<OrderItemScript>(); // set order script

        if(!m_haveNoodle) // noodle = 2,3
        {
            if(objID == 2 || objID == 3)
            {
                orderScript.EnableIng(objID);
                m_haveNoodle = true;

                if (GameManager.instance.isTutorialMode)
                {
                    GameManager.instance.pointer.GetComponent<Animator>().Play("PotToPlayer");
                }
            }
            else
                return;
        }

        // Toppings are accepted once noodle is in, whether before or after the sauce.
        if(objID > 5) // set ingredient
        {
            orderScript.EnableIng(objID);
        }

        if(!m_haveMoatHin) // Moat Hin sauce
        {
            if(objID == 4 || objID == 5)
            {
                orderScript.EnableIng(objID);
                m_haveMoatHin = true;

                if (GameManager.instance.isTutorialMode)
                {
                    GameManager.instance.pointer.GetComponent<Animator>().Play("PtoC");
                }
            }
            else
                return;
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(col.tag == "DragObject")
        {
            m_curDragObj = col.gameObject;
            bowlHighlight.SetActive(true);
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        // Leaving any trigger clears the candidate, whatever its tag.
        m_curDragObj = null;
        bowlHighlight.SetActive(false);

    }

    public void ClearOrderObject()
    {
        // Resetting the flags makes the next plate drop instantiate a new order item; curOrderItem
        // keeps pointing at the previous one until then.
        m_curDragObj = null;

        m_havePlate = false;
        m_haveNoodle = false;
        m_haveMoatHin = false;
    }

    private void OnMouseDown()
    {
        Debug.Log("Mouse is on Ma Tay Mhyin");
    }
}
