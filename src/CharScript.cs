/*
 * Drives one customer from arrival to exit. A coroutine slides the guest to its table, and a click
 * starts a thinking phase. The guest then orders a food combination and maybe a coffee, accepts
 * matching items dropped on it, eats, pays and walks out. Update counts down a patience counter
 * only while the guest waits, hides hearts as it falls and sends the guest away when it runs out.
 * OnEnter and OnExit record the item hovering over the guest, and a mouse release in Update checks
 * that item against the order. SetChair must run before Start, because Start moves toward that
 * table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;

public class CharScript : MonoBehaviour
{
    /// <summary>
    /// Only WAIT_FOR_CLICK and WAIT_ORDER drain patience, and dropped items are judged only in
    /// WAIT_ORDER. EAT makes OnExit keep the served item, and MoveRoutine sets MOVE_IN every frame
    /// it runs.
    /// </summary>
    public enum State
    {
        MOVE_IN,
        WAIT_FOR_CLICK,
        THINKING_FOR_ORDER,
        WAIT_ORDER,
        WAIT_COFFEE,
        EAT,
        PAY_MONEY,
        MOVE_OUT
    }
    
    public State charState;
    public GameObject msgBox;
    public GameObject[] hearts;

    public GameObject menuFood;
    public GameObject menuCoffee;
    public GameObject bowlHighlight;
    public GameObject foodPos1;
    public GameObject foodPos2;
    public GameObject wrongImg;
    public GameObject coffeeImage;
    public GameObject angryImage;
    public GameObject moneyImage;
    public GameObject[] thinkingDots;
    public GameObject[] orderImg;
    /// <summary>
    /// Sorted food indices joined as digits, e.g. an order of 2, 5 and 7 gives "257". A dropped
    /// item is accepted only if its itemString equals this string exactly.
    /// </summary>
    public string orderItemString;
    /// <summary>
    /// The itemString of the food item currently over this guest, emptied again in OnExit.
    /// </summary>
    public string comingItemString;
    [HideInInspector] public GameObject myPrefabs;
    /// <summary>
    /// Index of the ordered cup, compared with the coffeeID of the dropped CoffeeScript.
    /// </summary>
    public int cofeID;

    private GameObject m_myTable;
    private GameObject m_orderItem;
    private GameObject m_coffeeItem;
    private List<int> orderNum = new List<int>();
    private int m_orderItemCost;
    /// <summary>
    /// Patience in seconds, and counter starts here. Hearts drop below two thirds and one third of
    /// this value, i.e. below 40 and 20 for a value of 60.
    /// </summary>
    private float waitOrderTime = 60;
    public float counter;
    /// <summary>
    /// Hearts paid by NoMoney-tagged guests; set to 0 once patience runs out.
    /// </summary>
    private int heartCount = 1;
    private bool m_isCoffeeUnlock;
    private bool m_orderCoffee;
    private bool m_orderFood;

    // Start is called before the first frame update
    void Start()
    {
        // Read only here, so the coffee setting is fixed for this guest when it starts.
        m_isCoffeeUnlock = LevelManager.instance.coffee;
        DOTween.Init();
        
        msgBox.SetActive(false);
        menuFood.SetActive(false);
        menuCoffee.SetActive(false);
        bowlHighlight.SetActive(false);
        m_orderItem = null;
        // SetChair must already have set m_myTable. MoveRoutine changes only x, while the shake
        // tween bobs y for the same two seconds.
        StartCoroutine(MoveRoutine(m_myTable.transform.position, 2));
        transform.DOShakePosition(2, new Vector3(0, 0.4f, 0), 10).SetEase(Ease.Linear);
        counter = waitOrderTime;

        for (int i = 0; i < orderImg.Length; i++)
        {
            orderImg[i].SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Patience drains only while waiting for a click or for food, and not in tutorial mode.
        switch (charState)
        {
            case State.WAIT_FOR_CLICK:
                if (!GameManager.instance.isTutorialMode)
                {
                    counter -= Time.deltaTime;
                }
                break;
            case State.WAIT_ORDER:
                if (!GameManager.instance.isTutorialMode)
                {
                    counter -= Time.deltaTime;
                }
                break;
            default:
                break;
        }

        // With waitOrderTime at 60, a counter of 39 hides the third heart and 19 hides the second.
        // These checks run every frame, so a hidden heart stays hidden.
        if (counter < waitOrderTime * 2/3)
        {
            hearts[2].SetActive(false);
        }

        if (counter < waitOrderTime / 3)
        {
            hearts[1].SetActive(false);
        }
        
        // At zero, both menus are hidden and the angry image is shown. The guest leaves only once
        // the counter is below -1.
        if (counter <= 0)
        {
            hearts[0].SetActive(false);
            heartCount = 0;
            menuCoffee.SetActive(false);
            menuFood.SetActive(false);
            angryImage.SetActive(true);
            // The extra second below zero keeps the angry image visible before the guest walks out
            // and frees the table, once, while it still waits.
            if (counter < -1 && (charState == State.WAIT_FOR_CLICK || charState == State.WAIT_ORDER))
            {
                StartCoroutine(MoveRoutine(GameManager.instance.endPoint.transform.position, 2));
                transform.DOShakePosition(2, new Vector3(0, 0.4f, 0), 4).SetEase(Ease.Linear);
                m_myTable.GetComponent<TableScript>().isOwn = false;
                charState = State.MOVE_OUT;
            }
        }
        
        // Every guest checks each mouse release, but only one in WAIT_ORDER with a tracked item
        // reacts. Food is served only if the item is not EMPTY, the table is clear and the strings
        // match exactly.
        if (Input.GetMouseButtonUp(0))
        {
            if (charState == State.WAIT_ORDER)
            {
                if (m_orderItem != null)
                {
                    if (m_orderItem.GetComponent<OrderItemScript>().itemState != OrderItemScript.State.EMPTY)
                    {
                        if (m_myTable.GetComponent<TableScript>().isClear)
                        {
                            if (orderItemString == comingItemString)
                            {
                                m_orderItem.GetComponent<OrderItemScript>().PutItem(true, foodPos1.transform.position);
                                bowlHighlight.SetActive(false);
                                charState = State.EAT;
                                GetComponent<SkeletonAnimation>().AnimationName = "2";
                                m_orderItem.GetComponent<OrderItemScript>().ownTable = m_myTable;
                                GameManager.instance.ClearSelectItem();
                                // Clearing isClear stops a second item, food or coffee, being
                                // served on this table.
                                m_myTable.GetComponent<TableScript>().isClear = false;
                                StartCoroutine(StartEating());
                                GetComponent<AudioSource>().clip = GameManager.instance.getFoodSound;
                                GetComponent<AudioSource>().Play();
                            }
                            else
                            {
                                StartCoroutine(ShowWrongImg());
                            }
                        }
                    }
                }
                
                // charState is checked again here, so food accepted in this same release blocks
                // the coffee branch.
                if (m_coffeeItem != null && charState == State.WAIT_ORDER)
                {
                    // Only StartEating sets m_orderCoffee, so a cup dropped before the meal is
                    // finished is ignored.
                    if (m_orderCoffee)
                    {
                        if (m_myTable.GetComponent<TableScript>().isClear)
                        {
                            if (cofeID == m_coffeeItem.GetComponent<CoffeeScript>().coffeeID)
                            {
                                m_coffeeItem.GetComponent<CoffeeScript>().PutItem(true, foodPos1.transform.position);
                                bowlHighlight.SetActive(false);
                                charState = State.EAT;
                                GetComponent<SkeletonAnimation>().AnimationName = "2";
                                m_orderCoffee = false;
                                m_myTable.GetComponent<TableScript>().isClear = false;
                                m_coffeeItem.GetComponent<CoffeeScript>().ownTable = m_myTable;
                                StartCoroutine(DrinkCoffee());
                                GetComponent<AudioSource>().clip = GameManager.instance.getFoodSound;
                                GetComponent<AudioSource>().Play();
                            }
                            else
                            {
                                StartCoroutine(ShowWrongImg());
                            }
                        }
                        else
                        {
                            // The table is occupied, so the cup is sent back; PutItem(false)
                            // restores a full cup to the desk.
                            m_coffeeItem.GetComponent<CoffeeScript>().PutItem(false, foodPos1.transform.position);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the wrong-item mark and sound for one second. The state does not change, so the guest
    /// keeps waiting.
    /// </summary>
    IEnumerator ShowWrongImg()
    {
        wrongImg.SetActive(true);
        GetComponent<AudioSource>().clip = GameManager.instance.wrongFoodSound;
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(1f);
        wrongImg.SetActive(false);
    }

    /// <summary>
    /// Plays the thinking dots for a random 2 to 5 seconds, then hides them and switches to
    /// WAIT_ORDER before building the order. Thinking sees the new state and ends itself.
    /// </summary>
    IEnumerator ThinkForOrder()
    {
        StartCoroutine(Thinking());
        float thinkTime = Random.Range(2.0f, 5.0f);
        yield return new WaitForSeconds(thinkTime);
        for (int i = 0; i < thinkingDots.Length; i++)
        {
            thinkingDots[i].SetActive(false);
        }
        StopCoroutine(Thinking());
        charState = State.WAIT_ORDER;
        if (GameManager.instance.isTutorialMode)
        {
            GameManager.instance.pointer.SetActive(true);
            GameManager.instance.pointer.GetComponent<Animator>().Play("PlateToPlayer");
        }
        OrderFood();
    }

    /// <summary>
    /// Lights one dot every half second, clears them all and restarts itself. It returns after a
    /// wait once charState is WAIT_ORDER, and that is what ends the loop.
    /// </summary>
    IEnumerator Thinking()
    {
        yield return new WaitForSeconds(0.5f);

        if (charState == State.WAIT_ORDER)
        {
            yield break;
        }

        for (int i = 0; i < thinkingDots.Length; i++)
        {
            thinkingDots[i].SetActive(true);
            yield return new WaitForSeconds(0.5f);
            if (charState == State.WAIT_ORDER)
            {
                yield break;
            }
        }

        for (int i = 0; i < thinkingDots.Length; i++)
        {
            thinkingDots[i].SetActive(false);
        }
        StartCoroutine(Thinking());
    }

    /// <summary>
    /// Builds the order as indices into LevelManager.foodItems, which also index orderImg. The
    /// order starts as a fixed pair: 2 and 5, or, when both moatHinGar and ohnMilk are set, a
    /// random choice between that pair and 3 and 4. Active extras may then be added.
    /// </summary>
    void OrderFood()
    {
        GameObject[] lvItems = LevelManager.instance.foodItems;

        List<GameObject> activeItemsList = new List<GameObject>();

        if (LevelManager.instance.moatHinGar && LevelManager.instance.ohnMilk)
        {
            int ran = Random.Range(0, 2);
            if (ran == 0)
            {
                orderNum.Add(2);
                orderNum.Add(5);
            }
            else
            {
                orderNum.Add(3);
                orderNum.Add(4);
            }
        }
        else
        {
            orderNum.Add(2);
            orderNum.Add(5);
        }

        // Only items above index 5 that are active in the hierarchy can be extras.
        List<GameObject> aKyawList = new List<GameObject>();

        for (int i = 0; i < lvItems.Length; i++)
        {
            if (i > 5 && lvItems[i].activeInHierarchy)
            {
                aKyawList.Add(lvItems[i]);
            }
        }

        Debug.Log("A kyaw list is " + aKyawList.Count);

        // Random.Range(0, 10) > 3 holds for rolls 4 to 9, so extras are added six times in ten.
        // kyawCount runs from 1 to Count minus 1, and is 1 when only one extra is active.
        if (aKyawList.Count > 0 && Random.Range(0, 10) > 3)
        {
            int kyawCount = Random.Range(1, aKyawList.Count);
            for (int f = 0; f < kyawCount; f++)
            {
                // An ID is the food index of an active extra; repeated picks are skipped, so fewer
                // extras than kyawCount can be added.
                int kyawID = System.Array.IndexOf(lvItems, aKyawList[Random.Range(0, aKyawList.Count)]);
                bool isKyaw = false;
                for (int i = 0; i < orderNum.Count; i++)
                {
                    if (kyawID == orderNum[i])
                    {
                        isKyaw = true;
                    }
                }
                if (!isKyaw)
                {
                    orderNum.Add(kyawID);
                }
            }
        }

        // Sorting makes the string independent of pick order, e.g. picks 5, 2 and 8 give "258".
        orderNum.Sort();
        for (int i = 0; i < orderNum.Count; i++)
        {
            orderImg[orderNum[i]].SetActive(true);
            orderItemString += orderNum[i].ToString();
        }
        m_orderFood = true;
        menuFood.SetActive(true);
    }

    /// <summary>
    /// Draws a random position from the count of active cups and uses it directly as the coffeeCups
    /// index for the shown sprite. It stores the same value in cofeID for matching.
    /// </summary>
    void OrderCoffee()
    {
        List<GameObject> coffeeList = CoffeePanel.instance.GetCoffeeCups();
        int ran = Random.Range(0, coffeeList.Count);
        coffeeImage.GetComponent<SpriteRenderer>().sprite = CoffeePanel.instance.coffeeCups[ran].transform.GetChild(0).GetComponent<Image>().sprite;
        cofeID = ran;
        menuCoffee.SetActive(true);
    }

    /// <summary>
    /// Eats for 3 to 4 seconds and adds 50 to the bill. If coffee is unlocked and the roll is 5 to
    /// 9, which is half the time, the guest orders a coffee; otherwise it goes to EatDone after one
    /// more second.
    /// </summary>
    IEnumerator StartEating()
    {
        if (GameManager.instance.isTutorialMode)
        {
            GameManager.instance.pointer.SetActive(false);
        }
        menuFood.SetActive(false);
        charState = State.EAT;
        m_orderItem.GetComponent<SpriteRenderer>().sortingOrder = 2;
        float eatTime = Random.Range(3f, 4f);

        yield return new WaitForSeconds(eatTime);
        m_orderItem.GetComponent<OrderItemScript>().EatFinish();
        GetComponent<SkeletonAnimation>().AnimationName = "1";
        m_orderFood = true;
        int ran = Random.Range(0, 10);
        m_orderItemCost += 50;
        if (m_isCoffeeUnlock && ran > 4)
        {
            m_orderCoffee = true;
            // Going back to WAIT_ORDER reopens drops and resumes the patience countdown.
            // OrderCoffee then runs two seconds later.
            charState = State.WAIT_ORDER;
            StartCoroutine(Thinking());
            yield return new WaitForSeconds(2);
            StopCoroutine(Thinking());
            charState = State.WAIT_ORDER;
            OrderCoffee();
        }
        else
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(EatDone());
        }
    }

    /// <summary>
    /// Drinks for 3 to 4 seconds, waits one more second, adds 20 to the bill and pays out.
    /// </summary>
    IEnumerator DrinkCoffee()
    {
        menuCoffee.SetActive(false);
        m_coffeeItem.GetComponent<SpriteRenderer>().sortingLayerName = "Game";
        charState = State.EAT;
        float drinkTime = Random.Range(3f, 4f);

        yield return new WaitForSeconds(drinkTime);
        m_coffeeItem.GetComponent<CoffeeScript>().EatFinish();
        GetComponent<SkeletonAnimation>().AnimationName = "1";

        yield return new WaitForSeconds(1);
        m_orderItemCost += 20;
        StartCoroutine(EatDone());
    }

    /// <summary>
    /// NoMoney-tagged guests give heartCount hearts. Others pay the bill plus the whole seconds of
    /// patience left, e.g. food 50, coffee 20 and counter 33.7 pay 103. The reward is added a
    /// second after the floating UI item spawns, and then the guest walks to endPoint and frees the
    /// table.
    /// </summary>
    IEnumerator EatDone()
    {
        GameObject noteMoney = null;
        int moneyCount = 0;
        if (gameObject.tag == "NoMoney")
        {
            moneyCount = 0;
        }
        else
        {
            moneyCount = m_orderItemCost + (int)counter;
        }

        if (GameManager.instance.isTutorialMode)
        {
            GameManager.instance.pointer.SetActive(true);
            GameManager.instance.pointer.GetComponent<Animator>().Play("DragToBin");
        }

        if (gameObject.tag != "NoMoney")
        {
            moneyImage.SetActive(true);
            noteMoney = Instantiate(GameManager.instance.moneyUI, transform.position, Quaternion.identity);
            noteMoney.GetComponent<MoveItems>().SetValue(moneyCount, true);
        }
        else
        {
            noteMoney = Instantiate(GameManager.instance.heartUI, transform.position, Quaternion.identity);
            noteMoney.GetComponent<MoveItems>().SetValue(heartCount, true);
        }

        // Parenting with worldPositionStays set to false and then setting the position places the
        // UI item over the guest.
        noteMoney.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
        noteMoney.GetComponent<RectTransform>().position = transform.position;
        yield return new WaitForSeconds(1);
        charState = State.PAY_MONEY;

        if (gameObject.tag == "NoMoney")
        {
            GameManager.instance.AddReward(0, heartCount);
        }
        else
        {
            GameManager.instance.AddReward(moneyCount, 0);
        }

        GetComponent<Renderer>().sortingLayerName= "Default";
        StartCoroutine(MoveRoutine(GameManager.instance.endPoint.transform.position, 2));
        transform.DOShakePosition(2, new Vector3(0, 0.4f, 0), 4).SetEase(Ease.Linear);
        m_myTable.GetComponent<TableScript>().isOwn = false;
        Debug.Log(gameObject.name + " is calling Is Own.");
    }

    /// <summary>
    /// Called from this guest's trigger and from CoffeeScript. Food is tracked only when it is in
    /// MAKING state, and coffee whatever its state, in both cases only while the guest waits to
    /// order.
    /// </summary>
    public void OnEnter(Collider2D col)
    {
        if (col.tag == "OrderItem" && charState == State.WAIT_ORDER)
        {
            if (col.GetComponent<OrderItemScript>().itemState == OrderItemScript.State.MAKING)
            {
                bowlHighlight.SetActive(true);
                m_orderItem = col.gameObject;
                comingItemString = col.GetComponent<OrderItemScript>().itemString;
            }
        }

        if (col.tag == "Coffee" && charState == State.WAIT_ORDER)
        {
            m_coffeeItem = col.gameObject;
            bowlHighlight.SetActive(true);
        }
    }

    private void OnTriggerEnter2D(Collider2D c)
    {
        OnEnter(c);
    }

    /// <summary>
    /// Ignored while eating, so StartEating and DrinkCoffee can still use the served item. Any
    /// other exit drops the tracked food, but drops the coffee only when the exiting collider is
    /// tagged Coffee.
    /// </summary>
    public void OnExit(Collider2D c)
    {
        if (charState == State.EAT)
        {
            return;
        }
        comingItemString = string.Empty;
        bowlHighlight.SetActive(false);
        ClearOrderItem();
        if (c.tag == "Coffee")
        {
            m_coffeeItem = null;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        OnExit(collision);
    }

    public void ClearOrderItem()
    {
        m_orderItem = null;
    }

    /// <summary>
    /// Moves along x only, with a lerp clamped over timeToMove seconds, and keeps y. Arrival is
    /// when the x-and-y distance falls under 0.02. The guest then snaps into place, shows its
    /// message box and enters WAIT_FOR_CLICK.
    /// </summary>
    IEnumerator MoveRoutine(Vector3 destination, float timeToMove)
    {
        msgBox.SetActive(false);
        var startPosition = transform.position;
        var reachedDestination = false;
        float elapsedTime = 0f;
        while(!reachedDestination)
        {
            charState = State.MOVE_IN;
            if (Vector2.Distance(transform.position, destination) < 0.02f)
            {
                reachedDestination = true;
                transform.position = destination;
                GetComponent<MeshRenderer>().sortingLayerName = "Game";
                charState = State.WAIT_FOR_CLICK;
                msgBox.SetActive(true);
                if (GameManager.instance.isTutorialMode)
                {
                    GameManager.instance.pointer.SetActive(true);
                }
            }

            elapsedTime += Time.deltaTime;
            float t = Mathf.Clamp((elapsedTime / timeToMove), 0f, 1f);
            float posx = Vector3.Lerp(startPosition, destination, t).x;
            Vector3 pos = new Vector2(posx, transform.position.y);
            transform.position = pos;

            // AddExitChar is called on each frame the loop runs with x above 14.
            if (transform.position.x > 14)
            {
                GameManager.instance.AddExitChar(myPrefabs, gameObject);
            }

            yield return null;
        }
    }

    /// <summary>
    /// The tutorial pointer is hidden on any click. Only a click in WAIT_FOR_CLICK starts the
    /// thinking phase.
    /// </summary>
    private void OnMouseDown()
    {
        if (GameManager.instance.isTutorialMode)
        {
            GameManager.instance.pointer.SetActive(false);
            GameManager.instance.pointer.GetComponent<Animator>().Play("PlateToPlayer");
        }
        if (charState == State.WAIT_FOR_CLICK)
        {
            charState = State.THINKING_FOR_ORDER;
            StartCoroutine(ThinkForOrder());
        }
    }

    void GenerateLevel()
    {
    }

    /// <summary>
    /// Must be called before Start, which moves toward this table. The collider is enabled only if
    /// the table is clear at seating time.
    /// </summary>
    public void SetChair(GameObject chair)
    {
        m_myTable = chair;
        if (chair.GetComponent<TableScript>().isClear)
        {
            GetComponent<Collider2D>().enabled = true;
        }
    }
}
