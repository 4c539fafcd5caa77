/*
 * Fills a three-slot highscore list with avatars, names and scores. SetData copies entries from a
 * JSON "top" array and loads each avatar image asynchronously. Set builds a list for one level:
 * the player takes the slot that matches the stars earned, and the other slots show preset names
 * with the score thresholds for one, two and three stars. The preset picks for each level are
 * stored in PlayerPrefs, so they stay the same between sessions.
 */
using UnityEngine;
using UnityEngine.UI;
using Mahjong.Model;

public class WorldHighscoreAvatar : MonoBehaviour 
{
    public Image[] imageAvatars;
    public Text[] meshNames;
    public Text[] meshTimes;
    public AssetsLoader assetsLoader;
	
	private System.Random random;
	
	private string[] names = { "Mr Sponge", "Mr Cat", "Mr Red", "Mr Raccoon", "Mr Smile", "Mr Toad", "Mr Tiger", "Mr Nose", "Mr Hamster", "Mr Rage" };

	public void Reset() {
	
	}
	
	public void SetData(LitJson.JsonData data)
	{
		// Stops at whichever is shorter, the JSON list or the slot arrays.
		for (int i = 0; i < data["top"].Count && i < imageAvatars.Length; i++)
		{
			LitJson.JsonData element = data["top"][i];
			
			string avatar = (string)element["avatar"];
			string name = (string)element["username"];
			int score = (int)element["score"];
			
			// Held in a local so the callback writes to this slot even if it completes after the
			// loop has moved on.
			Image image = imageAvatars[i];
			
			AvatarLoader.GetAvatar(avatar, 
			(Texture2D t) => { 
				image.sprite = AvatarLoader.CreateSprite(t); 
			});
			
			meshNames[i].text = name;
			meshTimes[i].text = score.ToString();
		}
	}
	
	void Start()
	{
		random = new System.Random();
	}
    public void Set(GameLevel level)
    {
        int[] randoms = GetRandoms(level.Number);
		int userStars = level.GetCountStar(level.Score);
		
		// For example, earning two stars puts the player in slot 1, while slots 0 and 2 show the
		// thresholds for one and three stars. With zero stars, the player is not shown at all.
		for (int i = 0; i < 3; i++)	
		{
			if (userStars == i + 1)
			{
				// A fixed avatar is shown first and is replaced when the social avatar finishes
				// loading.
				imageAvatars[i].sprite = assetsLoader.GetAvatar(99);
				
				if (Mahjong.Settings.Social.Avatar.Length > 0) {
					// Copies the loop counter so the callback keeps this slot's index.
					int indexF = i;
					AvatarLoader.GetAvatar(Mahjong.Settings.Social.Avatar, 
					(Texture2D t) => { 
						imageAvatars[indexF].sprite = AvatarLoader.CreateSprite(t); 
					});
				}
				
				string name = Mahjong.Settings.Social.FirstName;
                meshNames[i].text = name.Length > 0 ?  name : "You";
                // Trim removes any spaces the grouping pattern leaves at the edges.
                meshTimes[i].text = level.Score.ToString("### ### ##0").Trim();
			}
			else
			{
				imageAvatars[i].sprite = assetsLoader.GetAvatar(randoms[i]);
				meshNames[i].text = names[randoms[i]];
				meshTimes[i].text = level.MinScoreForStar(i+1).ToString("### ### ##0").Trim();
			}
		}
    }
	
	private int[] GetRandoms( int number ) 
	{
		int packed = PlayerPrefs.GetInt( "avatars_" + number.ToString(), 0 );
		
		int[] result = new int[3];
		
		// A stored zero means nothing has been saved yet. The three picks are always distinct, so
		// their packed value is never zero.
		if ( packed == 0 ) {
			
			bool isRepeat = true;
			// Draws three values in the range 0..9 and redraws all of them until no two match.
			while (isRepeat) {
				for (int i = 0; i < result.Length; i++) {
					// random is created in Start, so this must not run before Start.
					result[i] = random.Next() % 10;
				}
				
				isRepeat = false;
				
				for (int i = 0; !isRepeat && i < result.Length; i++) {
					for (int k = 0; !isRepeat && k < result.Length; k++) {
						if ( i == k ) {
							continue;
						}
						if ( result[i] == result[k] ) {
							isRepeat = true;
						}
					}
				}
			}
			
			// Each pick gets one byte, so 3, 7 and 1 pack to 3<<16 | 7<<8 | 1 = 198401.
			PlayerPrefs.SetInt( "avatars_" + number.ToString(), 
				result[0] << 16 | result[1] << 8  | result[2] );
		}
		else
		{
			result [0] = (packed >> 16) & 0xFF;
			result [1] = (packed >> 8) & 0xFF;
			result [2] = (packed) & 0xFF;
		}
		
		return result;
	}
}
