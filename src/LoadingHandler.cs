/*
 * Picks the next scene in Start from the static isGameplay flag: Gameplay when it is set, MainMenu
 * otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class LoadingHandler : MonoBehaviour {

    public static bool isGameplay;
    // Use this for initialization
    void Start () {
        if (isGameplay)
        {
            SceneManager.LoadScene("Gameplay");
        }
        else
        {
            SceneManager.LoadScene("MainMenu");
        }
    }
}
