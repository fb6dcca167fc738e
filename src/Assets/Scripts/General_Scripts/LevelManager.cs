/*
 * Loads scenes by name, and offers an editor context-menu command that wipes all PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    public void LoadLevel(string level)
    {
        SceneManager.LoadScene(level);
    }


    [ContextMenu("resetAll")]
    void resetAll()
    {
        PlayerPrefs.DeleteAll();
    }
}
