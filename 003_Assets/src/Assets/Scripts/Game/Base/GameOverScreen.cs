/*
 * Shows a game-over panel turned to match the head transform's rotation at the moment it is shown,
 * and hides it by deactivating it.
 */
using UnityEngine;
using HeroVisionCore.Engine.Manager;

public class GameOverScreen : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectTransform;

    public void Show()
    {
        gameObject.transform.rotation = VRUIManager.Instance.HeadTransform.rotation;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
