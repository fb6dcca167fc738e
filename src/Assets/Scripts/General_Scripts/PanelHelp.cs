/*
 * Toggles the help panel on each call: odd call counts show it, even counts hide it.
 */
using UnityEngine;

public class PanelHelp : MonoBehaviour
{

    #region Public Variables
    public GameObject panelHelp;

    #endregion

    #region Private Variables

    int counter;
    #endregion


    #region public methods  
    public void ShowhidePane()
    {
        counter++;
        if (counter % 2 == 1)
        {
            panelHelp.SetActive(true);
        }
        else
        {
            panelHelp.SetActive(false);
        }
    }
    #endregion


}
