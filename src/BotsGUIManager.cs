/*
 * Keeps a list of sprites that are all hidden on Awake and then shown or hidden by list index; an
 * index outside the list throws.
 */
using UnityEngine;
using System.Collections.Generic;

public class BotsGUIManager : MonoBehaviour
{
    public List<UISprite> listBots = new List<UISprite>();

    private void Awake()
    {
        for (int i = 0; i < listBots.Count; i++)
        {
            HideBotAt(i);
        }
    }

    public void ShowBotAt(int i)
    {
        listBots[i].gameObject.SetActive(true);
    }

    public void HideBotAt(int i)
    {
        listBots[i].gameObject.SetActive(false);
    }
}
