/*
 * Shows a shuffled deck of text cards one at a time in a UI panel with next and previous buttons.
 * generateCards builds and shuffles the list and shows the card at currentPos. The button handlers
 * then step currentPos around the list with wrap-around, update the body and the position counter
 * in the title, and play the page sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardController : MonoBehaviour
{
    public bool findObjsAutomatically = false;

    public List<Card> cards = new List<Card>();

    public AudioClip pageSound;

    private AudioSource audioSrc;

    public int currentPos = 0;

    const string glyphs = "abcdefghijklmnopqrstuvwxyz0123456789";

    public Text textReference;
    public Text titleReference;

    public string titleText = "Card ";

    public Button nextButton;
    public Button prevButton;


    // Start is called before the first frame update
    void Start()
    {
        // Start must run before any button press, since both handlers play through this
        // AudioSource.
        audioSrc = this.gameObject.AddComponent<AudioSource>();
        audioSrc.clip = pageSound;

        nextButton.onClick.AddListener(nextCard);
        prevButton.onClick.AddListener(prevCard);
    }

    /// <summary>
    /// Appends to any cards already in the list, then shuffles the whole list. An empty list makes
    /// cards[currentPos] throw.
    /// </summary>
    public void generateCards(List<string> cardTexts)
    {
        for(int i = 0; i < cardTexts.Count; i++)
        {
            addCard(cardTexts[i]);
        }
        //Shuffling cards
        for (int i = 0; i < cards.Count; i++)
        {
            Card tmp = cards[i];
            // Random.Range with ints excludes its upper bound, so r runs from i to the last index,
            // giving a Fisher–Yates shuffle in which a card may stay in place.
            int r = Random.Range(i, cards.Count);
            cards[i] = cards[r];
            cards[r] = tmp;
        }

        titleReference.text = titleText + "(" + (currentPos + 1) + "/" + cards.Count + ")";
        // The body and the title both show the card at currentPos, for example "Card (1/5)" when
        // currentPos is 0.
        textReference.text = cards[currentPos].getText();
    }

    private void addCard(string text)
    {
        Card c = new Card(text);
        cards.Add(c);
    }

    private string generateRandomString(int length)
    {
        string r = string.Empty;

        for (int i = 0; i < length; i++)
        {
            r += glyphs[Random.Range(0, glyphs.Length)];
        }

        return r;

    }

    private void nextCard()
    {
        // Past the last card it wraps to the first: with 5 cards, position 4 goes to 0.
        if (currentPos < cards.Count - 1)
        {
            currentPos = currentPos + 1;
            textReference.text = cards[currentPos].getText();
        }
        else
        {
            currentPos = 0;
            textReference.text = cards[currentPos].getText();
        }

        titleReference.text = titleText + "(" + (currentPos + 1) + "/" + cards.Count + ")";
        audioSrc.Play();
    }

    private void prevCard()
    {
        // Before the first card it wraps to the last: with 5 cards, position 0 goes to 4.
        if (currentPos > 0)
        {
            currentPos = currentPos - 1;
            textReference.text = cards[currentPos].getText();
        }
        else
        {
            currentPos = cards.Count - 1;
            textReference.text = cards[currentPos].getText();
        }

        titleReference.text = titleText + "(" + (currentPos + 1) + "/" + cards.Count + ")";
        audioSrc.Play();
    }






}
