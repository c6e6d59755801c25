/*
 * Shows queued log messages, each a string with an optional icon, one at a time in a label
 * centered at the top of the screen, with a score label to its right. addToLog stores messages in
 * free slots and starts the display timer only when none is running. OnGUI counts that timer down
 * and calls dispatchQ when it expires, which shifts the queue, shortens display times when many
 * messages wait and folds repeats of the new head into a count. Start must run first, since it
 * creates the arrays and contents.
 */
using UnityEngine;
using System;

public class levelLog : MonoBehaviour
{	
	private GUIContent currContent;
	private GUIContent scoreContent;
	
	private float currFadeTime;
	private float extraQuickFadeTime = 3f;
	private float normalFadeTime = 10f;
	private float quickFadeTime = 5f;
	
	private float currScoreFadeTime = -1f;
	
	/// <summary>
	/// Set two seconds longer than the message timer, so the label stays up, showing the emptied
	/// head, about two seconds after the last message expires.
	/// </summary>
	private float currLogFadeTime;
	
	private int maxQLines = 8;
	public string[] qLinesStr;
	private Texture[] qLinesTex;
	
	public int qNumbers; //to aggregate same records ex. "new ship activated | 3x"
	private Rect logRect;
	private Rect scoreRect;
	
	private float scrnWidth;
	private float scrnHeight;
	private Camera cam;
	
	private GUISkin mySkin;
	
	public bool isVisible;
	public levelAi lAi;
	
	void Start()
	{
		mySkin = GameObject.Find("AI").GetComponent<bodyControl>().mySkin;
		
		lAi = GameObject.Find("AI").GetComponent<levelAi>();
		
		cam = Camera.mainCamera;
		scrnWidth = cam.GetScreenWidth();
		scrnHeight = cam.GetScreenHeight();
		// On a 1000 px wide screen the log is 430 px wide at x = 285, and the score label starts
		// at x = 715.
		logRect = new Rect(0, 0, 0.43f * scrnWidth, 0.1f * scrnHeight);
		logRect.x = 0.5f * scrnWidth - 0.5f * (logRect.width);
		
		scoreRect = new Rect(0, 0, 0.14f * scrnWidth, 0.1f * scrnHeight);
		scoreRect.x = logRect.x + logRect.width;
		
		currContent = new GUIContent();
		scoreContent = new GUIContent();
		
		scoreContent.image = (Texture) Resources.Load("icon_researchup", typeof(Texture));
		
		currFadeTime = -1;
		currLogFadeTime = -1;
		
		qLinesStr = new string[maxQLines];
		qLinesTex = new Texture[maxQLines];
		
		// A slot is free only when its string is empty and its texture null, and the searches
		// below test both.
		for (int i = 0; i < maxQLines; i++) {
			qLinesStr[i] = String.Empty;
			qLinesTex[i] = null;
		}
	}
	
	public void showScore()
	{
		scoreContent.text = lAi.getFinalScore(true);
		currScoreFadeTime = normalFadeTime;
	}
	
	void OnGUI()
	{
		if (currLogFadeTime > 0) {
			GUI.skin = mySkin;
			currLogFadeTime -= Time.deltaTime;
			if (currFadeTime > 0) {
				currFadeTime -= Time.deltaTime;
				if (currFadeTime < 0) {
					dispatchQ();	
				}
			}
			GUI.Label(logRect, currContent, "log_label" );
		}
		if (currScoreFadeTime > 0) {
			GUI.skin = mySkin;
			currScoreFadeTime -= Time.deltaTime;
			GUI.Label(scoreRect, scoreContent, "score_label" );
		}
	}

	public void clearAllLog()
	{
		for (int i = 0; i < maxQLines; i++) {
			qLinesStr[i] = String.Empty;
			qLinesTex[i] = null;
		}		
		qNumbers = 1;
		
		currFadeTime = -1;
	}
	
