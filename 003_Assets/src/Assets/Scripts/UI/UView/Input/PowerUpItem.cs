/*
 * Shows one selectable power-up icon and reports its id when it is selected. Init sets its id and
 * textures and shows the normal state. Selected and UnSelect swap between the two visuals and
 * scale the item to 1.5x or 1x. Only Selected raises OnPowerUpSelected.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PowerUpItem : MonoBehaviour
{
	public delegate void SelectedEventHandler(int id);
	public event SelectedEventHandler OnPowerUpSelected;

    [SerializeField] private GameObject normal;
    [SerializeField] private RawImage iconNormal;	

    [SerializeField] private GameObject selected;
    [SerializeField] private RawImage selectedNormal;


    private int id;
    Vector3 normalSize = Vector3.one;
    Vector3 selectedSize = new Vector3(1.5f, 1.5f, 1.5f);

    public void Init(int id, Texture normalTexture, Texture selectedtexture)
    {
        this.id = id;
        this.iconNormal.texture = normalTexture;
        this.selectedNormal.texture = selectedtexture;

        this.normal.SetActive(true);
        this.selected.SetActive(false);
    }

    public void Selected()
    {
        SelectedState(true);
        if (OnPowerUpSelected != null)
        {
            OnPowerUpSelected(id);
        }
       
    }

    public void UnSelect()
    {
        SelectedState(false);
    }

    private void SelectedState(bool isSelected)
    {
        this.normal.SetActive(!isSelected);
        this.selected.SetActive(isSelected);
        // The selected state scales the whole item to 1.5x; deselecting restores 1x.
        this.transform.localScale = isSelected ? selectedSize : normalSize;
    }
}
