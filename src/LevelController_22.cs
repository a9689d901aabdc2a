/*
 * Runs a level where a boy and girl walk left each day while the cursor is pulled toward a
 * food-selling boss and a piano offers a gift. Start caches Fungus dialog objects and subscribes
 * to the Boss, Piano and AnimeDone events. The day runs as a coroutine chain: MainHandle walks the
 * pair past checkpoints, opens a piano window, then reaches the end-of-day check, where
 * EndDayHandle plays the pig animation and hands control to the flowchart's NextDay block. Money
 * grows on days without buying food, and a piano press with enough money cancels the day loop and
 * runs the good ending. Flags such as IsAlreadyBuyFood and IsWaitingAnimeDone are shared between
 * these coroutines and event handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Fungus;

public class LevelController_22 : MonoBehaviour
{
    //--------------FUNGUS------------------
    private Flowchart mainflow;
    /// <summary>
    /// Found at Start as the first child of OptionUIObj; shown on pause and hidden on resume.
    /// </summary>
    private GameObject OptionUI;
    private Vector3 OptionUIOriginalPos;
    private bool IsOptionUICanControl = true;
    private GameObject menudialog;
    private GameObject saydialog;
    /// <summary>
    /// Whether the menu dialog was open when the game paused, so resuming restores it instead of
    /// always showing it.
    /// </summary>
    private bool m_MenuDialogState;
    //-------------END FUNGUS------------------

    //-----------other---------
    public GameObject Boy;
    public GameObject Girl;
    public GameObject Boss;
    public GameObject Piano;
    public GameObject CheckPos;
    public GameObject CheckPos2;
    public GameObject EndDayCheckPos;
    public GameObject BuyFoodPos;
    /// <summary>
    /// Negative speed makes Person22 translate toward lower x, so both characters walk left.
    /// </summary>
    private float WalkSpeed_Deafault = -1f;
    public GameObject PigAnime;
    public GameObject Bubble_Food;
    public GameObject Bubble_Gift;
    public GameObject TalkContent;
    public GameObject allblack;
    /// <summary>
    /// Set on the first boss press of a day; it blocks further purchases, marks the day as sad and
    /// blocks the gift. InitEveryThing clears it.
    /// </summary>
    private bool IsAlreadyBuyFood = false;
    /// <summary>
    /// Set before playing the pig animation and cleared by OnAnimeDone; coroutines poll it each
    /// frame to wait for the animation.
    /// </summary>
    private bool IsWaitingAnimeDone = false;
    /// <summary>
    /// Counts days ended without buying food; it is never reset here, so it carries across days.
    /// </summary>
    private int Money;
    /// <summary>
    /// Captured at Start so InitEveryThing can put both characters back at the start of each new
    /// day.
    /// </summary>
    private Vector3 boyOriginPos;
    private Vector3 GirlOriginPos;
    //---------------EVENT------------
    private void Update()
    {
    }

    private void Start()
    {
        boyOriginPos = Boy.transform.position;
        GirlOriginPos = Girl.transform.position;
        //my start
        mainflow = GetComponent<Flowchart>();
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;

        // The Boss event also fires when MyMouseController drags the cursor onto the boss, so
        // buying food can happen without a click.
        MyEventManager.StartListening("Boss", OnBossBePressed);
        MyEventManager.StartListening("Piano", OnPianoBePressed);
        MyEventManager.StartListening("AnimeDone", OnAnimeDone);
        // Records progress in the chapter and unlocks an album entry as soon as the level loads.
        GameController._instance.SetChapter2MaxLevel(2);
        GameController._instance.UnLockAlbum(2, 1);
    }



    private void OnBossBePressed()
    {
        // Stops the cursor pull whether or not food is bought, so a second press only releases the
        // cursor.
        MyMouseController._instance.StopMouseForce();
        if (IsAlreadyBuyFood)
        {
        }
        else
        {            
            IsAlreadyBuyFood = true;
            StartCoroutine(BossBePressHandle());
        }
    }

    /// <summary>
    /// Plays the food purchase: the boy fades out, reappears at BuyFoodPos buying, shows the food
    /// bubble and food state, fades back to where he stood, then both walk on. The waits of 1.5 s
    /// after each 1 s fade let each fade finish before the teleport.
    /// </summary>
    IEnumerator BossBePressHandle()
    {
        // Turns the boy toward the boss: if the boss is to his right he faces right (IsfaceLeft
        // false).
        if (Boss.transform.position.x > Boy.transform.position.x)
        {
            Boy.GetComponent<Person22>().SetWalking(0, false);
        }
        else
        {
            Boy.GetComponent<Person22>().SetWalking(0, true);
        }

        // Turns the girl toward BuyFoodPos while she stands still.
        if (Girl.transform.position.x > BuyFoodPos.transform.position.x)
        {
            Girl.GetComponent<Person22>().SetWalking(0, true);
        }
        else
        {
            Girl.GetComponent<Person22>().SetWalking(0, false);
        }

        // Saved so the boy can be returned to the same spot after the trip to BuyFoodPos.
        var originalPos = Boy.transform.position;
        //对男孩进行动作
        iTween.ColorTo(Boy, new Color(1, 1, 1, 0), 1.0f);
        yield return new WaitForSeconds(1.5f);
        Boy.transform.position = BuyFoodPos.transform.position;
        Boy.GetComponent<Person22>().SetWalking(0, true);
        Boy.GetComponent<Person22>().SetBuyFood(true);
        iTween.ColorTo(Boy, new Color(1, 1, 1, 1), 1.0f);
        yield return new WaitForSeconds(2.0f);
        AddTalkBubble(LanguageManager.Instance.GetTextValue("Level22.SausageText"), BubbleType.FoodBubble);
        Boy.GetComponent<Person22>().SetFood(true);

        iTween.ColorTo(Boy, new Color(1, 1, 1, 0), 1.0f);
        yield return new WaitForSeconds(1.5f);
        Boy.GetComponent<Person22>().SetBuyFood(false);
        Boy.transform.position = originalPos;
        Boy.GetComponent<Person22>().SetWalking(0, true);
        iTween.ColorTo(Boy, new Color(1, 1, 1, 1), 1.0f);
        yield return new WaitForSeconds(1.5f);
        // Both characters resume walking left after the purchase finishes.
        Boy.GetComponent<Person22>().SetWalking(WalkSpeed_Deafault, true);
        Girl.GetComponent<Person22>().SetWalking(WalkSpeed_Deafault, true);
    }

    /// <summary>
    /// Set once the gift is bought; later piano presses return at once.
    /// </summary>
    private bool IsBuyGift = false;
    private float LastPianoEventTime = 0;
    /// <summary>
    /// A press is acted on only when more than 4 s have passed since the last accepted press. With
    /// no food bought and Money of at least 2 it starts the good ending; otherwise the boss shows a
    /// refusal bubble. Example: accepted press at 10 s, new press at 14.5 s gives a delta of 4.5,
    /// under 6, so Boss1 is shown; a press at 17 s gives 7, so Boss2.
    /// </summary>
    private void OnPianoBePressed()
    {
        float DeltaTimeToLastClicked = Mathf.Abs(LastPianoEventTime - Time.time);
        if (IsBuyGift)
        {
            return;
        }

        if (DeltaTimeToLastClicked > 4.0f)
        {
            LastPianoEventTime = Time.time;
            if (IsAlreadyBuyFood || Money < 2)
            {
                if (DeltaTimeToLastClicked < 6.0f)
                {
                    AddTalkBubble(LanguageManager.Instance.GetTextValue("Level22.Boss1"), BubbleType.GiftBubble);
                }
                else
                {
                    AddTalkBubble(LanguageManager.Instance.GetTextValue("Level22.Boss2"), BubbleType.GiftBubble);
                }
                return;
            }
            IsBuyGift = true;
            menudialog.SetActive(false);
            // Stops MainHandle and any running purchase so the day loop cannot reach OnEndDay
            // during the ending.
            StopAllCoroutines();
            StartCoroutine(GoodEndHandle());

        }
    }

    /// <summary>
    /// Plays the crying pig animation, waits for its AnimeDone, then fades the piano out and the
    /// boy in beside the girl before the flowchart's Success block runs.
    /// </summary>
    IEnumerator GoodEndHandle()
    {
        PigAnime.GetComponent<Animator>().SetBool("IsCry", true);
        PigAnime.GetComponent<Animator>().Play("Appear");
        IsWaitingAnimeDone = true;
        // Polls each frame until OnAnimeDone clears the flag.
        while (true)
        {
            if (IsWaitingAnimeDone == false)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        PigAnime.GetComponent<Animator>().Play("Init");
        AddTalkBubble(LanguageManager.Instance.GetTextValue("Level22.Boss3"), BubbleType.GiftBubble);
        iTween.ColorTo(Piano, new Color(1, 1, 1, 0), 1.0f);
        yield return new WaitForSeconds(1.2f);
        iTween.ColorTo(Boy, new Color(1, 1, 1, 0), 1.0f);
        yield return new WaitForSeconds(1.5f);
        // Places the boy 1.7 units to the girl's left, facing right toward her.
        Boy.transform.position = Girl.transform.position + new Vector3(-1.7f, 0.02f, 0);
        Boy.GetComponent<Person22>().SetWalking(0, false);
        iTween.ColorTo(Boy, new Color(1, 1, 1, 1), 1.0f);
        yield return new WaitForSeconds(3f);

        mainflow.ExecuteBlock("Success");
    }

    //-------------FUNGUS--------------
    public enum BubbleType
    {
        FoodBubble,
        GiftBubble
    }

    public void LoadDataFromGameControl()
    {
    }


    /// <summary>
    /// Copies the flowchart's IsSuccess into GameController, where level 23 reads it to choose its
    /// success or fail path.
    /// </summary>
    public void SaveDataFromGameControl()
    {
        GameController._instance.IsLevel22Success = mainflow.GetBooleanVariable("IsSuccess");
    }

    //UI-options
    public void OnGamePause()
    {

        // Guards pause and resume alike; while the flag is false both calls do nothing.
        if (!IsOptionUICanControl) return;

        GameController._instance.IsGamePaused = true;
        OptionUI.GetComponent<OptionController>().UpdateSlider();
        OptionUI.SetActive(true);


        // Pauses the typewriter and blocks dialog input only if a say dialog is showing, so
        // OnGameStart mirrors the same check.
        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Writer>().Paused = true;
            saydialog.GetComponent<DialogInput>().enabled = false;
        }
        m_MenuDialogState = menudialog.activeSelf;
        menudialog.SetActive(false);
    }
    void SetOptionUINotActive()
    {
        OptionUI.SetActive(false);
    }

    void SetOptionUICanControl()
    {
        IsOptionUICanControl = true;
    }



    public void OnGameStart()
    {
        if (!IsOptionUICanControl) return;

        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Writer>().Paused = false;
            saydialog.GetComponent<DialogInput>().enabled = true;
        }
        GameController._instance.IsGamePaused = false;
        menudialog.SetActive(m_MenuDialogState);
        // Re-enables the flowchart on every resume.
        mainflow.enabled = true;
        OptionUI.SetActive(false);

    }
    public void BackToTitle()
    {
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }

    public void NextLevel()
    {
        bool IsSuccess = mainflow.GetBooleanVariable("IsSuccess");
        GameController._instance.IsLevel22Success = IsSuccess;
        SceneManager.LoadScene("level2-3");
    }

    /// <summary>
    /// Runs one day. The pull strength on the cursor toward the boss grows with Money (0 gives 6, 1
    /// gives 8, 2 or more gives 10). Once the boy passes CheckPos, the boss and piano are hidden
    /// and the pull stops. After CheckPos2 the pair stop facing each other, and the piano is
    /// offered for 8 s while the WaitQuestion block runs. They then walk on until EndDayCheckPos
    /// ends the day.
    /// </summary>
    IEnumerator MainHandle()
    {
        Girl.GetComponent<Person22>().SetWalking(WalkSpeed_Deafault);
        Boy.GetComponent<Person22>().SetWalking(WalkSpeed_Deafault);
        Boss.GetComponent<HidenItemController>().SetHideItemActive(true);
        Piano.GetComponent<HidenItemController>().SetHideItemActive(false);

        if (Money == 0)
        {
            MyMouseController._instance.StartMouseForceToPos(Boss, "Boss", 6f);
        } else if (Money == 1)
        {
            MyMouseController._instance.StartMouseForceToPos(Boss, "Boss", 8f);

        } else
        {
            MyMouseController._instance.StartMouseForceToPos(Boss, "Boss", 10f);

        }

        while (true)
        {
            // Positions decrease as the characters walk left, so passing a checkpoint means x
            // dropping below it.
            if (Boy.transform.position.x < CheckPos.transform.position.x)
            {
                Boss.GetComponent<HidenItemController>().SetHideItemActive(false);
                Piano.GetComponent<HidenItemController>().SetHideItemActive(false);
                MyMouseController._instance.StopMouseForce();
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        while (true)
        {
            if (Boy.transform.position.x < CheckPos2.transform.position.x)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        Girl.GetComponent<Person22>().SetWalking(0, true);
        yield return new WaitForSeconds(2f);
        // Stops facing right, toward the girl, 2 s after she stops.
        Boy.GetComponent<Person22>().SetWalking(0, false);
        Piano.GetComponent<HidenItemController>().SetHideItemActive(true);
        mainflow.ExecuteBlock("WaitQuestion");
         yield return new WaitForSeconds(8f);
        Piano.GetComponent<HidenItemController>().SetHideItemActive(false);
        //男孩女孩开始往前走
        menudialog.SetActive(false);
        Girl.GetComponent<Person22>().SetWalking(WalkSpeed_Deafault);
        yield return new WaitForSeconds(1.5f);
        // The boy starts 1.5 s after the girl so they keep their spacing.
        Boy.GetComponent<Person22>().SetWalking(WalkSpeed_Deafault);
        while (true)
        {
            if (Boy.transform.position.x < EndDayCheckPos.transform.position.x)
            {
                OnEndDay();
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }

    public void OnForeSayDone()
    {
        StartCoroutine(MainHandle());
    }

    /// <summary>
    /// Cancels the running day and sends the boy walking left while the girl stays, facing left.
    /// </summary>
    public void OnBadEnd()
    {
        StopAllCoroutines();
        Boy.GetComponent<Person22>().SetWalking(WalkSpeed_Deafault, true);
        Girl.GetComponent<Person22>().SetWalking(0, true);
    }

    public void OnEndDay()
    {
        StartCoroutine(EndDayHandle());
    }
    /// <summary>
    /// Ends the day: a day without a purchase adds to Money and plays the happy pig, a day with one
    /// plays the sad pig. After AnimeDone the flowchart's NextDay block takes over.
    /// </summary>
    IEnumerator EndDayHandle()
    {
        //播动画
        if (!IsAlreadyBuyFood)
        {
        PigAnime.GetComponent<Animator>().SetBool("IsSad", false);
            Money++;
        } else
        {
            PigAnime.GetComponent<Animator>().SetBool("IsSad", true);
        }
        PigAnime.GetComponent<Animator>().Play("Appear");
        IsWaitingAnimeDone = true;
        while (true)
        {
            if (IsWaitingAnimeDone == false)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        NextDay();
    }



    void NextDay()
    {
        mainflow.ExecuteBlock("NextDay");
    }

    /// <summary>
    /// Resets positions, purchase and animation flags and the food state for a new day, then
    /// restarts MainHandle; Money is kept.
    /// </summary>
    public void InitEveryThing()
    {
        Boy.transform.position = boyOriginPos;
        Girl.transform.position = GirlOriginPos;
        IsAlreadyBuyFood = false;
        IsWaitingAnimeDone = false;
        PigAnime.GetComponent<Animator>().Play("Init");
        Boy.GetComponent<Person22>().SetFood(false);

        StartCoroutine(MainHandle());
    }

    void OnAnimeDone()
    {
        IsWaitingAnimeDone = false;
    }

    public void BlackFadeOut()
    {
        iTween.ColorTo(allblack, new Color(1, 1, 1, 0), 1.0f);
    }

    /// <summary>
    /// Instantiates the prefab for the bubble type under TalkContent, with worldPositionStays false
    /// so it takes the container's layout, and writes the text into its first child Text. Any other
    /// type creates nothing.
    /// </summary>
    public void AddTalkBubble(string content, BubbleType type)
    {
        GameObject g = null;
        switch (type)
        {
            case BubbleType.FoodBubble:
                g = Instantiate(Bubble_Food);
                break;
            case BubbleType.GiftBubble:
                g = Instantiate(Bubble_Gift);
                break;
            default:
                break;
        }
        if (g != null)
        {
            g.transform.SetParent(TalkContent.transform, false);
            g.GetComponentInChildren<Text>().text = content;
        }
    }

    /// <summary>
    /// Passes the current language to the flowchart's Language variable.
    /// </summary>
    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}
