/*
 * Shows one live scoreboard row: a contestant's name and position, and a separate sprite for the
 * player.
 */
using UnityEngine;
using UnityEngine.UI;

public class RealtimeScoreboardElement : MonoBehaviour
{
    [SerializeField]
    private Text contestantPosition;
    [SerializeField]
    private Text contestantName;
    [SerializeField]
    private Image image;
    [SerializeField]
    private Sprite defaultSprite;
    [SerializeField]
    private Sprite playerSprite;

    public void SetContestant(string contestantName, bool isPlayer)
    {
        this.contestantName.text = contestantName;

        // The early return keeps the player sprite from being overwritten by the default.
        if(isPlayer)
        {
            image.sprite = playerSprite;
            return;
        }

        image.sprite = defaultSprite;
    }

    public void SetPosition(int position)
    {
        contestantPosition.text = position.ToString();
    }

    public void InvertImage()
    {
        // Sets the scale outright rather than negating it, so repeated calls keep the image
        // flipped.
        image.transform.localScale = new Vector3(1, -1, 1);
    }
}
