/*
 * Shows a modal, vertically scrolling list of every country in CountryTable and sends the chosen
 * code and name back to the form that opened it. Show builds the rows once through ResetList,
 * works out the scroll range and jumps to the row matching the given code. Update turns mouse
 * input into a drag, a flick handed to the AutoScroll coroutine, or a tap handed to MoveToScroll,
 * and both coroutines end in SetListIndex. The selected row is listTop's local y divided by
 * itemHeight and rounded. SetTextColor paints that row with the black font material and every
 * other row with the white one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIAlphaGameSelectCountry : AuiWindow
{
    public AuiButton buttonSubmit;
    public AuiButton buttonClose;
    public Transform listTop;
    public TextMesh textCountry;
    public TextMesh labelCountry;
    public TextMesh fontWhite;
    public TextMesh fontBlack;

    public UIAlphaGameSignupExt uiSignupExt;
    public UIAlphaGameEditMember uiEditMember;

    private TextMesh[] listCountry;
    private AuiWindow fromWindow;

    /// <summary>
    /// Row spacing in world units; the layout in ResetList and every y-to-index conversion both use
    /// it.
    /// </summary>
    private float itemHeight = 30;
    /// <summary>
    /// Constant glide speed for MoveToScroll and for the last approach of AutoScroll, and also the
    /// speed below which a flick stops slowing down and heads for a row.
    /// </summary>
    private float scrollSpeedMin = 400;
    
    /// <summary>
    /// Index into CountryTable.countryInfo of the highlighted row; OnSubmitClick reads it.
    /// </summary>
    private int listIndex;
    private int itemCount;
    
    private Camera uiCamera;
    private Rect scrollArea;
    
    private bool isDragItem;
    private bool isDragItemReal;
    private Vector2 befWorldPos;
    private Vector3 befTopPos;
    private bool isScroll;
    private float scrollSpeed;
    private float dragTime;
    private float scrollMin;
    private float scrollMax;

    /// <summary>
    /// fromWindow is expected to be uiSignupExt or uiEditMember, because OnSubmitClick sends the
    /// result to one of them. scrollMax lets the last row reach the selected slot, e.g. 10
    /// countries give (10 - 1) * 30 = 270.
    /// </summary>
    public void Show(AuiWindow fromWindow, string code)
    {
        ShowModalWindow();

        this.fromWindow = fromWindow;

        ProcBase.ChangeTextMeshLanguageAllChild(transform);

        labelCountry.text = MultiStrContent.wordNationalty;
        
        // These two meshes only lend their materials to SetTextColor, so they stay hidden.
        fontWhite.gameObject.active = false;
        fontBlack.gameObject.active = false;

        buttonClose.onButtonClick = OnCloseClick;
        buttonSubmit.onButtonClick = OnSubmitClick;

        uiCamera = ProcBase.GetUICamera();
        // Drag area in UI world units: x from -120 to 260, and the full screen height centred on
        // zero.
        scrollArea = new Rect(-120, -ScreenAdjust.height * 0.5f, 380, ScreenAdjust.height);

        itemCount = CountryTable.countryInfo.Count;
        scrollMin = 0;
        scrollMax = (itemCount - 1) * itemHeight;

        ResetList();

        // FindIndex gives -1 for an unknown code, and SetListIndex turns that into the first row.
        int findIdx = CountryTable.countryInfo.FindIndex((CountryTable.CountryInfo obj) => { return obj.code.Equals(code); } );
        SetListIndex(findIdx);
    }

    public void Hide()
    {
        HideWindow();
    }

    private void OnCloseClick(AuiButton sender)
    {
        ExtSoundManager.PlayDirectUI("efs_button_click");
        Hide();
    }

    private void OnSubmitClick(AuiButton sender)
    {
        ExtSoundManager.PlayDirectUI("efs_button_click");

        // Any caller other than uiSignupExt is treated as the member edit window.
        if (fromWindow == uiSignupExt)
        {
            uiSignupExt.SetCountry(CountryTable.countryInfo[listIndex].code, CountryTable.countryInfo[listIndex].name);
        }
        else
        {
            uiEditMember.SetCountry(CountryTable.countryInfo[listIndex].code, CountryTable.countryInfo[listIndex].name);
        }
        Hide();
    }

    void Update()
    {
        // Input is ignored while another modal window has focus.
        if (AuiBase.auiBase.focusedModal != this)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 screenPos = Input.mousePosition;
            Vector2 worldPos = uiCamera.ScreenToWorldPoint(screenPos);

            // Only presses inside scrollArea start a drag. The start pointer and list positions
            // are kept so later frames can move the list relative to them.
            if (worldPos.x >= scrollArea.xMin && worldPos.x <= scrollArea.xMax && worldPos.y >= scrollArea.yMin && worldPos.y <= scrollArea.yMax)
            {
                isDragItem = true;
                befWorldPos = worldPos;
                befTopPos = listTop.localPosition;
                dragTime = 0;

                StopAutoScroll();
            }
        }

        if (isDragItem)
        {
            if (Input.GetMouseButton(0))
            {
                Vector3 screenPos = Input.mousePosition;
                Vector2 worldPos = uiCamera.ScreenToWorldPoint(screenPos);
                // The list follows only vertical pointer movement, clamped so neither the first
                // nor the last row can leave the selected slot.
                Vector3 newTopPos = worldPos - befWorldPos;
                newTopPos.x = 0;
                newTopPos.z = 0;
                newTopPos += befTopPos;

                if (newTopPos.y < scrollMin)
                {
                    newTopPos.y = scrollMin;
                }
                if (newTopPos.y > scrollMax)
                {
                    newTopPos.y = scrollMax;
                }
            
                listTop.localPosition = newTopPos;

                // Rounds to the nearest row, e.g. y 80 gives 80 / 30 = 2.67 and row 3. Colours are
                // repainted only when the row changes.
                int newTopIdx = (int)Mathf.Round(newTopPos.y / itemHeight);

                if (newTopIdx != listIndex)
                {
                    listIndex = newTopIdx;
                    SetTextColor();
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                isDragItem = false;
                Vector3 screenPos = Input.mousePosition;
                Vector2 worldPos = uiCamera.ScreenToWorldPoint(screenPos);
                Vector3 dragDelta = worldPos - befWorldPos;

                // A release more than 10 units away vertically counts as a flick. Its speed is
                // total distance over time held, so a quick short swipe scrolls faster than a slow
                // long one.
                if (Mathf.Abs(dragDelta.y) > 10)
                {
                    isScroll = true;
                    scrollSpeed = (worldPos.y - befWorldPos.y) / dragTime;
                    StartCoroutine("AutoScroll");
                }
                else
                {
                    // Otherwise it is a tap. The list returns to where the press found it, the
                    // tap's vertical offset from the list origin is snapped to whole rows (65
                    // becomes 2 rows, or 60), and MoveToScroll glides there.
                    listTop.localPosition = befTopPos;

                    Vector3 newTopPos = listTop.localToWorldMatrix * Vector3.zero;
                    dragDelta.y = newTopPos.y - worldPos.y;

                    float moveY = 0;

                    if (dragDelta.y > 0)
                    {
                        moveY = Mathf.Round(dragDelta.y / itemHeight) * itemHeight;
                    }
                    else
                    {
                        moveY = Mathf.Round(dragDelta.y / itemHeight) * itemHeight;
                    }

                    StartCoroutine("MoveToScroll", moveY + befTopPos.y);
                }
            }

            // Added after the release check, so the flick speed uses the time of the frames before
            // the release.
            dragTime += Time.deltaTime;
        }
    }

    private void StopAutoScroll()
    {
        StopCoroutine("AutoScroll");
        StopCoroutine("MoveToScroll");
    }

    /// <summary>
    /// Flick animation, run once per frame until it stops itself or StopAutoScroll ends it.
    /// </summary>
    private IEnumerator AutoScroll()
    {
        bool stopMode = false;
        float stopY = 0;
        float dir = Mathf.Sign(scrollSpeed);
        int focusIdx = listIndex;

        while (isScroll)
        {
            if (!stopMode)
            {
                // Slows down at 1000 units per second squared. Once speed falls below
                // scrollSpeedMin or reverses, stop mode aims at the next row boundary in the
                // direction of travel, e.g. moving up from y 95 gives ceil(95 / 30) * 30 = 120.
                scrollSpeed -= dir * Time.deltaTime * 1000;

                if (Mathf.Abs(scrollSpeed) < scrollSpeedMin || Mathf.Sign(scrollSpeed) != dir)
                {
                    stopMode = true;
                    Vector3 pos = listTop.localPosition;

                    if (dir > 0)
                    {
                        stopY = Mathf.Ceil(pos.y / itemHeight) * itemHeight;
                    }
                    else
                    {
                        stopY = Mathf.Floor(pos.y / itemHeight) * itemHeight;
                    }
                }
            }

            if (stopMode)
            {
                scrollSpeed = dir * scrollSpeedMin;
            }

            Vector3 move = listTop.localPosition;
            move.y += scrollSpeed * Time.deltaTime;

            // Going past either end stops at that end instead of moving out of range.
            if (move.y < scrollMin)
            {
                stopY = scrollMin;
                break;
            }
            else if (move.y > scrollMax)
            {
                stopY = scrollMax;
                break;
            }
            else
            {
                listTop.localPosition = move;

                int newTopIdx = (int)Mathf.Round(move.y / itemHeight);

                if (newTopIdx != listIndex)
                {
                    listIndex = newTopIdx;
                    SetTextColor();
                }
            }

            // In stop mode the loop ends once the target boundary is reached or passed.
            if (stopMode)
            {
                if (dir < 0)
                {
                    if (move.y <= stopY)
                    {
                        break;
                    }
                }
                else
                {
                    if (move.y >= stopY)
                    {
                        break;
                    }
                }
            }

            yield return 1;
        }

        isScroll = false;

        // Snaps exactly onto the target row and repaints the highlight.
        SetListIndex((int)(stopY / itemHeight));
    }

    /// <summary>
    /// Moves the list toward toY at scrollSpeedMin per second until it passes toY or would leave
    /// the scroll range, then snaps with SetListIndex. listIndex is tracked during the move, but
    /// colours are repainted only by that final call.
    /// </summary>
    private IEnumerator MoveToScroll(float toY)
    {
        Vector3 pos = listTop.localPosition;
        // The direction is fixed at the start, and the loop ends on the first frame where pos lies
        // beyond toY in that direction.
        float dir = (pos.y < toY) ? 1 : -1;

        while (true)
        {
            if (dir > 0 && pos.y > toY)
            {
                break;
            }
            else if (dir < 0 && pos.y < toY)
            {
                break;
            }

            pos.y += dir * scrollSpeedMin * Time.deltaTime;

            if (pos.y < scrollMin)
            {
                toY = scrollMin;
                break;
            }
            else if (pos.y > scrollMax)
            {
                toY = scrollMax;
                break;
            }
            else
            {
                listTop.localPosition = pos;

                int newTopIdx = (int)Mathf.Round(pos.y / itemHeight);

                if (newTopIdx != listIndex)
                {
                    listIndex = newTopIdx;
                }
            }
            
            yield return 1;
        }

        SetListIndex((int)(toY / itemHeight));
    }

    private void SetListIndex(int idx)
    {
        // Only negative indices are clamped, so callers must pass at most itemCount - 1.
        if (idx < 0)
        {
            idx = 0;
        }

        listIndex = idx;
        Vector3 pos = listTop.localPosition;
        // Raises listTop by whole rows, matching the itemHeight spacing that ResetList uses
        // between rows.
        pos.y = listIndex * itemHeight;
        listTop.localPosition = pos;
        SetTextColor();
    }

    private void SetTextColor()
    {
        for (int i = 0; i < listCountry.Length; i++)
        {
            listCountry[i].renderer.material = (listIndex == i) ? fontBlack.renderer.material : fontWhite.renderer.material;
        }
    }

    /// <summary>
    /// Builds the rows only on the first call. Later calls keep the cached listCountry and only
    /// stop any running scroll coroutines.
    /// </summary>
    private void ResetList()
    {
        StopAutoScroll();

        if (listCountry == null)
        {
            List<TextMesh> listList = new List<TextMesh>();

            Vector3 textPos = textCountry.transform.localPosition;

            for (int i = 0; i < CountryTable.countryInfo.Count; i++)
            {
                CountryTable.CountryInfo ci = CountryTable.countryInfo[i];

                // Row 0 reuses the template mesh itself. Every other row is a clone under the same
                // parent, placed itemHeight below the row before it.
                TextMesh text = textCountry;

                if (i > 0)
                {
                    text = Instantiate(textCountry) as TextMesh;
                    text.transform.parent = textCountry.transform.parent;
                }

                text.transform.localPosition = textPos;
                textPos.y -= itemHeight;

                text.text = ci.name;
                listList.Add(text);
            }

            listCountry = listList.ToArray();
        }
    }
}
