/*
 * Drives the look of one daily-reward ticket by switching child objects on and off and setting a
 * price label. Awake caches each child once by name, and the other methods only toggle those
 * cached objects, so Awake must run first. Reset and the three day-state setters change the
 * backgrounds, day label and overlays. The five reward setters pick which icon shows and write the
 * amount, so a full look needs one call from each group.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardTicket : MonoBehaviour {

    private GameObject BG_White;
    private GameObject BG_White_Top;
    private GameObject TODAY;
    private GameObject BG_Orange;
    private GameObject BG_Pink;
    private GameObject BG_Green;
    private GameObject DAY;
    private GameObject Mska;

    private GameObject COINS;
    private GameObject HARDS;
    private GameObject ITEM;
    private GameObject CASH;
    private GameObject STATE;
    private Text PRICE;

    private GameObject Gray_Overlay;
    private GameObject Checkmark;

    /// <summary>
    /// Each lookup checks only direct children by exact name. If one is missing, FindChild returns
    /// null and reading .gameObject throws, so the object must carry all sixteen named children.
    /// </summary>
    public void Awake () {
        BG_White        = this.gameObject.transform.FindChild(@"BG_White").gameObject;
        BG_White_Top    = this.gameObject.transform.FindChild(@"BG_White_Top").gameObject;
        TODAY           = this.gameObject.transform.FindChild(@"TODAY").gameObject;
        BG_Orange       = this.gameObject.transform.FindChild(@"BG_Orange").gameObject;
        BG_Pink         = this.gameObject.transform.FindChild(@"BG_Pink").gameObject;
        BG_Green        = this.gameObject.transform.FindChild(@"BG_Green").gameObject;
        DAY             = this.gameObject.transform.FindChild(@"DAY").gameObject;
        Mska            = this.gameObject.transform.FindChild(@"Mska").gameObject;
       
        COINS           = this.gameObject.transform.FindChild(@"COINS").gameObject;
        HARDS           = this.gameObject.transform.FindChild(@"HARDS").gameObject;
        ITEM            = this.gameObject.transform.FindChild(@"ITEM").gameObject;
        PRICE           = this.gameObject.transform.FindChild(@"PRICE").gameObject.GetComponent<Text>();

        Gray_Overlay    = this.gameObject.transform.FindChild(@"Gray_Overlay").gameObject;
        Checkmark       = this.gameObject.transform.FindChild(@"Checkmark").gameObject;

        CASH            = this.gameObject.transform.FindChild(@"CASH").gameObject;
        STATE           = this.gameObject.transform.FindChild(@"STATE").gameObject;
    }

    /// <summary>
    /// Sets the baseline look: pink background with the day label and Mska showing, and the hards
    /// icon with "0". It is the only method that turns STATE off, so call it before reusing a
    /// ticket that showed a collectible reward.
    /// </summary>
    public void Reset() {
        BG_White.SetActive(false);
        BG_White_Top.SetActive(false);
        TODAY.SetActive(false);
        BG_Orange.SetActive(false);
        BG_Pink.SetActive(true);
        BG_Green.SetActive(false);
        DAY.SetActive(true);
        Mska.SetActive(true);

        COINS.SetActive(false);
        HARDS.SetActive(true);
        ITEM.SetActive(false);
        PRICE.gameObject.SetActive(true);
        PRICE.text = @"0";

        Gray_Overlay.SetActive(false);
        Checkmark.SetActive(false);

        CASH.SetActive(false);
        STATE.SetActive(false);
    }

    /// <summary>
    /// Shows the white, top white and orange backgrounds plus TODAY, and hides the day label. Mska,
    /// the icons and the price keep whatever state they had.
    /// </summary>
    public void SetToDayReward () {
        BG_White.SetActive(true);
        BG_White_Top.SetActive(true);
        TODAY.SetActive(true);
        BG_Orange.SetActive(true);
        BG_Pink.SetActive(false);
        BG_Green.SetActive(false);
        DAY.SetActive(false);

        Gray_Overlay.SetActive(false);
        Checkmark.SetActive(false);
    }

    /// <summary>
    /// Uses the same backgrounds as SetToDayReward but without the top strip and TODAY, and shows
    /// the day label.
    /// </summary>
    public void SetNextDayReward () {
        BG_White.SetActive(true);
        BG_White_Top.SetActive(false);
        TODAY.SetActive(false);
        BG_Orange.SetActive(true);
        BG_Pink.SetActive(false);
        BG_Green.SetActive(false);
        DAY.SetActive(true);

        Gray_Overlay.SetActive(false);
        Checkmark.SetActive(false);
    }

    /// <summary>
    /// This is the only method that hides Mska. A later reward setter shows it again, so call the
    /// reward setter first if Mska should stay hidden.
    /// </summary>
    public void SetCollectedReward () {
        BG_White.SetActive(false);
        BG_White_Top.SetActive(false);
        TODAY.SetActive(false);
        BG_Orange.SetActive(false);
        BG_Pink.SetActive(false);
        BG_Green.SetActive(true);
        DAY.SetActive(true);
        Mska.SetActive(false);

        Gray_Overlay.SetActive(true);
        Checkmark.SetActive(true);
    }

    /// <summary>
    /// Each reward setter shows its own icon, hides the others and writes the amount. Concatenating
    /// with an empty string turns 250 into "250" and -5 into "-5".
    /// </summary>
    public void SetHardsReward (int value) {
        Mska.SetActive(true);

        COINS.SetActive(false);
        HARDS.SetActive(true);
        ITEM.SetActive(false);
        PRICE.gameObject.SetActive(true);
        CASH.SetActive(false);
        PRICE.text = string.Empty + value;
    }

    public void SetCoinsReward (int value) {
        Mska.SetActive(true);

        COINS.SetActive(true);
        HARDS.SetActive(false);
        ITEM.SetActive(false);
        PRICE.gameObject.SetActive(true);
        PRICE.text = string.Empty + value;
        CASH.SetActive(false);
    }

    public void SetItemReward (int value) {
        Mska.SetActive(true);

        COINS.SetActive(false);
        HARDS.SetActive(false);
        ITEM.SetActive(true);
        PRICE.gameObject.SetActive(true);
        PRICE.text = string.Empty + value;
        CASH.SetActive(false);
    }

    public void SetCashReward(int value) {
        Mska.SetActive(true);

        COINS.SetActive(false);
        HARDS.SetActive(false);
        ITEM.SetActive(false);
        PRICE.gameObject.SetActive(true);
        CASH.SetActive(true);
        PRICE.text = string.Empty + value;
    }

    /// <summary>
    /// Shows no icon and turns STATE on instead. STATE stays on until Reset, because no other
    /// setter hides it.
    /// </summary>
    public void SetCollectibleReward (int value) {
        Mska.SetActive(true);

        COINS.SetActive(false);
        HARDS.SetActive(false);
        ITEM.SetActive(false);
        PRICE.gameObject.SetActive(true);
        CASH.SetActive(false);
        PRICE.text = string.Empty + value;

        STATE.SetActive(true);
    }
}
