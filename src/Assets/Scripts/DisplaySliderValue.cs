/*
 * Each frame writes the slider value times multiplier, followed by "K", into this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplaySliderValue : MonoBehaviour
{
    public Slider slider;
    float value;
    [Tooltip(" Multiplier of slider value")]
    public float multiplier = 1f;

    void Update()
    {
        value = slider.value * multiplier;
        GetComponent<Text>().text = value.ToString() + "K";
    }
}
