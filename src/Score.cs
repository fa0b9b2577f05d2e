/*
 * Tracks the points for the word in play and the running total. The word's points start at 10 and
 * count down over time, and a shrinking bar and a number show them. ApplyScore starts a scoring
 * animation: the number slides left, its points are added to currentScore once, it fades out, and
 * then ResetScore restarts the count at 10. WrongLetters and BonusWord change the total directly
 * and show a fading message. Pause stops Update's work and Resume restarts it. Other code can
 * restore a saved count by setting savedTime and savedScore, which Update applies on its next
 * running frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour {

	/// <summary>
	/// Seconds of scaled time per one-point drop. With 10 starting points, the full bar covers 20
	/// scaled seconds.
	/// </summary>
	const float decay = 2f;
    public float scale = 1;
    public float elapsedTime;
    public float totalElapsedTime;
    public int score;
    GameObject number, barWhite, barRed;
    GameObject outer;
	RectTransform outerRT;
	RectTransform barRedRT;
	RectTransform barWhiteRT;
    RectTransform timePanelRT;
	RectTransform numberRT;
	float localPosX;
	bool reduce;
	float totalTime;
	Color color1 = Color.green;
	Text text;
    Text bonus;
	bool isPaused;
	Vector2 timePos;
	/// <summary>
	/// Update waits this many seconds before the first countdown starts. A saved-game restore sets
	/// it to 0.
	/// </summary>
	float initialTime = 4;
    /// <summary>
    /// -1000 means no saved state is waiting to be applied.
    /// </summary>
    public float savedTime = -1000;
	bool isMoving;
	bool hasScored;
    float numberOffset;
    public int currentScore;
    Vector2 sizeDelta;
    public int savedScore;
    bool isFadingBonus;

	void Start () {
        try
        {
            number = GameObject.Find("Number container");
            barWhite = GameObject.Find("Progress inner1");
            barRed = GameObject.Find("Progress inner2");
            outer = GameObject.Find("Progress outer");

            bonus = GameObject.Find("Bonus").GetComponent<Text>();

			outerRT = outer.GetComponent<RectTransform> ();
			barWhiteRT = barWhite.GetComponent<RectTransform> ();
			barRedRT = barRed.GetComponent<RectTransform> ();
            numberRT=GameObject.Find("Progress number").GetComponent<RectTransform>();
            timePanelRT = numberRT.GetComponent<RectTransform>();

            timePos = number.transform.localPosition;

			barRed.SetActive (false);
			text = number.GetComponentInChildren<Text> ();
			text.color = color1;
			localPosX = outerRT.localPosition.x;
			barRed.SetActive (false);
			barWhite.SetActive (true);
            sizeDelta = barWhiteRT.sizeDelta;
            totalElapsedTime = elapsedTime = 0;
            score = 10;
            reduce = false;
            // The full bar's duration, here 2 * 10 = 20 scaled seconds.
            totalTime = decay * score;
            Image image = outer.GetComponent<Image> ();
            image.color = Color.white;
			text.color = color1;
			hasScored = false;
            GameObject progressPanel = GameObject.Find("Progress Panel");
            progressPanel.SetActive(false);
        }
        catch (System.Exception)
        {
        }
		
	}

    public int GetScore
    {
        get
        {
            return currentScore;
        }
    }

    public int ApplyScore()
    {
        if(isMoving)
        {
            // A word is still animating out: bank its points, unless Update already has, and reset
            // now so the new word starts at 10.
            if (!hasScored)
            {
                // If this branch runs, ApplyScore returns a fresh 10 once ResetScore has run, not
                // the points of the word that was still animating.
                currentScore += score;                                                                              // Get movement out of the way before we get new score
            }
            ResetScore();
        }

        isMoving = true;
        return score;
    }

    public void WrongLetters(int num)
    {
        // Negated so that, for example, 3 wrong letters shows "-3" in red and takes 3 from the
        // total.
        num = -num;
        SetBonus(num, true);
        currentScore += num;
    }

    public void BonusWord()
    {
        int score = 50;
        SetBonus(score, false);
        currentScore += score;
    }

    void SetBonus(int score, bool red)
    {
        bonus.color = red?Color.red:color1;
        // Positive amounts get the bonus-word caption. Zero or negative amounts show only the
        // number.
        if(score>0)
        {
            bonus.text = "Bonus word\n+" + score;
        }
        else
        {
            bonus.text = score.ToString();
        }
        // The colours set above are fully opaque, so each call restarts the bonus text's fade from
        // full.
        isFadingBonus = true;
    }
    public void ResetScore()
    {
        isMoving=false;
        barWhiteRT.sizeDelta=sizeDelta;
        Vector2 p = barWhiteRT.localPosition;
        p.x = localPosX;
        barWhiteRT.localPosition = p;
        // Starting both timers at -1 gives the new word one extra scaled second at 10 points: the
        // first drop comes after 3 scaled seconds, and the bar stays full until totalElapsedTime
        // turns positive.
        elapsedTime = totalElapsedTime = -1;
        score = 10;
        text.text = score.ToString();
        scale = 1;
        numberOffset = 0;
        number.transform.localPosition=timePos;
        hasScored = false;
		Image image = outer.GetComponent<Image> ();
		image.color = color1;
		text.color = color1;
		reduce = false;
	}

	public void Pause()
	{
		isPaused = true;
	}

	public void Resume()
	{
		isPaused = false;
	}

		
	
	// Update is called once per frame
	void Update () {
        if (isPaused)
        {
            return;
        }
        // If restored from saved game
        if (savedTime != -1000)
        {
            totalElapsedTime = savedTime;
            score = savedScore;
            reduce = score <= 0;
            initialTime = 0;
            text.text = score.ToString();
            savedTime = -1000;
        }
        if(isFadingBonus)
        {
            Color c = bonus.color;
            // The bonus text fades at 0.5 alpha per second, so it lasts 2 seconds.
            c.a -= Time.deltaTime * 0.5f;
            if(c.a < 0)
            {
                c.a = 0;
                isFadingBonus = false;
            }
            bonus.color = c;
        }
		if (initialTime > 0) {
			initialTime -= Time.deltaTime;
			return;
		}
        
		if (!isMoving) {                                                                                    // Counting down
            elapsedTime += Time.deltaTime * scale;

            // Each drop slows the clock by 0.1: 10 to 9 runs at scale 1, 9 to 8 at 0.9, down to 1
            // to 0 at 0.1, which takes 20 real seconds. At 0 the clock is fixed at 0.2, so each
            // further drop takes 10 seconds.
            if (elapsedTime >= decay)
            {
                timePos = number.transform.localPosition;
                elapsedTime = 0;
                score--;
                text.text = score.ToString();
                if (!reduce)
                {
                    scale -= 0.1f;
                }
                if (score == 0)
                {
                    reduce = true;
                    scale = 0.2f;
                }
                // Once the word's points go negative, the bar outline and number turn red.
                if (score < 0)
                {
                    Image image = outer.GetComponent<Image>();
                    Color color = Color.red;
                    image.color = color;
                    text.color = color;
                }
            }
            totalElapsedTime += Time.deltaTime * scale;
			if (!reduce) {
				float x = outerRT.sizeDelta.x;
				Vector2 p = sizeDelta;
				// The bar shrinks in proportion to scaled time used. For an outer width of 200 and
				// p2 = 0.25, the width becomes 150 and the bar's x moves by -25, half the width
				// lost.
				float p2 = totalElapsedTime / totalTime;
				if (p2 >= 0) {

					float np = x * (1 - p2);
					p.x = np;

					barWhiteRT.sizeDelta = p;
					p = barWhiteRT.localPosition;
					p.x = localPosX;
					p.x += (np - x) / 2;
					barWhiteRT.localPosition = p;
				}
			}
		}
        
		if (isMoving) {
            Vector2 lpos = number.transform.localPosition;

            // The number slides left at 20 units per second. After 10 units, about half a second,
            // its points are banked once and its alpha falls by 2 per second, so ResetScore runs
            // about half a second later.
            float offset = Time.deltaTime * 20;

			lpos.x -= offset;
			number.transform.localPosition=lpos;
            numberOffset += offset;
            if (numberOffset > 10)
            {
                if (!hasScored)
                {
                    currentScore += score;
                    hasScored = true;
                }
                Color color = text.color;
                color.a -= Time.deltaTime * 2;
                text.color = color;
                if(color.a <0)
                {
                    ResetScore();
                }
            }
		}
	}

}
