/*
 * A bin that discards an order plate or coffee dropped on it, frees the table the item came from,
 * and charges coins for food thrown away. The trigger callbacks remember the item hovering over
 * the bin and tilt the lid with a DOTween rotation. Update acts on the remembered item when the
 * mouse button is released. An empty plate instead ends the tutorial by storing SHOW_TUTORIAL as
 * DONE.
 */
using UnityEngine;
using DG.Tweening;

public class RecycleScript : MonoBehaviour
{
    public Transform recycleCover;

    GameObject m_recycleItem;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetMouseButtonUp(0))
        {
            if (m_recycleItem != null)
            {
                if (m_recycleItem.tag == "OrderItem")
                {
                    PlaySound();

                    // A plate tied to a table marks that table clear and re-enables its customer's
                    // collider, so that customer can be clicked again.
                    if (m_recycleItem.GetComponent<OrderItemScript>().ownTable != null)
                    {
                        GameObject targetTable = m_recycleItem.GetComponent<OrderItemScript>().ownTable;
                        targetTable.GetComponent<TableScript>().isClear = true;

                        if (targetTable.GetComponent<TableScript>().customer != null)
                            targetTable.GetComponent<TableScript>().customer.GetComponent<Collider2D>().enabled = true;
                    }
                    
                    // Any plate not in the EMPTY state costs 25 coins, including one that was on a
                    // table; an empty plate costs nothing.
                    if(m_recycleItem.GetComponent<OrderItemScript>().itemState == OrderItemScript.State.EMPTY)
                    {
                        Destroy(m_recycleItem); // this item was finished in tutorial mode
                        GameManager.instance.pointer.SetActive(false);
                        PlayerPrefs.SetString("SHOW_TUTORIAL", "DONE");
                    }
                    else
                    {
                        Destroy(m_recycleItem);
                        GameManager.instance.ClearSelectItem();

                        GameObject moneyEffect = Instantiate(GameManager.instance.moneyUI, transform.position, Quaternion.identity);
                        moneyEffect.GetComponent<MoveItems>().SetValue(-25, false); // loss 25 coin
                        // SetParent with worldPositionStays false keeps the effect's local values,
                        // so its world position is set again below to place it over the bin.
                        moneyEffect.transform.SetParent(GameObject.Find("MainCanvas").transform, false);

                        moneyEffect.GetComponent<RectTransform>().position = transform.position; // set money effect position

                        GameManager.instance.AddReward(-25,0);
                    }

                }
                else if(m_recycleItem.tag == "Coffee")
                {
                    PlaySound();

                    // Coffee taken from a table is thrown away for free; only coffee with no table
                    // costs 20 coins.
                    if (m_recycleItem.GetComponent<CoffeeScript>().ownTable != null)
                    {
                        GameObject targetTable = m_recycleItem.GetComponent<CoffeeScript>().ownTable;
                        targetTable.GetComponent<TableScript>().isClear = true;

                        if (targetTable.GetComponent<TableScript>().customer != null)
                            targetTable.GetComponent<TableScript>().customer.GetComponent<Collider2D>().enabled = true;

                        Destroy(m_recycleItem);

                    }
                    else
                    {
                        Destroy(m_recycleItem);

                        GameObject moneyEffect = Instantiate(GameManager.instance.moneyUI, transform.position, Quaternion.identity);
                        moneyEffect.GetComponent<MoveItems>().SetValue(-20, false); // loss 20 coin
                        moneyEffect.transform.SetParent(GameObject.Find("MainCanvas").transform, false);

                        moneyEffect.GetComponent<RectTransform>().position = transform.position; // set money effect position

                        GameManager.instance.AddReward(-20,0);
                    }
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D col) // detect recycle object
    {
        if(col.tag == "OrderItem")
        {
            m_recycleItem = col.gameObject;
            // The lid tilts to 25 degrees over half a second while an item hovers over the bin.
            recycleCover.DORotate(new Vector3(0, 0, 25), 0.5f);
        }


        if (col.tag == "Coffee")
        {
            m_recycleItem = col.gameObject;
            recycleCover.DORotate(new Vector3(0, 0, 25), 0.5f);
        }
    }

    private void OnTriggerExit2D(Collider2D collision) // cancel recycle object
    {
        // Any object leaving the trigger closes the lid and forgets the item, whatever its tag.
        recycleCover.DORotate(Vector3.zero, 0.5f);
        m_recycleItem = null;
    }

    void PlaySound()
    {
        GetComponent<AudioSource>().Play();
    }

    public void Recycle_Enter()
    {
    }

    public void Recycle_Exit()
    {
    }
}
