/*
 * Lays out two TextMeshPro labels, a main text and a smaller xp label at 65% of its font size, as
 * one group centered on their shared origin, with a common alpha.
 */
using UnityEngine;
using TMPro;

public class ExpText : MonoBehaviour {

	[SerializeField]
	TextMeshPro text;

	[SerializeField]
	TextMeshPro xp;
	
	public void SetText(string text){
		this.text.SetText(text);
	}

	public void SetFontSize(float fontSize){
		text.fontSize = fontSize;
		xp.fontSize = fontSize * 0.65f;
	}

	public void SetAlpha(float alpha){
		text.alpha = xp.alpha = alpha;
	}

	/// <summary>
	/// Example: text width 1 and xp width 0.5 give a total width of 1.56; text sits at -0.28
	/// (spanning -0.78 to 0.22) and xp at 0.53 (0.28 to 0.78).
	/// </summary>
	public void Center(){
		Vector2 textSize = text.GetPreferredValues();
		text.rectTransform.sizeDelta = textSize;
		Vector2 xpSize = xp.GetPreferredValues();

		float gap = 0.06f;
		float width = textSize.x + xpSize.x + gap;

		text.rectTransform.anchoredPosition = new Vector2(textSize.x / 2 - width / 2, 0);
		xp.rectTransform.anchoredPosition = new Vector2(width / 2 - xpSize.x / 2,0);
	}


}
