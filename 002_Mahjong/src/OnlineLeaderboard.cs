/*
 * Displays an online leaderboard built from the top entries, a list of nearby scores and the
 * current player. Show turns these into one sequence in which null marks a gap; each entry clones
 * the first item in listItems, and each gap clones the first selector. Hide deactivates every item
 * and selector in the lists, clones included, and Awake requires both lists to hold a prototype.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnlineLeaderboard : MonoBehaviour
{
	public List<OnlineLeaderboardItem> listItems;
	public List<GameObject> listSelectors;

	public Text titleRank;
	public Text titleName;
	public Text titleScore;
	public Text titleCount;

    private OnlineLeaderboardItem prototypeItem;
	private GameObject prototypeSelector;

	public bool IsShow 
	{ 
		get { return gameObject.activeSelf; } 
		set { gameObject.SetActive(value); }
	}


	public void Show(OnlinePlayerData[] top, OnlinePlayerData[] scores, OnlinePlayerData player)
	{
		IsShow = true;
		OnlinePlayerData[] scoreList = CreateScoreList(top, scores, player);
		for (int i = 0; i < scoreList.Length; ++i)
		{
			if (scoreList[i] == null)
			{
                CreateSelector();
            }
            else
            {
				OnlineLeaderboardItem item = CreateItem();
                item.Show(scoreList[i]);
                // Rows are matched to the player by rank, so the row with the player's rank is
                // highlighted.
                item.IsPlayer = (scoreList[i].rank == player.rank);
            }
		}
	}

    public void Hide()
	{
		foreach(OnlineLeaderboardItem item in listItems)
		{
			item.Hide();
		}
		foreach(GameObject selector in listSelectors)
		{
			selector.SetActive(false);
		}
		IsShow = false;
	}


    private void Awake()
    {
        if (listItems.Count == 0 || listSelectors.Count == 0)
        {
			throw new Exception("List is not initialized");
        }
		prototypeItem = listItems[0];
		prototypeSelector = listSelectors[0];
    }

	void Start ()
	{
		titleRank.text = TextManager.GetString("rankPlayer");
		titleName.text = TextManager.GetString("playerName");
		titleScore.text = TextManager.GetString("onlineScore");
		titleCount.text = TextManager.GetString("countGames");
    }

    /// <summary>
    /// Builds the rows to show. A player with a rank number below 7 gets the top entries, then
    /// score entries ranked 4 or higher until the list holds six, then one gap. Any other player
    /// gets the top entries, a gap, up to three score entries starting one before the player's
    /// position, and a closing gap.
    /// </summary>
    private OnlinePlayerData[] CreateScoreList(OnlinePlayerData[] top, OnlinePlayerData[] score, OnlinePlayerData player)
	{
		List<OnlinePlayerData> listResult = new List<OnlinePlayerData>(10);
		listResult.AddRange(top);

		if(player.rank < 7)
		{
			for(int i = 0; i < score.Length; ++i)
			{
                if (score[i].rank < 4) continue;
				listResult.Add(score[i]);
				// The top entries count toward this limit; with three of them, at most three score
				// entries follow.
				if(listResult.Count  == 6)
				{
					break;
				}
			}
			listResult.Add(null);
		}
		else
		{
			listResult.Add(null);

			// For a player at index 5, entries 4, 5 and 6 are shown. When the player is first, or
			// is not found (-1 becomes -2), the start is clamped to 0.
			int startIndex = GetIndex(score, player) - 1;
			if(startIndex < 0 ) startIndex = 0;
			for(int i = 0; ((startIndex + i) < score.Length) && (i < 3); ++i)
			{
				listResult.Add(score[startIndex + i]);
			}
            listResult.Add(null);
        }
		
		return listResult.ToArray();
	}

	private OnlineLeaderboardItem CreateItem()
	{
		OnlineLeaderboardItem item = Instantiate(prototypeItem);
		item.transform.SetParent(prototypeItem.transform.parent);
		item.transform.localScale = prototypeItem.transform.localScale;
		listItems.Add(item);

		return item;
	}

	private void CreateSelector()
	{
		GameObject selector = Instantiate(prototypeSelector);
		selector.transform.SetParent(prototypeSelector.transform.parent);
		selector.transform.localScale = prototypeSelector.transform.localScale;
		selector.SetActive(true);
		listSelectors.Add(selector);
	}

	private int GetIndex(OnlinePlayerData[] scores, OnlinePlayerData player)
	{
		for(int i = 0; i < scores.Length; ++i)
		{
			if(scores[i].rank == player.rank)
			{
				return i;
			}
		}
		return -1;
	}
}
