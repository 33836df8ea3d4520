using UnityEngine.SceneManagement;
using UnityEngine;

// MAKE SURE TO ADD THE TWO SCENES TO THE BUILD SETTINGS IN THE FILE MENUS
//Script to manage the main menu function.
public class Menus : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
//Loads a specific level based on what scene number is passed.
    public void LoadLevel(int levelToLoad)
    {
        // levelToLoad is a build-settings index, so the scene must be listed there.
        SceneManager.LoadScene(levelToLoad);
    }   
    //Closes the game.
    public void QuitGame()
    {
        // Has no effect when running in the editor.
        Application.Quit();
    }
    public void MakeFullScreen()
    {
        Screen.fullScreen = true;
    }
}
