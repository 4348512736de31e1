/*
 * Floating reward label: shows a signed amount and glides toward the heart or money target it
 * finds by name, then removes itself on arrival.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveItems : MonoBehaviour
{
    public Text valueText;
    public bool isHeart;

    GameObject destPos;
    float m_speed = 3f;

    void Start()
    {
        if (isHeart)
        {
            destPos = GameObject.Find("HeartDestPos");
        } else
        {
            destPos = GameObject.Find("MoneyDestPos");
        }
    }

    public void SetValue(int value, bool isPlaySound = false)
    {
        // Negative values already carry a minus sign; others get a "+ " prefix.
        if (value < 0)
        {
            valueText.text = value.ToString();
        } else
        {
            valueText.text = "+ " + value.ToString();
        }

        if (isPlaySound)
        {
            GetComponent<AudioSource>().Play();
        }
        
    }

	void Update ()
    {
        // Each frame it moves a fraction deltaTime×3 of the remaining gap, about 5% at 60 fps, so
        // it slows as it nears the target.
        transform.position = Vector2.Lerp(transform.position, destPos.transform.position, Time.deltaTime * m_speed);
        if (Vector2.Distance(transform.position, destPos.transform.position) < 0.2f)
        {
            Destroy(gameObject);
        }
	}
}