	public void addToLog(string str, Texture tex, bool immediately = false)
	{
		bool success = false;
		
		// A copy of the current head is not stored again; it raises the repeat count and makes the
		// timer negative, so the block below redraws the head with the new count.
		if (String.Compare(qLinesStr[0],str) == 0) {
			success = true;
			currFadeTime = -1;
			qNumbers++;
		}
		
		// When all eight slots are taken the message is dropped and success stays false.
		if (!immediately) {
			for (int i = 0; !success && i < maxQLines; i++) {
				if (qLinesStr[i].Length == 0 && qLinesTex[i] == null) {
					qLinesStr[i] = str;
					qLinesTex[i] = tex;
					success = true;
					break;
				}
			}
		} else {
			// Moves the current head into the first free slot and puts the new message at the
			// head; with no free slot nothing changes.
			int firstEmptySpot = -1;
			for (int i = 0; i < maxQLines; i++) {
				if (qLinesStr[i].Length == 0 && qLinesTex[i] == null) {
					firstEmptySpot = i;
					break;
				}
			}
			if (firstEmptySpot > -1) {
				qLinesStr[firstEmptySpot] = qLinesStr[0];
				qLinesTex[firstEmptySpot] = qLinesTex[0];
				qLinesStr[0] = str;
				qLinesTex[0] = tex;	
				success = true;
				currFadeTime = -1;
			}
		}
		
		// While a message is still being timed, a newly stored one waits until dispatchQ reaches
		// it.
		if (success && currFadeTime < 0) {
			currFadeTime = normalFadeTime;
			currLogFadeTime = currFadeTime + 2;
			if (qNumbers > 1) {
				currContent.text = qLinesStr[0] + " | " + qNumbers.ToString () + "x";
			} else {
				currContent.text = qLinesStr[0];	
			}
			currContent.image = qLinesTex[0];
		}
	}
	
	/// <summary>
	/// Stores the string without a texture, with no head comparison and no change to the repeat
	/// count.
	/// </summary>
	public void addToLog(string str)
	{
		bool success = false;
		
		for (int i = 0; i < maxQLines; i++) {
			if (qLinesStr[i].Length == 0 && qLinesTex[i] == null) {
				qLinesStr[i] = str;
				success = true;
				break;
			}
		}
		if (success && currFadeTime < 0) {
			currFadeTime = normalFadeTime;
			currLogFadeTime = currFadeTime + 2;
			currContent.text = qLinesStr[0];
			currContent.image = qLinesTex[0];
		}
	}
	
	private void dispatchQ()
	{
		int tracker = 0;
		int trackerTex = 0;
		
		int i;
		
		// Counts the entries behind the old head while shifting every slot down by one, which
		// drops the old head and frees the last slot.
		for (i = 1; i < maxQLines; i++) {
			if (qLinesStr[i].Length > 0) {
				tracker++;	
			}
			if (qLinesTex[i] != null) {
				trackerTex++;
			}
			qLinesStr[i-1] = qLinesStr[i];
			qLinesTex[i-1] = qLinesTex[i];
		}
		
		qLinesStr[i-1] = String.Empty;
		qLinesTex[i-1] = null;
		
		currContent.text = qLinesStr[0];
		currContent.image = qLinesTex[0];
		
		// With nothing left the timer stays negative, so dispatchQ is not called again until an
		// add restarts it.
		if (tracker > 0 || trackerTex > 0) {
			// Example: with A, B, B, C queued, A is dropped and three entries remain, so B is
			// shown for 5 seconds. Five or more would give 3 seconds.
			if (tracker > maxQLines / 2 || trackerTex > maxQLines / 2) {
				currFadeTime = extraQuickFadeTime;	
			} else if (tracker > 2 ||  trackerTex > 2) {
				currFadeTime = quickFadeTime;
			} else {
				currFadeTime = normalFadeTime;
			}
			currLogFadeTime = currFadeTime + 2;
		}
		
		bool foundSimilar = false;
		int foundSameNumb = 0;
		// Later copies of the new head are erased and counted, so in that example B shows as "B |
		// 2x". The freed slots can be refilled by addToLog.
		if (qLinesStr[0].Length > 0) {
			for (i = 1; i < maxQLines; i++) {
				if (String.Compare(qLinesStr[0], qLinesStr[i]) == 0) {
					foundSameNumb++;
					foundSimilar = true;
					qLinesStr[i] = String.Empty;
					qLinesTex[i] = null;
				}
			}
		}
		
		if (foundSimilar) {
			qNumbers = foundSameNumb + 1;
		} else {
			qNumbers = 1;	
		}
		
		if (qNumbers > 1) {
			currContent.text = qLinesStr[0] + " | " + qNumbers.ToString() + "x";
		}
	}
}
