/*
 * Runs a three-tier sardine purchase panel. Start loads tier prices from MainLogic when its event
 * hub exists, otherwise from TitleControl, writes them to the three price tags and preselects the
 * first frame. Selecting a button highlights only its frame, sets tierToPurchase from tiers and
 * shows that tier's price on the purchase button. priceList, priceTags and selectFrames need at
 * least three entries.
 */
using UnityEngine;
using UnityEngine.UI;

using Dratetix;

public class SardinePanelGroup : MonoBehaviour
{
    public Text costTextOnBtn;
    public GameObject[] selectFrames;
    public GameObject costLabelObj;
    public string[] priceList;
    public Text[] priceTags;
    public CurrencyTier tierToPurchase;
    public CurrencyTier[] tiers;

    // Use this for initialization
    void Start()
    {
        unselectSelectFrames();
        if(MainLogic.Events != null)
        {
            priceList[0] = MainLogic.getInstance().getCurrencyPrice(CurrencyTier.SardineTier1);
            priceList[1] = MainLogic.getInstance().getCurrencyPrice(CurrencyTier.SardineTier2);
            priceList[2] = MainLogic.getInstance().getCurrencyPrice(CurrencyTier.SardineTier3);
        }
        else if(TitleControl.Events != null)
        {
            priceList[0] = TitleControl.getInstance().getCurrencyPrice(CurrencyTier.SardineTier1);
            priceList[1] = TitleControl.getInstance().getCurrencyPrice(CurrencyTier.SardineTier2);
            priceList[2] = TitleControl.getInstance().getCurrencyPrice(CurrencyTier.SardineTier3);
        }
        
        priceTags[0].text = priceList[0];
        priceTags[1].text = priceList[1];
        priceTags[2].text = priceList[2];
        
        selectFrames[0].SetActive(true);
        costTextOnBtn.text = priceList[0];
        // The cost label shows only when the price string is non-empty, so a tier without a price
        // leaves it hidden.
        costLabelObj.SetActive(costTextOnBtn.text.Length > 0);
    }

    void Update()
    {

    }

    public void setPurchaseTier(CurrencyTier tier)
    {
        tierToPurchase = tier;
        // Indexes priceList by the tier's integer value, so that value must be a valid index into
        // priceList.
        costTextOnBtn.text = priceList[(int)tier];
        costLabelObj.SetActive(costTextOnBtn.text.Length > 0);
    }

    public void unselectSelectFrames()
    {
        for(int i = 0; i < selectFrames.Length; ++i)
        {
            selectFrames[i].SetActive(false);
        }
    }

    public void selectSardineButton(int index)
    {
        unselectSelectFrames();
        selectFrames[index].SetActive(true);
        tierToPurchase = tiers[index];

        costTextOnBtn.text = priceList[index];
        costLabelObj.SetActive(costTextOnBtn.text.Length > 0);
    }
}
