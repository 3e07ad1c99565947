/*
 * Shows its UIDocument only while the game is paused, which here means secondsPerDay is positive
 * infinity. It reacts to every change of secondsPerDay and disables the document for any finite
 * value.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PauseFrame : MonoBehaviour
{
    [SerializeField]
    private UIDocument document;
    [SerializeField]
    private FloatVariable secondsPerDay;

    private void Start()
    {
        secondsPerDay.valueChanged.AddListener(() =>
        {
            if (secondsPerDay.Value >= float.PositiveInfinity)
            {
                ShowFrame();
            }
            else
            {
                HideFrame();
            }
        });
    }

    private void ShowFrame()
    {
        document.enabled = true;
    }

    private void HideFrame()
    {
        document.enabled = false;
    }
}
