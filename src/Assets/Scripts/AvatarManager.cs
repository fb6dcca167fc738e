/*
 * Puts the saved avatar sprite on the object tagged "Avatar Display" at start, and saves a chosen
 * avatar index before loading the Lobby scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AvatarManager : MonoBehaviour
{
    public Sprite[] avatars;

    void Start()
    {
        if (GameObject.FindGameObjectWithTag("Avatar Display") != null)
        {
            GameObject.FindGameObjectWithTag("Avatar Display").GetComponent<Image>().sprite = GetAvatar();
        }
    }

    public Sprite GetAvatar()
    {
        // The saved index must be within the avatars array, or this lookup throws.
        Sprite avatar = avatars[SavedDataManager.GetAvatar()];
        return avatar;
    }

    public void SelectAvatar(int index)
    {
        SavedDataManager.SaveAvatar(index);
        LoadLobbyLevel();
    }

    void LoadLobbyLevel()
    {
        SceneManager.LoadScene("Lobby");
    }
}
