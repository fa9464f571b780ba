/*
 * Shows an integer with one UISprite per digit, where slot 0 is the ones digit. Leading-zero slots
 * are hidden, sprite names come from the imgName format string, and every AlignTools entry is
 * re-run after each change.
 */
using System;
using UnityEngine;


public class SpriteNumber : MonoBehaviour
{
    public AlignTools[] alignTools;
    public string imgName;
    public UISprite[] numberSprite;

	void _UpdateNumber(int number)
	{
        // Stays true while only leading zeros have been seen, scanning from the highest slot down.
        bool onlyLeadingZeros = true;
	    for (int i = numberSprite.Length - 1; i >= 0; i--)
	    {
	        int digit = number;
            if (i > 0)
            {
                // For example, number 305 with i=2 gives 305/100=3, and the modulo below keeps 3.
                digit = Mathf.FloorToInt(digit/(int)(Mathf.Pow(10, i)));
            }
            digit %= 10;
            // Slot 0 is never hidden, so a value of 0 shows as a single zero.
            if (i != 0 && digit == 0 && onlyLeadingZeros)
            {
                numberSprite[i].gameObject.SetActive(false);
            }
            else
            {
                numberSprite[i].gameObject.SetActive(true);
                numberSprite[i].spriteName = String.Format(imgName, digit);
		        onlyLeadingZeros = false;
            }
	    }

        for (int i = 0; i < alignTools.Length; i++)
        {
            if (alignTools[i] != null)
                alignTools[i].SetAlign();
        }
	}

    public void SetValue(int v)
    {
        _UpdateNumber(v);
    }

	public void SetAlpha(float v)
	{
        v = Mathf.Clamp01(v);
	    for (int i = 0; i < numberSprite.Length; i++)
	    {
            // Hidden leading-zero slots keep whatever alpha they had before.
            if (numberSprite[i].gameObject.activeSelf)
	        {
                numberSprite[i].alpha = v;
	        }
	    }
	}
}
