/*
 * Rebuilds the level menu each time it is enabled. It destroys the earlier tiles, scans four level
 * folders for .lv files, adds one icon per file to each row container, and then sizes the rows and
 * the outer strip. prevWidth carries the widest row across the SetupRow calls.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class LevelSelection : MonoBehaviour
{
    public GameObject selectionPrefab;
    public RectTransform rowRectTransform;

    public RectTransform easyRectTransform;
    public RectTransform mediumRectTransform;
    public RectTransform hardRectTransform;
    public RectTransform customRectTransform;
    public Text uiCreateCustom_Txt;

    private string[] easyLevels;
    private string[] normalLevels;
    private string[] hardLevels;
    private string[] customLevels;

    /// <summary>
    /// Holds every spawned tile so the next enable can destroy them before rebuilding.
    /// </summary>
    List<GameObject> menuTiles = new List<GameObject>();

    private void OnEnable()
    {
        // Destroy all the children
        for (int i = 0; i < menuTiles.Count; i++)
            Destroy(menuTiles[i]);

        // clear the list
        menuTiles.Clear();

        // Setup the width of each row
        float prevWidth = 250;
        SetupRow(Game.GetEasyLevelPath(), easyRectTransform, ref prevWidth);
        SetupRow(Game.GetMediumLevelPath(), mediumRectTransform, ref prevWidth);
        SetupRow(Game.GetHardLevelPath(), hardRectTransform, ref prevWidth);
        SetupRow(Game.GetCustomLevelPath(), customRectTransform, ref prevWidth, true);

        rowRectTransform.offsetMin = new Vector2(0, rowRectTransform.offsetMin.y);
        // The strip's right offset is half the widest row; for example, 870 gives 435.
        rowRectTransform.offsetMax = new Vector2(prevWidth / 2, rowRectTransform.offsetMax.y);
    }

    public void CreateCustomLevel()
    {
        // Empty text creates nothing; otherwise a default round with the typed title becomes
        // current.
        if (string.IsNullOrEmpty(uiCreateCustom_Txt.text))
            return;

        Game.CurrentRoundSettings = new RoundSetting();
        Game.CurrentRoundSettings.roundTitle = uiCreateCustom_Txt.text;
    }

    void SetupRow(string _path, RectTransform _containerRect, ref float _prevWidth, bool _isCustom = false)
    {
        string[] filePaths = Directory.GetFiles(_path, "*.lv");

        float containerWidth = 0;

        // Create the level select icons
        for (int i = 0; i < filePaths.Length; i++)
        {
            // Spawn this level select icon
            GameObject newIcon = Instantiate(selectionPrefab);
            menuTiles.Add(newIcon);
            LevelSelectIcon icon = newIcon.GetComponent<LevelSelectIcon>();
            icon.levelPath = filePaths[i];
            icon.uiLevelTitle_Txt.text = Path.GetFileNameWithoutExtension(filePaths[i]);

            RectTransform rectTransform = newIcon.GetComponent<RectTransform>();
            // Tiles sit side by side by the prefab's width, so a width of 200 places them at x 10,
            // 210 and 410.
            rectTransform.anchoredPosition = new Vector2((i * rectTransform.rect.width) + 10, -15);

            newIcon.transform.SetParent(_containerRect.transform, false);

            newIcon.SetActive(true);

            containerWidth += rectTransform.rect.width;
        }

        // An empty folder still gets a container 100 wide.
        if(containerWidth == 0)
            containerWidth = 100;

        // The custom row reserves 270 more: three custom tiles 200 wide give 870, which replaces
        // any smaller earlier width.
        _prevWidth = Mathf.Max(containerWidth + (_isCustom ? 270 : 0), _prevWidth);
        
        _containerRect.offsetMin = new Vector2(_containerRect.offsetMin.x, _containerRect.offsetMin.y);
        // The container extends 30 beyond its tiles, so 600 gives 630.
        _containerRect.offsetMax = new Vector2(containerWidth + 30, _containerRect.offsetMax.y);
    }
}
