/*
 * Animates a loading ellipsis by cycling dotsText through empty, one, two and three dots, one step
 * every 0.3 s.
 */
using TMPro;
using UnityEngine;

public class DotsAnimation : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI dotsText;

    private int nbDots = 3;
    private float dotTimer;
    private float changeDotTime = 0.3f;

    private void Update()
    {
        this.dotTimer += Time.deltaTime;

        if (this.dotTimer < this.changeDotTime)
        {
            return;
        }

        // Resetting to 0 rather than subtracting drops any overshoot past 0.3 s.
        this.dotTimer = 0f;
        // The count wraps from 3 to 0; because it starts at 3, the first step after 0.3 s clears
        // the text.
        this.nbDots = this.nbDots == 3 ? 0 : this.nbDots + 1;

        switch (this.nbDots)
        {
            case 1:
                this.dotsText.text = ".";
                break;

            case 2:
                this.dotsText.text = "..";
                break;

            case 3:
                this.dotsText.text = "...";
                break;

            default:
                this.dotsText.text = string.Empty;
                break;
        }
    }
}
