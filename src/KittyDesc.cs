using UnityEngine;
using System;
using System.Collections.Generic;
using Dratetix;

[System.Serializable]
public class KittyDesc{
    public const int CAT_TYPE_CHOCO = 0;
    public const int CAT_TYPE_VANILLA = 1;
    public const int CAT_TYPE_MRWHITE = 2;
    public const int CAT_TYPE_HOLA = 3;
    public const int CAT_TYPE_PUDDIN = 4;
    public const int CAT_TYPE_LUCKY = 5;
    public const int CAT_TYPE_SUSHI = 6;
    public const int CAT_TYPE_PAN = 7;
    public const int CAT_TYPE_BATCAT = 8;
    public const int CAT_TYPE_MILTON = 9;
    public const int CAT_TYPE_GIN = 10;				/* major xml entry name: */ 
    private const string ENTRY_NAME = "name";       /* the name of this cat */ 
    private const string ENTRY_INDEX = "index";     /* the index of this cat */ 
    private const string ENTRY_CONDITION = "condition"; /* the name of the achievement */ 
    private const string ENTRY_LOCKED = "locked";   /* whether this cat is locked by default */ 
    private const string ENTRY_MASKED = "masked";   /* whether this cat is hidden by default */ 
    private const string ENTRY_REWARD_FOR = "reward_for";	/* the name of the reward */ 
    private const string ENTRY_PRICE = "price";		/* the price of this cat */ 
    private const string ENTRY_PURCHASABLE = "purchasable";	/* whether the cat is purchasable */    
    private const string ENTRY_THEME_ID = "theme";

    public int index;
    public int price;   // Purchase unlock cost.
    public int themeId;
    public string name;
    public string condition;
    public string rewardFor;
    public bool locked;
    public bool masked;
    public bool purchasable;

    private static Dictionary<string, int> ob;
    

    /// <summary>
    /// Child nodes with unknown names are skipped, and missing entries keep their default values.
    /// int.Parse throws when index, price or theme is not an integer.
    /// </summary>
    public KittyDesc(XNode desc){
        foreach (XNode n in desc.children){
            switch (n.name){
                case ENTRY_NAME:
                    name = n.content;
                    break;
                case ENTRY_INDEX:
                    index = int.Parse(n.content);
                    break;
                case ENTRY_CONDITION:
                    condition = n.content;
                    break;
                case ENTRY_LOCKED:
                    // locked and masked are true only for exactly "1".
                    locked = n.content == "1";
                    break;
                case ENTRY_MASKED:
                    masked = n.content == "1";
                    break;
                case ENTRY_REWARD_FOR:
                    rewardFor = n.content;
                    break;
                case ENTRY_PRICE:
                    price = int.Parse(n.content);
                    break;
                case ENTRY_PURCHASABLE:
                    // purchasable uses bool.Parse, so it expects "true" or "false" (any case). A
                    // value of "1" throws here, unlike locked and masked above.
                    purchasable = bool.Parse(n.content);
                    break;
                case ENTRY_THEME_ID:
                    themeId = int.Parse(n.content);
                    break;
            }
        }
    }
}
