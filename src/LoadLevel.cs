/*
 * Drives a menu scene in which two background panels scroll down in a loop. The level buttons
 * start a music fade, store the difficulty and fade in a full-screen overlay before loading the
 * Game scene. Start looks scene objects up by name, so each named object must exist.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadLevel : MonoBehaviour
{
	AudioSource buttonClick;
	GameObject fadeOverlay;

	RectTransform rt1, rt2;

	void Start()
	{
		fadeOverlay = GameObject.Find("FadeImage");
		buttonClick = GameObject.Find("Sound_click").GetComponent<AudioSource>();
		rt1 = GameObject.Find("Panel (1)").GetComponent<RectTransform>();
		rt2 = GameObject.Find("Panel (2)").GetComponent<RectTransform>();

		// Places the second panel one panel height above the first, less 2 units, so the two
		// panels overlap by 2.
		Vector2 pos = rt2.localPosition;
		pos.y = rt2.rect.height - 2;
		rt2.localPosition = pos;
	}
	
	void Update()
	{
		float bgMoveSpeed = 6f;
		Vector3 delta1 = rt1.localPosition;
		delta1.y -= Time.deltaTime * bgMoveSpeed;
		bool y = false;
		// Once the first panel has moved a full height down, both reset together, keeping the
		// 2-unit overlap.
		if (delta1.y < -rt1.rect.height)
		{
			y = true;
		}
		if (y)
		{
			delta1.y = 0;
		}
		rt1.localPosition = delta1;

		delta1 = rt2.localPosition;
		delta1.y -= Time.deltaTime * bgMoveSpeed;
		if (y)
		{
			delta1.y = (rt2.rect.height - 2);
		}
		rt2.localPosition = delta1;

		if (isFading)
		{
			Image img = fadeOverlay.GetComponent<Image>();
			RectTransform rt = img.GetComponent<RectTransform>();
			// Stretched to the screen size each frame.
			rt.sizeDelta = new Vector2(Screen.width, Screen.height);
			Color c = img.color;
			float alpha = c.a;
			// Alpha rises by 1 per second. At 1, the music is paused and the Game scene loads.
			alpha += Time.deltaTime;
			if (alpha > 1)
			{
				alpha = 1;
				isFading = false;
				GameManager.PauseMusic();
				Application.LoadLevel("Game");
			}
			c.a = alpha;
			fadeOverlay.GetComponent<Image>().color = c;
		}
	}

	bool isFading;

	/// <summary>
	/// The four level buttons differ only in the difficulty they store, 0 to 3.
	/// </summary>
	public void LoadLevel1()
	{
		GameManager.FadeMusicOut();
		buttonClick.Play();
        GameManager.currentDifficulty = 0;
		isFading = true;
	}

	public void LoadLevel2()
	{
		GameManager.FadeMusicOut();
		buttonClick.Play();
        GameManager.currentDifficulty = 1;
		isFading = true;
	}

	public void LoadLevel3()
	{
		GameManager.FadeMusicOut();
		buttonClick.Play();
        GameManager.currentDifficulty = 2;
		isFading = true;
	}

    public void LoadLevel4()
    {
        GameManager.FadeMusicOut();
        buttonClick.Play();
        GameManager.currentDifficulty = 3;
        isFading = true;
    }

	public void LoadMainMenu()
	{
		buttonClick.Play();
		GameManager.canFadeMusicIn = false;
		StartCoroutine(StartLoadMainMenu());
	}

	IEnumerator StartLoadMainMenu()
	{
		// The half-second wait lets the click play before the scene changes.
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel("MainMenu");
	}
}
