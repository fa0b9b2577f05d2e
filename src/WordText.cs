/*
 * Renders the found-words list as rich text grouped by word length and fades out removed words.
 * Init groups all the words by length and sorts each group. It keeps a reference to the
 * visible-word list. Each frame after Init, Update matches the tagged Text's font size and height
 * to its content. When something has changed, it rebuilds the text: visible words appear plain,
 * the rest appear gray, and words queued by RemoveWord fade out over one second. A word is dropped
 * from its group once its fade reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WordText : MonoBehaviour 
{	
	void Start () 
	{

	}
	
	float rightScreenMarginPC;
	float bottomScreenMarginPC;
	
	bool initDone;

	float oldRectHeight;
	
	public bool hasUpdated = false;
	
	class WordToRemove
	{
		public string word;
		public float time;
		
		/// <summary>
		/// Fade length in seconds; a removed word's alpha is its remaining time divided by this
		/// value.
		/// </summary>
		public static float removeTime = 1f;
	}

	List<Word> visibleWords;
	
	Dictionary<int, List<string>> sortedWords = new Dictionary<int, List<string>>();
	
	/// <summary>
	/// Counts down by one each frame from 4. At zero the list scrolls to the top once, and the
	/// counter drops to -1 so it never fires again.
	/// </summary>
	int firstScroll = 4;
	
	List<WordToRemove> wordsToRemove = new List<WordToRemove>();
	List<WordToRemove> finishedWords = new List<WordToRemove>();
	
	/// <summary>
	/// Set whenever the text must be rebuilt. Update clears it, and a fading word sets it again so
	/// the fade advances every frame.
	/// </summary>
	bool textChanged = true;

	
	void Update()
	{
		hasUpdated = true;
		var sr = GetComponentInChildren<ScrollRect>(); 
		
		// Nothing is drawn until Init has supplied the words.
		if(!initDone)
		{
			return;
		}
    
    	GameObject wordList = GameObject.FindGameObjectWithTag("wordlist");
    	
    	if(wordList == null)
    	{
    		return;
    	}
    	
    	Text text = wordList.GetComponent<Text>();
    	
    	if(text != null)
    	{
			text.fontSize = GameManager.fontSize;
			    	
    		var rt = text.GetComponent<RectTransform>();
    		var preferredHeight = LayoutUtility.GetPreferredHeight(rt);
    		
    		// Sets the text height to its preferred height so the scroll content fits the whole
    		// list; any height change also forces a rebuild.
    		if(oldRectHeight != preferredHeight)
    		{
    			oldRectHeight = preferredHeight;
    			textChanged = true;

    			var rectSizeDelta = rt.sizeDelta;
    			rectSizeDelta.y = preferredHeight;
    			rt.sizeDelta = rectSizeDelta;
    		}
    		
    		if(firstScroll > 0)
    		{
    			firstScroll--;
    		}
    		
    		if(firstScroll == 0)
    		{
    			firstScroll--;
    			sr = GetComponentInChildren<ScrollRect>();
    			sr.verticalNormalizedPosition = 1;
    		}
    		
    		if(textChanged)
    		{
    			textChanged = false;
    			
    			var str = string.Empty;
    			
    			finishedWords.Clear();
    			
    			List<string> words;
    			
    			Color oldColor = text.color;
    			
    			// Builds one block per word length, from 3 up to Game.size, and skips lengths with
    			// no words. Every block above length 3 gets an extra blank line before its header.
    			for(int i = 3; i < (Game.size + 1); i++)
    			{
    				if(sortedWords.TryGetValue(i, out words) && words.Count > 0)
    				{
    					str += "\n";
    					if(i > 3)
    					{
    						str += "\n";
    					}
						str +=  "<i>" + i.ToString() + "-letter words:</i>\n";
						
						foreach(string s in words)
						{
							var removed = false;
							for(int j = 0; j < wordsToRemove.Count; j++)
							{
								var wtr = wordsToRemove[j];
								// Only words still fading match here. Their time drops by this
								// frame's delta and is clamped to 0 when it runs out.
								if(wtr.time > 0)
								{
						    		if(wtr.word == s)
						    		{
						    			removed = true;
						    			wtr.time -= Time.deltaTime;
						    			
						    			if(wtr.time <= 0)
						    			{
						    				finishedWords.Add(wtr);
						    				wtr.time = 0;
						    			}
						    			
						    			var time = wtr.time / WordToRemove.removeTime;
						    			
						    			Color c2 = oldColor;
						    			    
						    			// Adds the alpha as a fourth hex pair; for example, white
						    			// text with 0.5 s left gives #ffffff7f, since 0.5 × 255
						    			// truncates to 127.
						    			string colorStr = string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", (int)(c2.r * 255), (int)(c2.g * 255), (int)(c2.b * 255), (int)(time * 255));
						    			str += "<color=" + colorStr + ">" + s + "</color>";
						    			textChanged = true;
						    			break;
						    		}
						    	}
							}
							
							// Words that are not fading appear plain if they are in visibleWords,
							// and in gray #808080 otherwise.
							if(!removed)
							{
								bool wordVisible = false;
								
								foreach(var word in visibleWords)
								{
									if(word.characters == s)
									{
										wordVisible = true;
										break;
									}
								}
								
								if(wordVisible)
								{
									str += s;
								}
								else
								{
						    		string colorStr = string.Format("#{0:x2}{1:x2}{2:x2}", 128, 128, 128);
						    		str += "<color=" + colorStr + ">" + s + "</color>";
								}
							}
							
				    		str += "  ";
						}
						
						// Removes at most one fully faded word per length on each rebuild. It
						// breaks at once, because changing wordsToRemove inside its own foreach
						// would throw.
						foreach(var word in wordsToRemove)
						{
							if(word.time == 0)
							{
								words.Remove(word.word);
								wordsToRemove.Remove(word);
								break;
							}
						}
					}
				}
			
				str += "\n\n\n";
				text.text = str;			
			}
		}
	}
	
	/// <summary>
	/// Stores the caller's visible list by reference, so later changes to it show up the next time
	/// the text is rebuilt, then regroups allWordList by length.
	/// </summary>
	public void Init(List<Word> visibleWordList, List<Word> allWordList)
	{
		visibleWords = visibleWordList;
		wordsToRemove.Clear();
		sortedWords.Clear();
		
		foreach(var word in allWordList)
		{
			var wordLength = word.Length;
			
			if(!sortedWords.ContainsKey(wordLength))
			{
				sortedWords.Add(wordLength, new List<string>());
			}
			
			List<string> words;
			sortedWords.TryGetValue(wordLength, out words);
			words.Add(word.characters);	
		}
		
		// Only lengths 3 to 19 are sorted alphabetically; any longer group keeps its input order.
		for(int i = 3; i < 20; i++)
		{
			List<string> words;
			if(sortedWords.TryGetValue(i, out words))
			{
				words.Sort();
			}
		}
		
		initDone = true;
		textChanged = true;
	}
	
	/// <summary>
	/// Queues a one-second fade for the word; the word leaves sortedWords once Update has faded it
	/// to zero.
	/// </summary>
	public void RemoveWord(Word word)
	{
		var wtr = new WordToRemove();
		wtr.word = word.characters;
		wtr.time = WordToRemove.removeTime;
		
		wordsToRemove.Add(wtr);
		
		textChanged = true;
	}
	
	public void AddWord(Word wordToAdd)
	{
		
	}
}
