using UnityEngine;
using UnityEngine.UI;

public class ChatManager : MonoBehaviour
{
    public GameObject chatPanelGO;   //Chat Panel Game Object
    public InputField chatInputField;  //Input Field

    void Update()
    {
        chatPanelGO.transform.SetAsLastSibling();
    }

    //Turn on chat panel
    public void EnableChatPanel()
    {
        chatPanelGO.SetActive(true);
    }

    //Turn off chat panel
    public void DisableChatPanel()
    {
        chatPanelGO.SetActive(false);
    }

    //Send message to all players
    public void SendMessage()
    {
        Player[] players = FindObjectsOfType<Player>();

        foreach (Player player in players)
        {
            if (player.GetComponent<PhotonView>().isMine && chatInputField.text != string.Empty)
            {
                player.ChatMessage(chatInputField.text);
                DisableChatPanel(); //After send close panel
            }
        }
    }
}
