/*
 * Loads word lists with definitions for word lengths 3 through 10 and answers the game's lookups,
 * random picks and removals. Start runs as a coroutine. It reads one file per length from
 * StreamingAssets into masterWordsLists and then sets complete. Duplicate copies the master lists
 * into wordsLists, which GetRandomWord, RemoveWord, Contains and ExistsBothWays use, so removals
 * during play leave the masters intact for the next Duplicate. GetDefinition reads the master
 * lists, so words removed from play still have their definitions.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;

public class WordLists : MonoBehaviour 
{
	public const string DATA_FILENAME = "letters_plusdefs.txt";
	
	Dictionary<int, WordsDictionary> wordsLists;
	Dictionary<int, WordsDictionary> masterWordsLists = new Dictionary<int, WordsDictionary>();
	
	WordsDictionary wordsDictionary;
	
	System.Random random = new System.Random();
	
	public bool complete = false;
	
	IEnumerator Start () 
	{		
		// i runs from 3 to 10; for i = 5 the file read is 5letters_plusdefs.txt.
		for(int i = 3; i < 11; i++)
		{
			string fileName = i.ToString() + DATA_FILENAME;
			
			string filePath = Application.streamingAssetsPath + "/" + fileName;
		    
		    // A missing file is only logged. A local read below then throws and is caught, and
		    // that length ends up with an empty dictionary.
		    if(!File.Exists (filePath))
		    {
		    	Debug.Log("No file!");
		    }
		    
		    // Holds a single null entry until a read succeeds. If the read throws, Add receives
		    // that null and swallows the error, so this length's dictionary stays empty.
		    string[] data = new string[1];
		    
		    // Paths that carry a scheme, such as streaming assets inside an Android APK, cannot be
		    // read with File. They go through WWW instead, and the coroutine waits for the
		    // download.
		    if(filePath.Contains("://")){
		                WWW www = new WWW(filePath);
		                yield return www;
		                // Entries are split on CRLF only, so each line of a data file must end in
		                // CRLF to become its own entry.
		                data = www.text.Split(new string[]{"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
		    }else{
		    	try
		    	{
			    	data = File.ReadAllText(filePath).Split(new string[]{"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
			    }
			    catch(Exception e){
			    	GuiTextDebug.Log(e.ToString());
			    }
		    }
			
			var wordsDictionary = new WordsDictionary();
			
			try
			{
				foreach(string s in data)
				{
					wordsDictionary.Add(s);
				}
			}
			catch(Exception)
			{
				GuiTextDebug.Log("Word error: " + data[0]);
			}
			
			masterWordsLists.Add(i, wordsDictionary);
		}
		
		// complete turns true only after all eight lengths are stored; a Duplicate run before that
		// copies only the lengths loaded so far.
		complete = true;
	}
	
	/// <summary>
	/// Must run before GetRandomWord, RemoveWord, Contains or ExistsBothWays, because those
	/// dereference wordsLists, which is null until now. Each call replaces the play lists with
	/// fresh copies of the masters.
	/// </summary>
	public void Duplicate()
	{
		wordsLists = new Dictionary<int, WordsDictionary>();
		
		foreach(var kvp in masterWordsLists)
		{
			var wordsDictionary = kvp.Value;
			wordsLists.Add(kvp.Key, wordsDictionary.Clone());
		}
	}
	
	public string GetRandomWord(int numLetters)
	{
		WordsDictionary wordsDictionary;
		
		// A length with no list gives an empty string; for example, numLetters 11 does, since only
		// lengths 3 to 10 are loaded.
		if(wordsLists.ContainsKey(numLetters) && wordsLists.TryGetValue(numLetters, out wordsDictionary))
		{
			return wordsDictionary.GetRandomWord();
		}

		return string.Empty;
	}
	
	public void RemoveWord(string word)
	{
		var len = word.Length;
		WordsDictionary wordsDictionary;
		
		if(wordsLists.ContainsKey(len) && wordsLists.TryGetValue(len, out wordsDictionary))
		{
			wordsDictionary.RemoveWord(word);
		}
	}
	
	public bool Contains(string word)
	{
		var len = word.Length;
		
		if(wordsLists.ContainsKey(len))
		{
			// The out target is the class-level wordsDictionary field, so every successful lookup
			// overwrites that field.
			if(wordsLists.TryGetValue(len, out wordsDictionary))
			{
				return wordsDictionary.Contains(word);
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// For example, "tac" is not listed, so it is reversed to "cat"; if "cat" is listed, actualWord
	/// becomes "cat" and backwards (-1) is returned. A palindrome, or a word valid both ways,
	/// returns forwards. When neither form is found, actualWord keeps the value passed in.
	/// </summary>
	public int ExistsBothWays(string word, ref string actualWord)
	{
	    if (Contains(word)) {
	        actualWord = word;
	        return wordExists.forwards;
	    }
	    
	    var backwardsWord = string.Empty;
	    
	    for(int i = word.Length - 1; i > -1; i--)
	    {
	    	backwardsWord = backwardsWord + word[i];
	    }
	    
	    if (Contains(backwardsWord))
	    {
	        actualWord = backwardsWord;
	        return wordExists.backwards;
	    }

	    return wordExists.notExists;
	}
	
	/// <summary>
	/// Returns null when no list exists for the word's length, but an empty string when the length
	/// exists and the word does not.
	/// </summary>
	public string GetDefinition(string word, bool entire)
	{
		var len = word.Length;
		WordsDictionary wordsDictionary;
		
		if(masterWordsLists.ContainsKey(len) && masterWordsLists.TryGetValue(len, out wordsDictionary))
		{
			if(entire)
			{
				return wordsDictionary.GetDefinition(word);
			}
			
			// Picks one CRLF-separated piece at random; an empty definition splits to nothing and
			// gives an empty string.
			var defs = wordsDictionary.GetDefinition(word).Split(new string[]{"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
			return defs.Length > 0 ? defs[random.Next(defs.Length)] : string.Empty;
		}
		
		return null;
	}
	
	/// <summary>
	/// Keeps each word twice: in words for index-based random picks and in wordList for definition
	/// lookups. The two must hold the same entries, which Add, RemoveWord and Clone preserve.
	/// </summary>
	public class WordsDictionary
	{
		System.Random random = new System.Random();
		
		List<string> words = new List<string>();
		Dictionary<string, string> wordList = new Dictionary<string, string>();
		
		int count = 0;
		
		public void Add(string s)
		{
			// Any failure, such as a null line or a repeated word, is dropped without a log.
			try
			{
				// Each line is word:definition, and only the text after the first colon and before
				// any second one is kept; for example, "cat:a pet:feline" stores "a pet". A line
				// with no colon gets an empty definition.
				string[] s2 = s.Split(new string[]{":"}, System.StringSplitOptions.RemoveEmptyEntries);
				var str = s2[0];
				var s3 = string.Empty;
				if(s2.Length > 1)
				{
					s3 = s2[1];
				}
				// wordList.Add comes first, so a repeated word throws before it lands in words
				// and the two stay alike.
				wordList.Add(str, s3);
				words.Add(str);
			}
			catch(Exception)
			{
			}
		}
		
		public bool Contains(string s)
		{
			return words.Contains(s);
		}
		
		public string GetRandomWord()
		{
			try
			{
				// On an empty dictionary Next(0) returns 0 and words[0] throws; the catch logs the
				// error and the method returns an empty string.
				int randomWordId = random.Next(wordList.Count);
				return words[randomWordId];
			}
			catch(Exception)
			{
				GuiTextDebug.Log("Error in WordLists");
			}
			
			return string.Empty;
		}
		
		public void RemoveWord(string s)
		{
			words.Remove(s);
			wordList.Remove(s);
		}
		
		public string GetDefinition(string word)
		{
			string def;
			
			if(wordList.ContainsKey(word) && wordList.TryGetValue(word, out def))
			{
				return def;
			}
			
			return string.Empty;
		}
		
		public void Info(int numLetters)
		{
			Debug.Log(words.Count + " " + numLetters + " letter words");
		}
		
		/// <summary>
		/// Builds an independent copy with its own Random, so removals from the play lists never
		/// touch the master lists.
		/// </summary>
		public WordsDictionary Clone()
		{
			var newDictionary = new WordsDictionary();
			
			foreach(var kvp in wordList)
			{
				newDictionary.wordList.Add(kvp.Key.ToString(), kvp.Value.ToString());
			}
			
			foreach(var s in words)
			{
				newDictionary.words.Add(s);
			}
			
			return newDictionary;
		}
	}
}

/// <summary>
/// What ExistsBothWays finds: the word read forwards, read backwards, or no word.
/// </summary>
public static class wordExists
{
	public const int forwards = 1;
	public const int backwards = -1;
	public const int notExists = 0;
}
