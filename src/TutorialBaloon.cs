/*
 * Resizes a tutorial speech balloon and its text area to a height that grows with the length of
 * the text.
 */
using UnityEngine;
using UnityEngine.UI; 

public class TutorialBaloon : MonoBehaviour 
{
    public Text baloonText;

    private float verticalOffset = 120.0f;
    private float minHeight = 210.0f;
    private int maxCharactersByHorizontal = 15;

	public void CalculateAndSetHeight() 
    {
        // Overwrites the field's default on every call: 19 characters per line for English, 7 for
        // any other language.
        maxCharactersByHorizontal = (GameLocalization.language == "English")? 19 : 7;
        int numCharactersText = baloonText.text.Length;

        // Calculate baloon height
        RectTransform currentRectTransform = gameObject.GetComponent<RectTransform>();

        // Integer division floors the line count before scaling. For example, 40 English
        // characters give 40/19 = 2 lines, and 2 * 120 = 240; fewer than 19 give 0, so the 210
        // minimum applies.
        float calculatedHeight =  numCharactersText / maxCharactersByHorizontal * verticalOffset;
        if (calculatedHeight < minHeight)
        {
            calculatedHeight = minHeight;
        }
        
        currentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, calculatedHeight);
        baloonText.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, calculatedHeight);
    }
}
