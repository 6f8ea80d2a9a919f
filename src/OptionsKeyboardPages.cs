/*
 * Pages through keyboard-option pages using next and previous buttons and a "current/total" label.
 * page starts at 0, Start shows only that page, and SetPage hides the old page and shows the new
 * one. While ControlMapping.occupied is set, Update locks both arrows, then restores them for the
 * current page once it clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsKeyboardPages : MonoBehaviour
{
    [SerializeField] private GameObject[] pages;
    [SerializeField] private Button nextButton, previousButton;
    [SerializeField] private Text pageText;

    private Text nextArrow, previousArrow;
    private int page;
    private bool mapping;

    private void Start()
    {
        nextArrow = nextButton.GetComponentInChildren<Text>();
        previousArrow = previousButton.GetComponentInChildren<Text>();
        
        SetButtons(page);

        for (int i = 0; i < pages.Length; i++)
        {
            if (i != page)
            {
                pages[i].SetActive(false);
            }
        }

        pageText.text = (page + 1) + "/" + pages.Length;
    }

    public void NextPage()
    {
        if (page + 1 < pages.Length)
        {
            // C# evaluates arguments left to right, so the old index is passed before ++page takes
            // effect; page 1 gives SetPage(1, 2).
            SetPage(page, ++page);
        }
    }

    public void PreviousPage()
    {
        if (page - 1 >= 0)
        {
            SetPage(page, --page);
        }
    }

    private void SetPage(int lastPage, int currentPage)
    {
        pages[lastPage].SetActive(false);
        pages[currentPage].SetActive(true);
        pageText.text = (currentPage + 1) + "/" + pages.Length;
        SetButtons(currentPage);
    }

    /// <summary>
    /// The last page dims the next arrow and the first page dims the previous one. With a single
    /// page the first branch wins, so previous stays enabled.
    /// </summary>
    private void SetButtons(int currentPage)
    {
        if (currentPage == pages.Length - 1)
        {
            nextArrow.color = new Color(1, 1, 1, 0.5f);
            nextButton.interactable = false;
            previousButton.interactable = true;
            previousArrow.color = Color.white;
        }
        else if (currentPage == 0)
        {
            previousArrow.color = new Color(1, 1, 1, 0.5f);
            previousButton.interactable = false;
            nextButton.interactable = true;
            nextArrow.color = Color.white;
        }
        else
        {
            previousButton.interactable = true;
            nextButton.interactable = true;
            previousArrow.color = Color.white;
            nextArrow.color = Color.white;
        }
    }

    private void Update()
    {
        // mapping records the locked state, so the buttons change only when occupied flips, not on
        // every frame.
        if (ControlMapping.occupied && !mapping)
        {
            mapping = true;
            previousButton.interactable = false;
            nextButton.interactable = false;
        }
        else if (!ControlMapping.occupied && mapping)
        {
            mapping = false;

            SetButtons(page);
        }
    }
}
