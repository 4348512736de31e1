using UnityEngine;

/// <summary>
/// Per-chair state shared by the customer, serving and bin code.
/// </summary>
public class TableScript : MonoBehaviour
{
    public int chairID;
    public bool isOwn; // customer own this chair or not
    public GameObject customer;
    public bool isClear = true; // player already pickup an item on the table or not
}
