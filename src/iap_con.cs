/*
 * Handles Google Play in-app purchases through the Prime31 GoogleIAB plugin and the one-time offer
 * buttons in the shop. Start initializes billing with product_key, subscribes to the purchase
 * success event and fetches main_ui, reward_con and account_con from the same GameObject. A
 * purchase starts in iap_con_do_iap by index into iap_id. On success, iap_con_finish_iap maps the
 * product back to that index, grants gold, adds to the player's total charged, sets one-time flags
 * in PlayerPrefs, saves online, refreshes the buttons and rewards, records the purchase and
 * consumes the product. refresh_iab_button shows or hides the one-time offers from the stored
 * flags.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class iap_con : MonoBehaviour
{
    /// <summary>
    /// Product ids in a fixed order. The index of each id is the key used by the gold table in
    /// iap_con_finish_iap, so reordering this array changes what each purchase grants.
    /// </summary>
    public string[] iap_id;
    public string product_key = null;
    /// <summary>
    /// Gates purchase attempts. Start sets it to true, and so does iap_con_ready.
    /// </summary>
    public bool isready = false;
    public GameObject button_one_999 = null;
    public GameObject button_one_1999 = null;
    public GameObject button_one_4999 = null;
    public GameObject button_one_2999 = null;
    public GameObject button_one_9999 = null;
    public GameObject button_one_19999 = null;
    public main_ui main_ui = null;
    public reward_con reward_con = null;
    public account_con account_con = null;
    public void Start()
    {
        isready = true;
        Prime31.GoogleIAB.init(product_key);
        // The handler stays subscribed after this component is destroyed. Unity's bool conversion
        // of "this" is false for a destroyed object, so later purchase events are ignored instead
        // of reaching a dead component.
        Prime31.GoogleIABManager.purchaseSucceededEvent += (purchase) => { if (this) iap_con_finish_iap(purchase.productId); };
        refresh_iab_button();
        // These are looked up by type name on this GameObject and are required by
        // iap_con_finish_iap. refresh_iab_button above does not use them, so it can run before the
        // lookup.
        main_ui = (GetComponent("main_ui") as main_ui);
        reward_con = (GetComponent("reward_con") as reward_con);
        account_con = (GetComponent("account_con") as account_con);
    }
    public void iap_con_ready()
    {
        isready = true;
    }
    /// <summary>
    /// An id outside iap_id throws IndexOutOfRangeException. When isready is false, the request is
    /// only printed.
    /// </summary>
    public void iap_con_do_iap(int id)
    {
        print("try buy " + iap_id[id]);
        if (isready)
        {
            Prime31.GoogleIAB.purchaseProduct(iap_id[id]);
        }
    }
    public void iap_con_finish_iap(string productId)
    {
        int id;
        // 99 marks "not found" and falls through to the zero grant at the end. If an id appears
        // twice in iap_id, the loop keeps the last matching index.
        id = 99;
        for (int i = 0; i < iap_id.Length; i++)
        {
            if (productId == iap_id[i])
            {
                id = i;
            }
        }
        int gold;
        int charged;
        // Maps the index to gold granted and the amount added to total_charged. For example, index
        // 9 grants 1700 gold, adds 10 and sets "one_999" so that offer is hidden. Indexes 6, 16
        // and 17 also set "time_" flags, and 9 to 14 set the "one_" flags read by
        // refresh_iab_button.
        if (id == 15)
        {
            gold = 200;
            charged = 2;
        }
        else
        {
            if (id == 1)
            {
                gold = 1200;
                charged = 10;
            }
            else
            {
                if (id == 2)
                {
                    gold = 2000;
                    charged = 20;
                }
                else
                {
                    if (id == 18)
                    {
                        gold = 550;
                        charged = 5;
                    }
                    else
                    {
                        if (id == 4)
                        {
                            gold = 5000;
                            charged = 50;
                        }
                        else
                        {
                            if (id == 5)
                            {
                                gold = 16500;
                                charged = 100;
                            }
                            else
                            {
                                if (id == 6)
                                {
                                    gold = 1300;
                                    charged = 8;
                                    PlayerPrefs.SetInt("time_799", 1);
                                }
                                else
                                {
                                    if (id == 16)
                                    {
                                        gold = 4100;
                                        charged = 20;
                                        PlayerPrefs.SetInt("time_1899", 1);
                                    }
                                    else
                                    {
                                        if (id == 17)
                                        {
                                            gold = 6500;
                                            charged = 29;
                                            PlayerPrefs.SetInt("time_2999", 1);
                                        }
                                        else
                                        {
                                            if (id == 9)
                                            {
                                                gold = 1700;
                                                charged = 10;
                                                PlayerPrefs.SetInt("one_999", 1);
                                            }
                                            else
                                            {
                                                if (id == 10)
                                                {
                                                    gold = 4100;
                                                    charged = 20;
                                                    PlayerPrefs.SetInt("one_1999", 1);
                                                }
                                                else
                                                {
                                                    if (id == 11)
                                                    {
                                                        gold = 11500;
                                                        charged = 50;
                                                        PlayerPrefs.SetInt("one_4999", 1);
                                                    }
                                                    else
                                                    {
                                                        if (id == 12)
                                                        {
                                                            gold = 6500;
                                                            charged = 30;
                                                            PlayerPrefs.SetInt("one_2999", 1);
                                                        }
                                                        else
                                                        {
                                                            if (id == 13)
                                                            {
                                                                gold = 22500;
                                                                charged = 100;
                                                                PlayerPrefs.SetInt("one_9999", 1);
                                                            }
                                                            else
                                                            {
                                                                if (id == 14)
                                                                {
                                                                    gold = 50100;
                                                                    charged = 200;
                                                                    PlayerPrefs.SetInt("one_19999", 1);
                                                                }
                                                                else
                                                                {
                                                                    // Any index not listed above, including 99 and
                                                                    // indexes 0, 3, 7 and 8, grants nothing. The
                                                                    // purchase is still recorded and consumed below.
                                                                    gold = 0;
                                                                    charged = 0;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // The running paid total also decides whether ads are shown: ingame_ui.show_ad shows ads
        // only while it is 0.
        player_data.hd.total_charged += charged;

        // Gold is granted and saved online before the buttons and charge rewards are refreshed, so
        // both refreshes see the updated flags and total.
        main_ui.ui_add_gold(gold);
        main_ui.ui_save_data_online();
        refresh_iab_button();
        gameObject.SendMessage("tl_refresh_iap_button", SendMessageOptions.DontRequireReceiver);
        reward_con.refresh_charge_reward_state();
        // The last argument is computed after ui_add_gold, as the stored gold minus the amount
        // just granted.
        this.account_con.account_con_record_iap(productId, charged, player_data.hd.total_charged,player_data.hd.gold - gold);
        // Consumes the purchase in Google Play so the same product can be bought again. Whether an
        // offer is one-time is enforced only by the PlayerPrefs flags.
        Prime31.GoogleIAB.consumeProduct(productId);
    }
    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for keys that were never set, so each offer is visible until
    /// its flag is 1.
    /// </summary>
    public void refresh_iab_button()
    {
        if (PlayerPrefs.GetInt("one_999") == 1)
        {
            button_one_999.SetActive(false);
        }
        else
        {
            button_one_999.SetActive(true);
        }
        if (PlayerPrefs.GetInt("one_1999") == 1)
        {
            button_one_1999.SetActive(false);
        }
        else
        {
            button_one_1999.SetActive(true);
        }
        if (PlayerPrefs.GetInt("one_4999") == 1)
        {
            button_one_4999.SetActive(false);
        }
        else
        {
            button_one_4999.SetActive(true);
        }
        // The second tier of offers (2999, 9999, 19999) appears only after all three first-tier
        // offers are bought. For example, with one_999 and one_1999 set but not one_4999, all
        // three second-tier buttons stay hidden.
        if (PlayerPrefs.GetInt("one_999") == 1 && PlayerPrefs.GetInt("one_1999") == 1 && PlayerPrefs.GetInt("one_4999") == 1)
        {
            if (PlayerPrefs.GetInt("one_2999") == 1)
            {
                button_one_2999.SetActive(false);
            }
            else
            {
                button_one_2999.SetActive(true);
            }
            if (PlayerPrefs.GetInt("one_9999") == 1)
            {
                button_one_9999.SetActive(false);
            }
            else
            {
                button_one_9999.SetActive(true);
            }
            if (PlayerPrefs.GetInt("one_19999") == 1)
            {
                button_one_19999.SetActive(false);
            }
            else
            {
                button_one_19999.SetActive(true);
            }
        }
        else
        {
            button_one_2999.SetActive(false);
            button_one_9999.SetActive(false);
            button_one_19999.SetActive(false);
        }
    }

    public void Main()
    {
    }
}
