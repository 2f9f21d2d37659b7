/*
 * Keeps the running score in memory and the best score in PlayerPrefs under "HiScore". addScore
 * raises the stored best as soon as the running score passes it.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
		int score;

		void Start ()
		{
				if (!PlayerPrefs.HasKey ("HiScore")) { //For the first time
						PlayerPrefs.SetInt ("HiScore", 0);
				}

				score = 0;
		}

		public void clearScore ()
		{
				score = 0;//clears the score, used for new game
		}

		public int getHiScore ()
		{
				return PlayerPrefs.GetInt ("HiScore");
		}

		public int getScore ()
		{
				return score;
		}

		public void addScore ()
		{
				// Each call adds exactly one point, so the saved best can only grow one step at a
				// time.
				score++;
		
				//update Hiscore if Neccessary
				if (score > PlayerPrefs.GetInt ("HiScore")) {
						PlayerPrefs.SetInt ("HiScore", score);
				}

		}

}
