/*
 * Drives a scrolling age picker: at Start it clones a template into 101 labelled rows under
 * ParentAnch and then destroys the template. Dragging clears the neighbour references. Once the
 * vertical scroll speed drops, a snap routine in the per-frame delegate eases the row held in
 * centarElement onto CentarAnch. Arrow buttons step the list a fixed distance over several frames,
 * and arrow visibility follows the list's local height. SelectedYear reads the number on
 * centarElement, which arrives through the static setters, and the static _control lets other
 * views reach this instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ModalUnderAgeScrollControl : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{   
    public ScrollRect scrollView;
    public GameObject ItemTamplateYear;
    public RectTransform ParentAnch;
    public RectTransform UpAnch;
    public RectTransform CentarAnch;
    public RectTransform DownAnch;
    public GameObject ArrowUpButton;
    public GameObject ArrowDownButton;
    /// <summary>
    /// Static, so the rows set through the static setters are shared by every instance; only
    /// centarElement is read here.
    /// </summary>
    private static GameObject upElement;
    private static GameObject centarElement;
    private static GameObject downElement;
    private int indexElement;
    private bool scrollMoving;
    private bool moveUP;
    private bool moveDOWN;
    private float centarOffset = 1.0f;
    private int numOfPoint;
    private Vector3 newPosSnap = Vector3.zero;
    private Updater updater;
    private float topSnapAreaLimit;
    private float bottomSnapAreaLimit;
    /// <summary>
    /// Half-height, in world units, of the band around CentarAnch inside which the centered row
    /// counts as settled.
    /// </summary>
    private float snapAreaWidth = 0.05f;
    private float posDiffSnap;
    private bool subsscribeOnSnapMethod = false;
    /// <summary>
    /// Time spent inside the snap band; leaving the band does not clear it, and the snap stops once
    /// it reaches 0.3 seconds.
    /// </summary>
    private float acumalateToUnsubscribeUpdater = 0f;

    private string ageNum = string.Empty;
    private Vector3 newAgeNumPos = new Vector3();
    private Vector3 newAgeNumScale = new Vector3();
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one reached through it.
    /// </summary>
    public static ModalUnderAgeScrollControl _control = null;


    public static GameObject SetUPElement
    {
        set
        {
            upElement = value;
        }
    }

    public static GameObject SetCENTARElement
    {
        set
        {
            centarElement = value;
        }
    }

    public static GameObject SetDOWNElement
    {
        set
        {
            downElement = value;
        }
    }

    /// <summary>
    ///  Get number of year form the field YearNumberText of the centered item
    /// </summary>

    public int SelectedYear()
    {
        // Stays 0 when no row is centered or its text isn't a number, as with a '--' row.
        int passedAge = 0;
        string ageFromField = "0";
        if (centarElement != null)
        {
            ageFromField = centarElement.gameObject.transform.FindChild("YearNumberText").gameObject.GetComponent<Text>().text;
        }
        bool ageReceivde = int.TryParse(ageFromField, out passedAge);
        if (!ageReceivde)
        {
            passedAge = 0;
        }
        return passedAge;
    }

    void Empty()
    { }

    void Awake()
    {
        _control = this;
    }

    void Start()
    {
        // Sets the starting scroll position; the template is removed after cloning, so only the
        // 101 clones remain.
        scrollView.verticalNormalizedPosition = 0.74f;
        MakeMoreYears();
        Destroy(ItemTamplateYear);

        updater += Empty;

        // Band limits are fixed from CentarAnch's position at Start, so moving CentarAnch later
        // leaves the band where it was.
        bottomSnapAreaLimit = CentarAnch.gameObject.transform.position.y - snapAreaWidth;
        topSnapAreaLimit = CentarAnch.gameObject.transform.position.y + snapAreaWidth;
    }


    void SnapElementOnCenter()
    {
        if (centarElement != null)
        {
            posDiffSnap = CentarAnch.gameObject.transform.position.y - centarElement.transform.position.y;
            newPosSnap = ParentAnch.gameObject.transform.position;
            // Moves the list by five times the remaining gap per second, an eased approach: a 0.2
            // gap and a 0.02-second frame move it 0.02, a tenth of the gap.
            newPosSnap.y += (posDiffSnap * 5f) * Time.deltaTime;
            ParentAnch.gameObject.transform.position = newPosSnap;

            if (centarElement.transform.position.y < topSnapAreaLimit)
            {
                if (centarElement.transform.position.y > bottomSnapAreaLimit)
                {
                    acumalateToUnsubscribeUpdater += Time.deltaTime;
                    if (acumalateToUnsubscribeUpdater >= .3f)
                    {
                        acumalateToUnsubscribeUpdater = 0f;
                        updater -= SnapElementOnCenter;
                    }
                }
            }
        }
    }

    void Update()
    {
        updater();

        if (subsscribeOnSnapMethod)
        {
            // Once vertical velocity is at most 20 the snap is attached; removing it before adding
            // keeps a single subscription.
            if (scrollView.velocity.y <= 20f)
            {
                updater -= SnapElementOnCenter;
                updater += SnapElementOnCenter;
                subsscribeOnSnapMethod = false;
            }
        }

        // At or below 180 only the down arrow shows, at or above 10150 only the up arrow, and
        // between them both show.
        if (ParentAnch.transform.localPosition.y <= 180)
        {
            ArrowUpButton.SetActive(false);
            ArrowDownButton.SetActive(true);
        }
        if (ParentAnch.transform.localPosition.y >= 10150)
        {
            ArrowUpButton.SetActive(true);
            ArrowDownButton.SetActive(false);
        }
        if (ParentAnch.transform.localPosition.y < 10150 && ParentAnch.transform.localPosition.y > 180)
        {
            ArrowUpButton.SetActive(true);
            ArrowDownButton.SetActive(true);
        }


        if (moveUP)
        {
            // A click moves the list 10 units per frame for 11 frames, numOfPoint 0 through 10,
            // giving 110 units; up subtracts and down adds.
            if ((numOfPoint <= 10))
            {
                if (numOfPoint == 10)
                    moveUP = false;
                ParentAnch.transform.localPosition -= new Vector3(0, 10, 0);
                numOfPoint++;
            }
        }
        if (moveDOWN)
        {
            if ((numOfPoint <= 10))
            {
                if (numOfPoint == 10)
                    moveDOWN = false;
                ParentAnch.transform.localPosition += new Vector3(0, 10, 0);
                numOfPoint++;
            }
        }

    }

    public void OnClickArrowUP()
    {
        moveUP = true;
        numOfPoint = 0;
    }

    public void OnClickArrowDOWN()
    {
        moveDOWN = true;
        numOfPoint = 0;
    }

    void MakeMoreYears()
    {
        // The template is labelled '--' before cloning, so every clone starts with that text.
        ItemTamplateYear.transform.FindChild("YearNumberText").GetComponent<Text>().text = "--";
        for (int i = 0; i <= 100; i++)
        {
            GameObject addItem = Instantiate(ItemTamplateYear);
            addItem.name = "item_" + i;
            addItem.transform.parent = ParentAnch.transform;
            newAgeNumPos = addItem.transform.position;
            newAgeNumScale = new Vector3(0.75f, 0.75f, 0.75f);
            // Index 0 shows 1, indices 1 to 24 show i+1 (2 to 25), index 25 shows '--', and 26 to
            // 100 show i, so no age repeats. Row i sits (i+1)*100 units below the template, so row
            // 0 is at -100 and row 25 at -2600.
            if (i != 0)
            {
                if (i < 25)
                {
                    ageNum = (i + 1).ToString();
                }
                else if (i > 25)
                {
                    ageNum = (i).ToString();
                }
                else
                {
                    ageNum = "--";
                }
                newAgeNumPos = new Vector3(ItemTamplateYear.transform.localPosition.x, ItemTamplateYear.transform.localPosition.y + (i + 1) * (-100), ItemTamplateYear.transform.localPosition.z);
            }
            else
            {
                ageNum = "1";
                newAgeNumPos = new Vector3(ItemTamplateYear.transform.localPosition.x, ItemTamplateYear.transform.localPosition.y - 100, ItemTamplateYear.transform.localPosition.z);
            }
            addItem.transform.FindChild("YearNumberText").GetComponent<Text>().text = ageNum;
            addItem.transform.localScale = newAgeNumScale;
            addItem.transform.localPosition = newAgeNumPos;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Stops any snap in progress and flags Update to restart it when the drag's momentum
        // fades.
        subsscribeOnSnapMethod = true;
        updater -= SnapElementOnCenter;
        upElement = null;
        downElement = null;
    }

    public void OnDrag(PointerEventData eventData)
    {

    }

    public void OnEndDrag(PointerEventData eventData)
    {

    }

    private delegate void Updater();
}
