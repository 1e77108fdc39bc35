/*
 * Writes the current and best scores into their text fields, skipping whichever field is
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreInfo : MonoBehaviour {

    public Text scoreText;
    public Text bestScoreText;

    public void SetScore(int score)
    {
        if (scoreText != null)
        {
            scoreText.text = score.ToString();
        }
    }

    public void SetBestScore(int bestScore)
    {
        if (bestScoreText != null)
        {
            bestScoreText.text = bestScore.ToString();
        }
    }
}
