/*
 * Shows the SardinePool count with comma grouping and shifts countFrame right as the number grows.
 * It listens for GetSardine and ConsumeSardine on TitleControl.Events when forTitle is set, and on
 * MainLogic.Events otherwise. Gains above 10 count up through valueAnim in Update, while other
 * changes show at once. Awake stores the base positions, then Start derives per-digit and
 * per-comma widths from the font size and ends by showing the current count.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Text;

using Dratetix;

public class SardineDisplay : MonoBehaviour
{
    public RectTransform rectTr;
    public Text count;
    public Image countFrame;
    public Button btn;
    
    public bool forTitle;

    public float animTime = 0.5f;

    protected Rect baseInset;
    protected Vector2 baseOffset;
    Vector3 _basePos;
    Vector3 _countOffset;

    protected float widthPerDigit;
    protected float widthPerComma;

    protected ParamAnimation<float> valueAnim;
    protected float currentSardine;
    protected bool updatingSardine = false;
    protected StringBuilder builder;

	// Use this for initialization
	void Awake ()
    {
        if(rectTr == null)
        {
            rectTr = gameObject.GetComponent<RectTransform>();
        }
        _basePos = countFrame.rectTransform.localPosition;
        _countOffset = count.rectTransform.localPosition;
	}
	
	void Start()
    {
        widthPerDigit = count.fontSize * 0.5f;
        widthPerComma = count.fontSize * 0.25f;
        if(forTitle)
        {
            TitleControl.Events.register(EventName.GetSardine, onUpdateSardine);
            TitleControl.Events.register(EventName.ConsumeSardine, onUpdateSardine);
        }
        else
        {
            MainLogic.Events.register(EventName.GetSardine, onUpdateSardine);
            MainLogic.Events.register(EventName.ConsumeSardine, onUpdateSardine);
        }

        // Placeholder range; every animated gain resets it to run from the shown value to the new
        // count.
        valueAnim = new ParamAnimation<float>(0, 1, animTime, new LinearFloatAnimator());
        builder = new StringBuilder();

        reset();
    }

    void Update()
    {
        if(updatingSardine)
        {
            // The value is truncated only for display; currentSardine keeps the unrounded value,
            // which onUpdateSardine uses as the start of any new count-up.
            currentSardine = valueAnim.progress(Time.deltaTime);
            setCount((int)currentSardine);
            if(valueAnim.Completed)
            {
                updatingSardine = false;
                resizeBtn();
            }
        }
    }

    public void reset()
    {
        setCount(PersistentSingleton<SardinePool>.Instance.Count);
        resizeBtn();
        currentSardine = PersistentSingleton<SardinePool>.Instance.Count;
    }

    public void setCount(int value)
    {
        // Counts digits into iCnt and groups into comma. A comma is added after every third digit
        // only while a further digit remains, so 123 gets none. Zero and negative values count as
        // one digit with no comma.
        int iCnt = 0;
        int comma = 0;
        int ivalTmp = value;
        if(ivalTmp > 0)
        {
            while(ivalTmp > 0)
            {
                iCnt += 1;
                if(iCnt % 3 == 0 && ivalTmp >= 10)
                {
                    comma += 1;
                }
                ivalTmp /= 10;
            }
        }
        else
        {
            iCnt = 1;
        }
        
        string valStr = value.ToString();
        // For 1234567 the counts are iCnt 7 and comma 2, so firstLength is 1, giving "1" then
        // ",234" and ",567".
        int firstLength = valStr.Length - comma * 3;
        builder.Length = 0;
        builder.Append(valStr.Substring(0, firstLength));
        for(int i = 0; i < comma; ++i)
        {
            builder.Append(',');
            builder.Append(valStr.Substring(firstLength + i * 3, 3));
        }
        count.text = builder.ToString();

        Vector3 pos = _basePos;
        // The frame shift is capped at five digits: with font size 40 (20 per digit, 10 per
        // comma), 1234 shifts 70 and any value of five or more digits shifts 90.
        if(iCnt >= 5)
        {   
            pos.x += widthPerComma + widthPerDigit * 4;
        }
        else
        {
            pos.x += widthPerComma * comma + widthPerDigit * (iCnt - 1);
        }
        countFrame.rectTransform.localPosition = pos;
    }

    void onUpdateSardine(object sender, object args)
    {
        int iCurSar =PersistentSingleton<SardinePool>.Instance.Count;
        // Only gains above 10 are animated. Smaller changes and all decreases jump straight to the
        // new value and end a running count-up.
        if(iCurSar - currentSardine > 10)
        {
            updatingSardine = true;
            valueAnim.reset(currentSardine, iCurSar, animTime);
        }
        else
        {
            updatingSardine = false;
            setCount((int)iCurSar);
            currentSardine = iCurSar;
        }
    }

    void hideForUI(object sender, object args)
    {
        gameObject.SetActive(false);
    }

    void showAfterUI(object sender, object args)
    {
        gameObject.SetActive(true);
    }

    void resizeBtn()
    {
    }
}
