/*
 * Counts how many step recalls the player has left in a level: five each time a level loads, or
 * unlimited when the PlayerPrefs flag for that level is 1. The Image shows a sprite for the count
 * or for infinity.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecallTimes : MonoBehaviour {

    private int recallTimes;

    [SerializeField]
    private Sprite Zero, One, Two, Three, Four, Five, Infinity;


    

    void Start()
    {
        OnLoadLevel();
    }

    public void OnLoadLevel()
    {
        recallTimes = 5;
        int isInfinity = PlayerPrefs.GetInt("RecallTimes" + GameManager.Instance.CurrentLevel.ToString(), 0);
        UpdateRecallDisplay(isInfinity);
    }

    public bool Recall(int level)
    {
        int isInfinity = PlayerPrefs.GetInt("RecallTimes" + level.ToString(), 0);
        // A finite count is spent only while the flag is 0; with flag 1 the recall is always
        // allowed and nothing is spent.
        if (recallTimes > 0 && isInfinity == 0)
        {
            recallTimes--;
            UpdateRecallDisplay(isInfinity);
            return true;
        }
        else if(isInfinity == 1)
        {
            UpdateRecallDisplay(isInfinity);
            return true;
        }
        else return false;
    }

    public void UpdateRecallDisplay(int isInfinity)
    {
        // Only counts 0 to 5 have sprites; the infinity check after the switch overrides whichever
        // one was set.
        switch (recallTimes)
        {
            case 0:
                GetComponent<Image>().sprite = Zero;
                break;
            case 1:
                GetComponent<Image>().sprite = One;
                break;
            case 2:
                GetComponent<Image>().sprite = Two;
                break;
            case 3:
                GetComponent<Image>().sprite = Three;
                break;
            case 4:
                GetComponent<Image>().sprite = Four;
                break;
            case 5:
                GetComponent<Image>().sprite = Five;
                break;
        }
        if(isInfinity == 1)
        {
            GetComponent<Image>().sprite = Infinity;
        }
    }
}
