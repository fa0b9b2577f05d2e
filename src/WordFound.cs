/*
 * Drives the "word found" message and the pulsing question-mark icon beside it. Found and Bonus
 * write the message and reveal the icon, unless a definition is already showing. ShowDefinition
 * hands the icon to WordDefinition and hides it; WordDefinition enables it again once its panel
 * has slid back down. Start looks up the icon by its tag and finds the WordDefinition on the
 * definitions panel. Found and Bonus call Start themselves if it has not run yet, so they can
 * safely be used before the first frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordFound : MonoBehaviour
{

	bool isShowingDef = false;

	Image thisImage;
	Vector2 originalScale;

	WordDefinition wordDefScript;

	Text textArea;
	
	float animCount = 0;
	
	float animSpeed = 10;
	float animDir = 1;
	
	string currentWord;
	
	void Start()
	{
		thisImage = GameObject.FindGameObjectWithTag("questionmark").GetComponent<Image>();

		GameObject panel = GameObject.FindGameObjectWithTag("worddefinitions");
		wordDefScript = panel.GetComponent<WordDefinition>();
		
		textArea = GetComponent<Text>();
		
		originalScale = thisImage.transform.localScale;
		
		thisImage.enabled = false;
	}
	
	/// <summary>
	/// Changes the icon size by animSpeed units per second and reverses direction each second, so
	/// it swells and shrinks by about 10 units. It freezes while a definition is shown.
	/// </summary>
	void Update()
	{
		if(wordDefScript.isShowing)
		{
			return;
		}
		
		animCount += Time.deltaTime;
		
		if(animCount > 1)
		{
			animCount = 0;
			animDir *= -1;
		}
		
		var thisRect = thisImage.GetComponent<RectTransform>();							
		var rectSize = thisRect.sizeDelta;
		rectSize.x += Time.deltaTime * animSpeed * animDir;
		rectSize.y += Time.deltaTime * animSpeed * animDir;
		
		thisRect.sizeDelta = rectSize;
	}
	
	public void SetText(string text)
	{
		// SetText can run before Start, so the Text component is fetched here if it is still
		// missing; Found and Bonus run Start themselves.
		if(textArea == null)
		{
			textArea = GetComponent<Text>();
		}
		
		textArea.alignment = TextAnchor.MiddleCenter;
		textArea.text = "<i>" + text + "</i>";
	}

	public void Found(string word)
	{
		if(wordDefScript == null)
		{
			Start();
		}		

		textArea.alignment = TextAnchor.MiddleLeft;
		textArea.text = "<i>" + word + "</i> found!";
		
		currentWord = word;
		
		if(!wordDefScript.isShowing)
		{
			thisImage.enabled = true;
		}
	}
	
	public void Bonus(string word)
	{
		if(wordDefScript == null)
		{
			Start();
		}		

		textArea.alignment = TextAnchor.MiddleLeft;
		textArea.text = "Bonus word: " + word.ToString() + "!";
		currentWord = word;

		if(!wordDefScript.isShowing)
		{
			thisImage.enabled = true;
		}
	}
	
	public void ShowDefinition() 
	{
		wordDefScript.ShowDefinition(thisImage);
		thisImage.enabled = false;
	}
}
