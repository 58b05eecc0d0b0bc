/*
 * MonoBehaviour view for a figures screen. It holds inspector references for a hero image and its
 * animator, and for a stone's image, name, description and scan code. It also references count and
 * "comes with" labels, and a scroll area with a container for HexagoneItem entries.
 */
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using Localization;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using TMPro;
using DG.Tweening;

public class FiguresScreen : View
{
    [SerializeField]
    private RawImage imageHero;
    /// <summary>
    /// Animator state names are hashed once at class load, so animator calls can use ints instead
    /// of strings.
    /// </summary>
    private static readonly int unlockedHeroAnimation = Animator.StringToHash("ANIM_IMG-Hero-Unlocked");
    private static readonly int normalHeroAnimation = Animator.StringToHash("ANIM_IMG-HERO-Normal");

    [SerializeField]
    private Animator containerHeroAnimator;

    [SerializeField]
    private RawImage stoneImage;

    [SerializeField]
    private TextMeshProUGUI stoneName;

    [SerializeField]
    private TextMeshProUGUI stoneDescription;

    [SerializeField]
    private RawImage scanCode;

    [SerializeField]
    private TextMeshProUGUI comesWithTextField;

    [SerializeField]
    private TextMeshProUGUI txtCount;

    [SerializeField]
    private TextID comesWithText;

    [SerializeField]
    private TextID comesWithTextAlternate;

    [SerializeField]
    private GameObjectRef hexagoneItem;

    [SerializeField]
    private Transform hexagoneContainer;

    [SerializeField]
    private ScrollRect scroll;

    [SerializeField]
    private Audio.AudioItem skipSound;

    private int currentStone;

    /// <summary>
    /// Texture asset requests for the hero and stone images.
    /// </summary>
    private IAssetRequest<Texture> figureHero;
    private IAssetRequest<Texture> figureStone;
    private List<HexagoneItem> hexagones;
    private int nbScanned;

    private AssetPath currentHeroReference;
    private bool isArrowSelectionPressed;

    /// <summary>
    /// Tint pair, gray and white by default and editable in the inspector.
    /// </summary>
    [SerializeField]
    private Color darkenImageColor = Color.gray;

    [SerializeField]
    private Color originaloColor = Color.white;

    private Vector3 baseVector = Vector3.zero;
    private Vector3 baseVectortemp = Vector3.zero;

    public void BackPressed()
    {
    }

    public void PreviousPressed()
    {
    }

    public void NextPressed()
    {
    }

}
