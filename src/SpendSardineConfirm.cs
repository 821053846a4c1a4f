/*
 * Writes each price sent with UpdateItemPrice into priceText, subscribing only when TitleControl's
 * event hub exists at Start.
 */
using UnityEngine;
using UnityEngine.UI;

using Dratetix;

public class SpendSardineConfirm : MonoBehaviour {

    public Text priceText;

    // Use this for initialization
    void Start () 
    {
        if(TitleControl.Events != null)
        {
            TitleControl.Events.register(EventName.UpdateItemPrice, setPrice);
        }
    }

    public void setPrice(object sender, object price)
    {
        priceText.text = price.ToString();
    }
}
