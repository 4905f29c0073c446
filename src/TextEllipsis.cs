using UnityEngine.UI;
using UnityEngine;

public class TextEllipsis : Text
{
    private string updatedText;

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        Vector2 extents = rectTransform.rect.size;

        // generate a text generator
        var settings = GetGenerationSettings(extents);
        cachedTextGenerator.Populate(text, settings);

        // if we need ellipsis, set the text in the update loop, otherwise we crash for some reason
        if (extents.y < preferredHeight)
        {
            if (updatedText == null)
            {
                updatedText = this.text;
            }

            // Remove the ellpises so we can re-add them.  We can't do this above because looking at the text isn't enough
            // to determine if the ellipsis needs to be added.
            int removeChars = updatedText.EndsWith("...") ? 4 : 1;
            // Each overflowing pass drops one visible character and re-adds "...". For example,
            // "Hello world" gives "Hello worl...", then "Hello wor...". Empty text and a bare "..."
            // stay as they are.
            if (updatedText.Length >= removeChars)
            {
                updatedText = text.Substring(0, updatedText.Length - removeChars) + "...";
            }
        }

        // base call
        base.OnPopulateMesh(toFill);
    }

    void Update()
    {
        if (updatedText != null)
        {
            // Assigning text dirties the graphic, so the next rebuild checks the fit again and
            // trims further if needed.
            text = updatedText;
            updatedText = null;
        }
    }
}
