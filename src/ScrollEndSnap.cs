/*
 * Snaps a horizontal scroll list to its nearest entry once a drag ends. Start turns the layout's
 * inner width and the skin count into the spacing between snap points. Ending a drag starts a
 * coroutine that lets the ScrollRect's inertia run out, then picks the nearest snap point and
 * eases the layout there. Beginning a new drag stops that coroutine so the user's drag takes over.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollEndSnap : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{
    public HorizontalLayoutGroup layoutInfo;

    private float intervals;

    // Use this for initialization
    private void Start()
    {
        float scrollRectWidth = layoutInfo.GetComponent<RectTransform>().sizeDelta.x - layoutInfo.padding.left -
                                layoutInfo.padding.right;
        // Width of one snap step: an inner width of 1000 over 5 skins gives 200.
        intervals = scrollRectWidth / PlayerController.instance.skinInfo.Length;
    }


    public void OnEndDrag(PointerEventData data)
    {
        StartCoroutine(lerpToClosestCharacter());
    }

    public void OnBeginDrag(PointerEventData data)
    {
        StopAllCoroutines();
    }

    IEnumerator lerpToClosestCharacter()
    {
        float speed = Mathf.Abs(GetComponent<ScrollRect>().velocity.x);
        float timer = 0;
        float lastXpos = GetComponent<ScrollRect>().normalizedPosition.x;

        yield return null;

        // Inertia runs while horizontal speed is above 100; the loop also stops once
        // normalizedPosition stops changing between frames, as when the list reaches an end.
        while (speed > 100)
        {
            if (lastXpos == GetComponent<ScrollRect>().normalizedPosition.x)
                break;

            lastXpos = GetComponent<ScrollRect>().normalizedPosition.x;
            speed = Mathf.Abs(GetComponent<ScrollRect>().velocity.x);

            yield return null;
        }

        float startingXPos = layoutInfo.GetComponent<RectTransform>().anchoredPosition.x;
        // Nearest snap index, e.g. x -430 over intervals 200 gives -2.15, which rounds to -2.
        float finalXPos = Mathf.Round(layoutInfo.GetComponent<RectTransform>().anchoredPosition.x / intervals);

        // -Length is negated before the integer division, so 5 skins clamp to -2..2 and 4 skins
        // clamp to -1..1.
        if (PlayerController.instance.skinInfo.Length % 2 == 0)
        {
            finalXPos = Mathf.Clamp(finalXPos, -PlayerController.instance.skinInfo.Length / 2 + 1,
                PlayerController.instance.skinInfo.Length / 2 - 1);
        }
        else
        {
            finalXPos = Mathf.Clamp(finalXPos, -PlayerController.instance.skinInfo.Length / 2,
                PlayerController.instance.skinInfo.Length / 2);
        }


        finalXPos *= intervals;

        // With an even count the target moves half a spacing, with the direction set by the
        // fraction of start over spacing: 130 over 100 gives 30, which is below 50, so a positive
        // start adds spacing/2 and a negative start subtracts it.
        float splitter = (Mathf.Abs(startingXPos) / layoutInfo.spacing);
        int finalVal = (int) ((splitter - (int) splitter) * 100);

        if (PlayerController.instance.skinInfo.Length % 2 == 0)
        {
            if (startingXPos > 0)
            {
                if (finalVal < 50)
                    finalXPos += layoutInfo.spacing / 2;
                else
                    finalXPos -= layoutInfo.spacing / 2;
            }
            else
            {
                if (finalVal < 50)
                    finalXPos -= layoutInfo.spacing / 2;
                else
                    finalXPos += layoutInfo.spacing / 2;
            }
        }

        GetComponent<ScrollRect>().velocity = Vector2.zero;

        while (timer < 1.0f)
        {
            // Timer reaches 1 after about 0.2 s, and Mathf.Lerp clamps t, so the last frame lands
            // exactly on finalXPos.
            timer += Time.deltaTime * 5;
            layoutInfo.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(Mathf.Lerp(startingXPos, finalXPos, timer),
                    layoutInfo.GetComponent<RectTransform>().anchoredPosition.y);
            yield return null;
        }
    }
}
