using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VictoryStandard
{
    public PrizeLevel prize;
    public int shieldValue = 1000;
    public int pawnValue = 1000;
    public int matterValue = 1;
}
public class RoundProgressBar : MonoBehaviour {

    //============================================================================
    // Member Variables
    //============================================================================
    public GameObject wavePin;
    public GameObject waveItterationPin;
    public GameObject bossPin;
    public RectTransform canvasTransform;
    public RectTransform progressBar;
    private List<GameObject> activePins = new List<GameObject>();


    #if UNITY_EDITOR
    //============================================================================
    // Editor
    //============================================================================
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(GetMin(), 5f);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(GetMax(), 5f);
    }
    #endif
        

    //============================================================================
    // Accessors
    //============================================================================
    /// <summary>
    /// Provide this method the round setting and it will place all of the pins accordingly
    /// </summary>
    public void PlacePins(RoundSetting _round)
    {
        ClearPins();

        for (var w = 0; w < _round.waves.Length; w++)
        {
            for (var i = 0; i < _round.waves[w].spawnIterations; i++)
            {
                GameObject go = Instantiate((i == 0 && _round.waves[w].isBossWave) ? bossPin : (i == 0) ? wavePin : waveItterationPin, GetPinPosition((float)(_round.waves[w].waveStartTime + i * _round.waves[w].spawnDelaySeconds) / (_round.roundLengthInMin * 60)), Quaternion.identity);
                go.GetComponent<RectTransform>().SetParent(progressBar, true);
                activePins.Add(go);
            }
        }
    }

    public void ClearPins()
    {
        for(int a = 0; a < activePins.Count; a++)
        {
            Destroy(activePins[a]);
        }
        activePins.Clear();
    }

    public Vector2 GetPinPosition(float _atTime)
    {
        return GetMin()+(GetMax() - GetMin()) * _atTime;
    }

    public Vector2 GetMin()
    {
        return progressBar.position + new Vector3(progressBar.rect.width * -0.5f, progressBar.rect.height * -0.5f);
    }

    public Vector2 GetMax()
    {
        return progressBar.position + new Vector3(progressBar.rect.width * -0.5f, progressBar.rect.height * 0.5f);
    }
}
