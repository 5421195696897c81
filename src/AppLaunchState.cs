using UnityEngine;

/// <summary>
/// Where the application is: it tells when the main menu has started
/// </summary>
public class AppLaunchState : MonoBehaviour
{
    public class MainMenuShowed : GEvents.ActionEvent<MainMenuShowed>
    {
    }

    void  Start()
    {
        GEvents.ActionEvent<MainMenuShowed>.Call();
    }
}
