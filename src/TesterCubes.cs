/*
 * While enabled, turns Cube1 green when player data finishes loading and Cube2 green when
 * AppController raises OnDataCollected. Subscriptions are paired in OnEnable and OnDisable, so a
 * disabled object receives neither event.
 */
using UnityEngine;

public class TesterCubes : MonoBehaviour {
    public GameObject Cube1;
    public GameObject Cube2;
    public GameObject Cube3;
    public GameObject Cube4;
    public GameObject Cube5;
    public GameObject Cube6;

	void OnEnable ()
    {
        PlayerSavedData.OnPlayerDataLoadComplete += OnDataLoaded;
        AppController.OnDataCollected += OnMenuLoaded;
	}

    private void OnDisable()
    {
        PlayerSavedData.OnPlayerDataLoadComplete -= OnDataLoaded;
        AppController.OnDataCollected -= OnMenuLoaded;
    }

    private void OnDataLoaded(PlayerData data)
    {
        // Reading Renderer.material gives this renderer its own material copy, so shared materials
        // stay unchanged.
        Cube1.GetComponent<Renderer>().material.color = Color.green;
    }
    void OnMenuLoaded()
    {
        Cube2.GetComponent<Renderer>().material.color = Color.green;

    }
}
