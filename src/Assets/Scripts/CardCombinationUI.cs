/*
 * Keeps an image and a text that start hidden and are always shown or hidden together.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardCombinationUI : MonoBehaviour
{
    public Image image;
    public Text ui;

    void Start()
    {
        DisableUI();
    }

    void Update () {
        // Moving to the last sibling each frame keeps this drawn above its siblings.
        transform.SetAsLastSibling();
    }

    //Turn off both image and text
    public void DisableUI()
    {
        image.enabled = false;
        ui.enabled = false;
    }
    public void EnableUI()
    {
        image.enabled = true;
        ui.enabled = true;
    }
}
