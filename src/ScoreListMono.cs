/*
 * Keeps one row object per player under this transform. UpdatePlayerRows destroys surplus
 * children, instantiates missing rows from the PlayerScoreRow prefab, and fills each row with one
 * player's stats in list order. It then highlights the local player's row and asks the UIGrid to
 * reposition. RowList mirrors the children by index, and ClearRows empties both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScoreListMono : MonoBehaviour
{
    public GameObject PlayerScoreRow;
    private UIGrid playerList;
    private Transform cachedTransform;
    private List<ScoreRowMono> RowList;

    protected void Awake()
    {
        this.cachedTransform = base.transform;
        this.playerList = base.GetComponent<UIGrid>();
        this.RowList = new List<ScoreRowMono>();
    }

    public void UpdatePlayerRows(List<EntityPlayer> playerList)
    {
        int num;
        if (playerList.Count < this.cachedTransform.childCount)
        {
            // Works from the highest index down so that RemoveAt indices stay valid. For example,
            // 5 children and 3 players destroys children 4 and 3.
            for (num = this.cachedTransform.childCount - 1; num > (playerList.Count - 1); num--)
            {
                UnityEngine.Object.Destroy(this.cachedTransform.GetChild(num).gameObject);
                // Unity defers Destroy, so childCount can still count rows removed earlier in the
                // same frame; this guard skips RowList entries already gone.
                if (num < this.RowList.Count)
                {
                    this.RowList.RemoveAt(num);
                }
            }
        }
        // Starting at the current child count creates only the missing rows; for example, 2
        // children and 5 players creates rows 2, 3 and 4.
        for (num = this.cachedTransform.childCount; num < playerList.Count; num++)
        {
            GameObject obj2 = (GameObject) UnityEngine.Object.Instantiate(this.PlayerScoreRow);
            Transform transform = obj2.transform;
            transform.parent = this.cachedTransform;
            // Reparenting keeps world scale, so local scale is reset to keep the row at prefab
            // size in the grid.
            transform.localScale = Vector3.one;
            this.RowList.Add(obj2.GetComponent<ScoreRowMono>());
        }
        for (num = 0; num < playerList.Count; num++)
        {
            this.RowList[num].SetData(playerList[num].EntityName, playerList[num].Died.ToString(), playerList[num].KilledPlayers.ToString(), playerList[num].KilledZombies.ToString(), playerList[num].Score.ToString(), playerList[num].pingToServer.ToString(), num);
            // The local player is matched by display name against the PlayerName pref, so every
            // player with that name is highlighted.
            if (playerList[num].EntityName == GamePrefs.GetString(EnumGamePrefs.PlayerName))
            {
                this.RowList[num].SetTextColor(new Color(1f, 1f, 0.6f, 1f));
            }
            else
            {
                this.RowList[num].SetTextColor(Color.white);
            }
        }
        this.playerList.Reposition();
    }

    public void ClearRows()
    {
        // Deferred Destroy leaves childCount unchanged during this loop, so every child is
        // visited.
        for (int i = 0; i < this.cachedTransform.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.cachedTransform.GetChild(i).gameObject);
        }
        this.RowList.Clear();
        this.playerList.Reposition();
    }
}
