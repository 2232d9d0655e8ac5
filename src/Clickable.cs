/*
 * Draws and removes a black silhouette of the object by copying its sprite onto a new child,
 * shifted down and enlarged 30% in width and 15% in height.
 */
using UnityEngine;

public class Clickable : MonoBehaviour
{
    GameObject outline;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void showOutline()
    {
        // Any earlier outline is destroyed first, so repeated calls leave one outline.
        if(outline != null)
            Destroy(outline);

        outline = new GameObject("Outline");
        outline.transform.SetParent(gameObject.transform, false);

        outline.transform.localPosition = new Vector3(0, -0.4f, 0.1f);
        outline.transform.localScale = new Vector3(1.3f, 1.15f, 1);

        SpriteRenderer spriteRenderer = outline.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = gameObject.GetComponentInChildren<SpriteRenderer>().sprite;
        spriteRenderer.color = Color.black;
    }

    public void hideOutline()
    {
        if (outline != null)
            Destroy(outline);
    }
}
