/*
 * Shows the new-record popup. SetBestInfo loads the character sprite and, when logged in to
 * Facebook, swaps in the profile picture. It then reads the before and after rank and score from a
 * JSON item and shows the before values. After half a second StartAni switches on the count-up in
 * Update, which moves both numbers to their after values over one second and then reveals the OK
 * button. OnClickOk destroys the popup and its overlay.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class NewRecord : MonoBehaviour {

    public Image character;
    public Text rankText;
    public Text scoreText;

    public GameObject rankArrow;
    public GameObject scoreArrow;

    public GameObject okButton;

    /// <summary>
    /// Set from code rather than the Inspector and may be null, which OnClickOk checks.
    /// </summary>
    [HideInInspector]
    public GameObject overlay;

    private int prevRank;
    private int prevScore;

    private int afterRank;
    private int afterScore;

    private bool isRankAni = false;
    private float playTime;

    public void SetBestInfo(JsonData item)
    {
        SfxControl.Play("newrecord");

        StringBuilder player = new StringBuilder();
        player.AppendFormat("dog{0}_front_suit", DataControl.SelectCharacter);
        character.sprite = Factory.CreateSprite("Game/" + player.ToString());

        if (FacebookControl.IsLoggedIn())
        {
            StartCoroutine(GetPicture());
        }

        this.prevRank = System.Convert.ToInt32(item["BEFORE_RANK"].ToString());
        this.prevScore = System.Convert.ToInt32(item["BEFORE_SCORE"].ToString());
        this.afterRank = System.Convert.ToInt32(item["AFTER_RANK"].ToString());
        this.afterScore = System.Convert.ToInt32(item["AFTER_SCORE"].ToString());
        
        rankText.text = prevRank.ToString();
        scoreText.text = prevScore.ToString();

        // A smaller rank number is better, so the arrow shows only when the rank improved.
        if (prevRank > afterRank)
        {
            rankArrow.SetActive(true);
        }
        else
        {
            rankArrow.SetActive(false);
        }

        scoreArrow.SetActive(true);

        StartCoroutine(StartAni());
    }

    IEnumerator StartAni()
    {
        yield return new WaitForSeconds(0.5f);

        isRankAni = true;

        if (prevRank != afterRank)
        {
            rankText.color = Color.green;
        }

        if(prevScore != afterScore)
        {
            scoreText.color = Color.green;
        }
    }

    IEnumerator GetPicture()
    {
        string fbId = FacebookControl.GetUserId();
        
        // Polls up to 100 times 0.2 s apart, about 20 seconds, and stops at the first picture
        // returned.
        for (int i = 0; i < 100; i++)
        {
            Sprite spr = FacebookControl.GetPiture(fbId);
            if (spr)
            {
                character.sprite = spr;
                break;
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    void Update()
    {
        if (!isRankAni)
        {
            return;
        }

        playTime += Time.deltaTime;

        // Linear over the first second: prevScore 100 and afterScore 150 at 0.5 s show 100 -
        // (int)(-25) = 125.
        if (playTime <= 1f)
        {
            rankText.text = (prevRank - (int)((prevRank - afterRank) * playTime)).ToString();
            scoreText.text = (prevScore - (int)((prevScore - afterScore) * playTime)).ToString();
        }
        else 
        {
            rankText.text = afterRank.ToString();
            scoreText.text = afterScore.ToString();
            isRankAni = false;

            // The OK button appears only once the final values are shown.
            okButton.SetActive(true);
        }
    }

    public void OnClickOk()
    {
        if (overlay != null)
        {
            Destroy(overlay);
        }
        Destroy(this.gameObject);
    }
}
