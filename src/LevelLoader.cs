/*
 * Starts an asynchronous load of the MainMenu scene when LoadMainMenu is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelLoader : MonoBehaviour {

	string bookName = "TestBook";

	string currentNameToUnlock;
	public GameObject passwordForm;


	public void LoadMainMenu() {
		SceneManager.LoadSceneAsync("MainMenu");
	}


}
