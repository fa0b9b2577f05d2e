using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WordDefinition : MonoBehaviour 
{
	const int maxPanelHeight = 0;
	const float panelSpeed = 450;

	Image thisImage;
	Vector2 originalScale;
	
	WordFound wordFoundScript;
	
	string currentDefinition = string.Empty;
	string currentText = string.Empty;
	string currentWord = string.Empty;
	
	ScrollRect sr;
	Text textArea;
	
	float originalBasePos;
	
	float animSpeed = 10;
	float animDir = 1;
	
	GameObject buynow;

	float animCount = 0;
	
	int count = 20;
	
	int firstScroll = 0;
	
	public bool hasShown = false;
	
	Image questionMark;
	
	public bool isShowing = false;
	
	int scrollCount = 0;
	
	bool canScroll = false;
	
	bool panelGrown = false;
	
	IEnumerator growPanel, hidePanel;

	void Start()
	{
		GameObject parent = GameObject.FindGameObjectWithTag("worddefpanel");
		var parentTransform = parent.GetComponent<RectTransform>();
		
		originalBasePos = parentTransform.localPosition.y;
		
		GameObject panel = GameObject.FindGameObjectWithTag("wordfound");
		
		thisImage = GameObject.FindGameObjectWithTag("downarrow").GetComponent<Image>();
		
		thisImage.enabled = false;
		
		wordFoundScript = panel.GetComponentInChildren<WordFound>();
		
		panel = GameObject.FindGameObjectWithTag("worddefinitions");
		
		textArea = panel.GetComponent<Text>();
		sr = GetComponentInParent<ScrollRect>();
		
		originalScale = thisImage.transform.localScale;
		
		buynow = GameObject.Find("buynow");
		buynow.SetActive(false);
	}

	void Update()
	{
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
		
		if(firstScroll > 0)
		{
			firstScroll--;
		}
		
		if(firstScroll == 0)
		{
			firstScroll--;
			var scroller = GetComponentInParent<ScrollRect>();
			scroller.verticalNormalizedPosition = 1;					
		}
		
		if(GameManager.hasJustPurchased)
		{
			GameManager.hasJustPurchased = false;
			if(buynow.activeSelf)
			{
				textArea.text = currentText;
				buynow.SetActive(false);
				SetHeight();
			}
		}
		
#if UNITY_EDITOR
		if(Input.GetKeyDown(KeyCode.A)) //Testing Only
		{
		    GameManager.hasJustPurchased = true;
		    GameManager.uryhngfut = true;
		}
#endif
	}
	
	public void SetDefinition(string def, string word)
	{
		currentWord = word;
		currentDefinition = string.Empty;
		
		var defSplit = def.Split(new string[]{";"}, System.StringSplitOptions.RemoveEmptyEntries);
		
		int count = 1;
		foreach(var s in defSplit)
		{
			currentDefinition += count.ToString() + " - " + s + "\n";
			count++;
		}
		
		textArea.fontSize = GameManager.fontSize;
		
		
		currentText = "\n" + currentWord + ":";
		currentText += "\n\n";
		currentText += currentDefinition;
		
		if(GameManager.uryhngfut)
		{
			textArea.text = currentText;
		}		
		
		if(isShowing)
		{
			SetHeight();
		}
	}

	public void ShowDefinition(Image questionMark)
	{
		if(!GameManager.uryhngfut)
		{
			buynow.SetActive(true);
		}
		else
		{
			if(textArea.text == string.Empty)
			{
				return;
			}
		}

		thisImage.enabled = true;
		this.questionMark = questionMark;
		panelGrown = false;
		if(hidePanel != null)
		{
			StopCoroutine(hidePanel);
		}
		isShowing = true;		
		firstScroll = 4;
		
		SetHeight();

		sr.vertical = true;
		
		if(!GameManager.uryhngfut)
		{
			textArea.text = string.Empty;
		}
		
		scrollCount = 0;
		
		StartCoroutine(growPanel = GrowPanel());
	}
	
	void SetHeight()
	{
		var rt = textArea.GetComponent<RectTransform>();
		var preferredHeight = LayoutUtility.GetPreferredHeight(rt);
		
		var rectSizeDelta = rt.sizeDelta;
		canScroll = rectSizeDelta.y < preferredHeight;
		Debug.Log(canScroll.ToString());
		
		rectSizeDelta.y = preferredHeight;
		rt.sizeDelta = rectSizeDelta;
	}
	
	public void HideDefinition()
	{
		if(growPanel != null)
		{
			StopCoroutine(growPanel);
		}
		StartCoroutine(hidePanel = HidePanel());
		thisImage.enabled = false;
		sr.vertical = false;
		isShowing = false;
	}
	
	IEnumerator GrowPanel()
	{
		while(true)
		{
			GameObject go = GameObject.FindGameObjectWithTag("worddefpanel");
			var rt = go.GetComponent<RectTransform>();
			Vector2 pos = rt.localPosition;
			pos.y += Time.deltaTime * panelSpeed;
			
			bool done = false;
			
			if(pos.y > maxPanelHeight)
			{
				pos.y = maxPanelHeight;
				done = true;
			}
			
			rt.localPosition = pos;
			
			if(done)
			{
				panelGrown = true;
				yield break;
			}
			
			yield return null;
		}
	}
	
	IEnumerator HidePanel()
	{
		while(true)
		{
			GameObject go = GameObject.FindGameObjectWithTag("worddefpanel");
			var rt = go.GetComponent<RectTransform>();
			Vector2 pos = rt.localPosition;
			pos.y -= Time.deltaTime * panelSpeed;
			
			bool done = false;
			
			if(pos.y < originalBasePos)
			{
				pos.y = originalBasePos;
				done = true;
				questionMark.enabled = true;
			}
			
			rt.localPosition = pos;
			
			if(done)
			{
				yield break;
			}
			
			yield return null;
		}
	}
	
	public void OnScroll()
	{
		if(panelGrown && isShowing)
		{
			scrollCount++;
			
			if(scrollCount < 2)
			{
				return;
			}
			
			Debug.Log(sr.verticalNormalizedPosition.ToString());
			if(sr.verticalNormalizedPosition >= 1)
			{
				Debug.Log("Hiding: " + sr.verticalNormalizedPosition.ToString());
				HideDefinition();
			}
		}
	}
}
