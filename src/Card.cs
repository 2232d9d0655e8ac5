/*
 * Holds one card's text, which can be read and replaced after creation.
 */
using UnityEngine;

public class Card
{
    string text;

    public Card(string text)
    {
        this.text = text;
    }

    public string getText()
    {
        return text;
    }

    public void setText(string text)
    {
        this.text = text;
    }
}
