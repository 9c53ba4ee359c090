/*
 * Back button handler that returns to the main menu through MenuManager.
 */
using UnityEngine;

public class MenuCredits : MonoBehaviour
{
    public void BtnBack()
    {
        MenuManager.Instance.ShowMainMenu();
    }
}
