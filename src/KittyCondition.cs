/*
 * Shows whether the kitty currently chosen on the title screen is locked, with its unlock
 * condition and purchase option, or unlocked. currentKitty comes from the selectedKitty preference
 * after TitleLateInit, and from the index sent with SwitchKittyBegin. onSwitchEnd then fetches
 * that kitty's description from TitleControl and fills the locked or unlocked group. Both groups
 * stay hidden between the start and the end of a switch.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

public class KittyCondition : MonoBehaviour
{
    private const int GINGER_INDEX = 8;
    public GameObject lockedGroup;
    public GameObject unlockedGroup;
    public GameObject purchasePrompt;
    public GameObject sardineIcon;
    public Text conditionText;
    public Text priceText;
    public Font chsFont;
    public Button purchaseBtn;

    protected int currentKitty;

    void Start()
    {
        TitleControl.Events.register(EventName.TitleLateInit, onLateInitDone);
        TitleControl.Events.register(EventName.SwitchKittyBegin, onSwitchBegin);
        TitleControl.Events.register(EventName.SwitchKittyEnd, onSwitchEnd);
        TitleControl.Events.register(EventName.KittyUnlocked, onKittyUnlocked);

        if(TitleControl.getInstance().ChineseVersion)
        {
            conditionText.fontStyle = FontStyle.Normal;
            conditionText.font = chsFont;
            
        }
    }

    private void showUnlockCondition(KittyDesc desc) 
    {
        conditionText.text = desc.condition;
    }

    private void showPurchaseOption(KittyDesc desc)
    {
        if(desc.purchasable)
        {
            purchasePrompt.SetActive(true);
            priceText.gameObject.SetActive(true);
            sardineIcon.SetActive(true);
            purchaseBtn.gameObject.SetActive(true);
            purchaseBtn.interactable = true;
            priceText.text = "x " + desc.price;
        }
        else
        {
            purchasePrompt.SetActive(false);
            priceText.gameObject.SetActive(false);
            sardineIcon.SetActive(false);
            // A kitty that can't be bought still shows the purchase button, but disabled, with
            // price, icon and prompt hidden.
            purchaseBtn.gameObject.SetActive(true);
            purchaseBtn.interactable = false;
        }
    }

    private void onLateInitDone(object sender, object args)
    {
        // PlayerPrefs.GetInt returns 0 when the key is missing, so kitty 0 is shown then;
        // onSwitchEnd ignores its args and reads currentKitty.
        currentKitty = PlayerPrefs.GetInt("selectedKitty");
        onSwitchEnd(null, TitleControl.getInstance().getKittyDesc(currentKitty));
    }

    private void onSwitchBegin(object sender, object args)
    {
        lockedGroup.SetActive(false);
        unlockedGroup.SetActive(false);
        // args must be a boxed int index, or the cast throws.
        currentKitty = (int)args;
    }

    private void onSwitchEnd(object sender, object args)
    {
        KittyDesc desc = TitleControl.getInstance().getKittyDesc(currentKitty);
        if(desc.locked)
        {
            lockedGroup.SetActive(true);
            // A condition holding '@' carries a target count, as in "(@ 50)". The count begins two
            // characters after '@' and ends before ')'; the whole bracket is replaced.
            int atIndex = desc.condition.IndexOf('@');
            if(atIndex >= 0)
            {
                // The target count is only rewritten when the achievement named by rewardFor is
                // found; otherwise the raw condition with its '@' marker is shown.
                Achievement ginger = PersistentSingleton<AchievementStore>.Instance.findByName(desc.rewardFor);
                if(ginger != null)
                {
                    int endIndex = desc.condition.IndexOf(')');
                    int targetCount = int.Parse(desc.condition.Substring(atIndex + 2, endIndex - atIndex - 2));
                    // Progress is the achievement's fraction times the target, floored: percent
                    // 0.37 of 50 gives 18.
                    int progress = Mathf.FloorToInt(ginger.percent * targetCount);
                    bool chinese = TitleControl.getInstance().ChineseVersion;
                    if(progress > 0)
                    {
                        // The substring from the character before '@' through ')' is the whole
                        // bracket; with progress 18 of 50, "(@ 50)" becomes "32 more", or just
                        // "32" in the Chinese build.
                        desc.condition = desc.condition.Replace(desc.condition.Substring(atIndex - 1, endIndex - atIndex + 2), (targetCount - progress).ToString() + (chinese ? string.Empty : " more"));
                    }
                    else
                    {
                        desc.condition = desc.condition.Replace(desc.condition.Substring(atIndex - 1, endIndex - atIndex + 2), targetCount.ToString());
                    }
                }
            }

            showUnlockCondition(desc);
            showPurchaseOption(desc);
        }
        else
        {
            unlockedGroup.SetActive(true);
        }
    }

    private void onKittyUnlocked(object sender, object args)
    {
        KittyDesc desc = args as KittyDesc;
        // Only a panel showing the unlocked kitty switches groups; any other panel picks up the
        // change at its next switch end.
        if(desc.index == currentKitty)
        {
            lockedGroup.SetActive(false);
            unlockedGroup.SetActive(true);
        }
    }
}
