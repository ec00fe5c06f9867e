/*
 * Shows one level tile. On Start it loads the file at levelPath to show the player's high score
 * and medals, and its buttons either make that level the current round or delete the file.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class LevelSelectIcon : MonoBehaviour
{
    public Text uiLevelTitle_Txt;
    public Button uiThis_Btn;
    public bool isCustom;
    public Button uiDelete_Btn;

    public string levelPath = string.Empty;
    public Text uiHighScore;
    public Toggle uiGold;
    public Toggle uiSilver;
    public Toggle uiBronze;

    void Start ()
    {
        RoundSetting setting = WaveSpawner.instance.LoadLevel(levelPath);

        if(setting.playerData == null)
            return;

        if (setting.playerData.hasPlayedThrough)
        {
            uiHighScore.text = setting.playerData.highestScore.ToString("N0");
            // Medals light up cumulatively: a rating of 3 sets all three, 2 sets silver and
            // bronze, and 1 sets bronze only.
            if (setting.playerData.starRating > 2) uiGold.isOn = true;
            if (setting.playerData.starRating > 1) uiSilver.isOn = true;
            if (setting.playerData.starRating > 0) uiBronze.isOn = true;
        }
    }
	
    public void LoadIconLevel()
    {
        Game.CurrentRoundSettings = WaveSpawner.instance.LoadLevel(levelPath);
    }

    public void DeleteFile()
    {
        File.Delete(levelPath);
    }
}
