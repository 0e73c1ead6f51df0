using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Leaderboard markers along the track, one for each score, scrolled with the world so the runner
/// passes a marker when its score reaches that score.
/// </summary>
public class FBLeaderboardPosManager : MonoBehaviour {

    public GameObject markerPrefab;
    public List<int> scores;

    private List<GameObject> markers;

    void Awake()
    {
        markers = new List<GameObject>();
        foreach (int score in scores)
        {
            markers.Add(Instantiate(markerPrefab, transform));
        }
    }

    public void SetStartPositions()
    {
        // The runner keeps 3 units left of the camera (PlayerControl.FixedUpdate), and the world
        // scrolls one unit per metre of score.
        float runnerX = Camera.main.transform.position.x - 3f;
        for (int i = 0; i < markers.Count; i++)
        {
            Vector3 pos = markers[i].transform.position;
            pos.x = runnerX + scores[i];
            markers[i].transform.position = pos;
        }
    }

    public void UpdateLeaderboardPositions(float moveSpeed)
    {
        foreach (GameObject marker in markers)
        {
            Vector3 pos = marker.transform.position;
            pos.x -= moveSpeed * Time.deltaTime;
            marker.transform.position = pos;
        }
    }
}
