/*
 * Drives one scoreboard row. Awake caches the child labels and must run before SetData or
 * SetTextColor. Ping is written on every SetData call, while the other labels are rewritten only
 * when a hash of name, deaths, kills, score and index differs from the previous call.
 */
using UnityEngine;

public class ScoreRowMono : MonoBehaviour
{
    private UILabel lblNumber;
    private UILabel lblName;
    private UILabel lblDeaths;
    private UILabel lblPlayersKilled;
    private UILabel lblZombiesKilled;
    private UILabel lblScore;
    private UILabel lblPing;
    /// <summary>
    /// Hash of the last data set. Ping is left out of it, so a change in ping alone does not
    /// rewrite the other labels.
    /// </summary>
    private int lastHash = 0;
    private Transform trans;

    protected void Awake()
    {
        trans = transform;
        lblName = trans.FindChild("Name").GetComponent<UILabel>();
        lblNumber = trans.FindChild("Number").GetComponent<UILabel>();
        lblPlayersKilled = trans.FindChild("PlayersKilled").GetComponent<UILabel>();
        lblZombiesKilled = trans.FindChild("ZombiesKilled").GetComponent<UILabel>();
        lblDeaths = trans.FindChild("Deaths").GetComponent<UILabel>();
        lblScore = trans.FindChild("Score").GetComponent<UILabel>();
        lblPing = trans.FindChild("Ping").GetComponent<UILabel>();
    }

    public void SetTextColor(Color color)
    {
        lblNumber.color = color;
        lblName.color = color;
        lblPlayersKilled.color = color;
        lblZombiesKilled.color = color;
        lblDeaths.color = color;
        lblScore.color = color;
        lblPing.color = color;
    }

    public void SetData(string name, string deaths, string pk, string zk, string score, string ping, int index)
    {
        int num2 = string.Format("{0}{1}{2}{3}{4}{5}", new object[] { name, deaths, pk, zk, score, index }).GetHashCode();
        lblPing.text = ping;
        if (lastHash != num2)
        {
            // Index is zero-based, so 0 displays as "1.".
            lblNumber.text = string.Format("{0}.", index + 1);
            lblName.text = name;
            lblDeaths.text = deaths;
            lblPlayersKilled.text = pk;
            lblZombiesKilled.text = zk;
            lblScore.text = score;
            int maxChars = 10;
            if (lblName.text.Length > maxChars)
            {
                // Each pass cuts four characters and appends three dots, a net loss of one. A
                // 14-character name gets at most 4 passes and ends at 10 characters if it never
                // fits.
                for (int i = 0; i < (lblName.text.Length - maxChars); i++)
                {
                    lblName.text = lblName.text.Substring(0, lblName.text.Length - 4) + "...";
                    // Stops once the scaled printed width plus a 50-unit margin fits within the
                    // label's line width.
                    if (((lblName.font.CalculatePrintedSize(lblName.text, true, UIFont.SymbolStyle.None).x * lblName.transform.localScale.x) + 50f) <= lblName.lineWidth)
                    {
                        break;
                    }
                }
            }
        }
        lastHash = string.Format("{0}{1}{2}{3}{4}{5}", new object[] { name, deaths, pk, zk, score, index }).GetHashCode();
    }
}
