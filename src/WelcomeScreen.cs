/*
 * Adds the welcome screen to the shared ScreenContainer on Awake and opens it as a popup at the
 * end of the first frame. A scheduled UI Toolkit callback cycles the image element through the
 * sprite list every 42 milliseconds, wrapping back to the first sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

public class WelcomeScreen : MonoBehaviour
{
    [SerializeField] VisualTreeAsset welcomeScreenTemplate;
    [SerializeField] List<Sprite> moneyGuyImages;

    ScreenContainer screenContainer;
    VisualElement moneyGuyElement;
    int currentIndex;

    void Awake()
    {
        screenContainer = GetComponent<ScreenContainer>();
        screenContainer.AddScreen(welcomeScreenTemplate);
        moneyGuyElement = GetComponent<UIDocument>().rootVisualElement.Q<VisualElement>("MoneyGuyImage");
        // schedule.Every takes milliseconds, so the image changes about 24 times per second.
        moneyGuyElement.schedule.Execute(AnimateMoneyGuy).Every(42);
    }

    IEnumerator Start()
    {
        // Waiting until the end of the first frame lets every Start run before the popup opens and
        // pauses the game.
        yield return new WaitForEndOfFrame();
        screenContainer.ShowPopup(ClosePopup);
    }

    void ClosePopup()
    {
    }

    void AnimateMoneyGuy()
    {
        // An empty sprite list would throw on the first tick, because index 0 is read before the
        // wrap check.
        moneyGuyElement.style.backgroundImage = new StyleBackground(moneyGuyImages[currentIndex]);
        currentIndex ++;
        if(currentIndex >= moneyGuyImages.Count)
        {
            currentIndex = 0;
        }
    }
}
