/*
 * Rolls the prize for finishing a level from the RewardItem of the level's map, using the star
 * count as the row of every range. The constructor picks one totem type and one booster type at
 * random among those allowed for that star count, draws their amounts and the coins, and for a
 * three-star win adds a present that depends on whether the level id is even.
 * GamePlayData.GameOver reads the resulting names and counts.
 */
using System;
using System.Collections.Generic;

namespace Mahjong.Model
{
	public class RewardData
	{
		public readonly int StarCount;
		public readonly int CountCoins;
		public readonly string ThingPresent;
		public readonly string TilePresent;

		private int countTotem;
		private int countBooster;
		private string totemName = string.Empty;
		private string boosterName = string.Empty;
		private System.Random random;

		public RewardData(GameLevel level, int stars, bool winStar)
		{
			random = Utils.RandomValue;
			StarCount = stars;
			// Model.Reward must already be loaded; the level's IdMap selects the table.
			RewardItem item = Model.Reward[level.IdMap];

            SelectTotem(item, stars); // totems
            SelectBooster(item, stars); // boosters

			// Random.Next excludes the upper bound, so a range 10-20 yields 10 to 19, and equal
			// bounds yield exactly that value.
			CountCoins = random.Next(item.coins[stars, 0], item.coins[stars, 1]); // coins;
			ThingPresent = string.Empty;
			TilePresent = string.Empty;

			// Only a three-star win gives a present; even level ids get a thing, odd ones a tile.
			if (winStar && stars == 3)
			{
				if (level.Id % 2 == 0)
				{
					// String concatenation, not addition: IdMap 2 and Id 4 give "2" + "3" = "23".
					ThingPresent = level.IdMap + (level.Id / 2 + 1).ToString();
				}
				else
				{
					TilePresent = "tile";
				}

				// The level's present counter is raised as part of building the reward.
				level.CountPresent++;
			}
		}

		public int CountLifes
		{
			get; set;
		}

		public int CountXP
		{
			get; set;
		}

		public int CountTotem
		{
			get
			{
				return countTotem;
			}
		}

		public int CountBooster
		{
			get
			{
				return countBooster;
			}
		}

		public string TotemName
		{
			get
			{
				return totemName;
			}
		}

		public string BoosterName
		{
			get
			{
				return boosterName;
			}
		}

        void SelectBooster(RewardItem reward, int stars)
        {
            List<int> boosterIds = new List<int>(4);
            List<int[,]> ranges = new List<int[,]>(4);

            // A type is a candidate only if its upper bound for this star count is above zero.
            if (reward.goldTiles[stars, 1] > 0)
            {
                boosterIds.Add(Model.Boosters.GetBooster(BoosterType.TileGold).id);
                ranges.Add(reward.goldTiles);
            }

            if (reward.timeTiles[stars, 1] > 0)
            {
                boosterIds.Add(Model.Boosters.GetBooster(BoosterType.TileTime).id);
                ranges.Add(reward.timeTiles);
            }

            if (reward.factorScore[stars, 1] > 0)
            {
                boosterIds.Add(Model.Boosters.GetBooster(BoosterType.FactorScore).id);
                ranges.Add(reward.factorScore);
            }

            if (reward.factorXP[stars, 1] > 0)
            {
                boosterIds.Add(Model.Boosters.GetBooster(BoosterType.FactorXP).id);
                ranges.Add(reward.factorXP);
            }

            // With no candidate, boosterName stays empty and countBooster stays zero.
            if (boosterIds.Count > 0)
            {
                // One index picks both the id and its range, since both lists are filled in the
                // same order.
                int i = random.Next() % boosterIds.Count;

                boosterName = Model.Boosters.GetBooster(boosterIds[i]).codeName;
                countBooster = random.Next(ranges[i][stars, 0], ranges[i][stars, 1]);
            }
        }

        void SelectTotem(RewardItem reward, int stars)
        {
            List<int> totemIds = new List<int>(4);
            List<int[,]> ranges = new List<int[,]>(4);

            if (reward.auto[stars, 1] > 0)
            {
                totemIds.Add(Model.Totems.GetTotem(TotemType.Autorun).id);
                ranges.Add(reward.auto);
            }

            if (reward.scramble[stars, 1] > 0)
            {
                totemIds.Add(Model.Totems.GetTotem(TotemType.Scramble).id);
                ranges.Add(reward.scramble);
            }

            if (reward.hint[stars, 1] > 0)
            {
                totemIds.Add(Model.Totems.GetTotem(TotemType.Hint).id);
                ranges.Add(reward.hint);
            }

            if (reward.undo[stars, 1] > 0)
            {
                totemIds.Add(Model.Totems.GetTotem(TotemType.Undo).id);
                ranges.Add(reward.undo);
            }

            // Same pattern as SelectBooster: with no candidate the name stays empty and the count
            // zero.
            if (totemIds.Count > 0)
            {
                int i = random.Next() % totemIds.Count;

                totemName = Model.Totems.GetTotem(totemIds[i]).codeName;
                countTotem = random.Next(ranges[i][stars, 0], ranges[i][stars, 1]);
            }
        }

        bool Chance(int percent)
		{
			if (percent >= 100)
				return true;

			if (percent <= 0)
				return false;

			// Values 1 to 99 fall through to Next() % 100 compared below percent, so 20 is true
			// about one time in five.
			return random.Next() % 100 < percent;
		}

		bool IsPrize(int stars, bool winStar)
		{
			// Only a star-winning game can be a prize; the chance rises with stars and three stars
			// always qualify.
			if (winStar)
			{
				switch (stars)
				{
					case 1: return Chance(20);
					case 2: return Chance(40);
					case 3: return true;
					default: return false;
				}
			}

			return false;
		}

		int GetRandom(int stars, int prizeStar1, int prizeStar2, int prizeStar3)
		{
			if (stars == 1)
			{
				// The upper bound is exclusive, so the result runs from 1 to prizeStar1 - 1; stars
				// outside 1 to 3 return 0.
				return random.Next(1, prizeStar1);
			}
			else if (stars == 2)
			{
				return random.Next(1, prizeStar2);
			}
			else if (stars == 3)
			{
				return random.Next(1, prizeStar3);
			}

			return 0;
		}

		bool GetBool(int percent)
		{
			// Next(0, 100) gives 0 to 99, compared with <= against percent.
			return random.Next(0, 100) <= percent;
		}
	}
}
