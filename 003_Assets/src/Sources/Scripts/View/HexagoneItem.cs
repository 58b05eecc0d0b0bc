/*
 * One hexagon entry that reports its selection through OnItemSelected and shows a stroke and an
 * enlarged scale as highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class HexagoneItem : MonoBehaviour
{
    [SerializeField]
    private GameObject hexagoneEmpty;

    [SerializeField]
    private GameObject hexagoneScanned;

    [SerializeField]
    private Image stroke;

    public delegate void SelectedEventHandler(int id, int zappar);

    public event SelectedEventHandler OnItemSelected;

    private int stoneId;
    private int number;

    /// <summary>
    /// Without a subscriber nothing happens, not even the highlight; otherwise the item is scaled
    /// to 1.7 in x and y.
    /// </summary>
    public void ItemSelected()
    {
        if (OnItemSelected != null)
        {
            OnItemSelected.Invoke(number, stoneId);
            stroke.gameObject.SetActive(true);
            gameObject.transform.localScale = new Vector3(1.7f, 1.7f, 1f);
        }
    }

    /// <summary>
    /// Restores the unselected look unconditionally.
    /// </summary>
    public void ItemDeselected()
    {
        stroke.gameObject.SetActive(false);
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }
}
