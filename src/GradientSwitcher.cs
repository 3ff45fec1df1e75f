using UnityEngine;
using DG.Tweening;

/// <summary>
/// Colours the one material that all pillars share, as BGColorAndFogSwitcher colours the sky.
/// </summary>
public class GradientSwitcher : MonoSingleton<GradientSwitcher>
{
    [SerializeField] float _colorChangeDuration = 0.5f;
    [SerializeField] Material _pillarMaterial;
    [SerializeField] Color[] _colors;

    Color[] _shuffledColors;

    public Material PillarMaterial { get { return _pillarMaterial; } }

    protected override void Awake()
    {
        base.Awake();
        _shuffledColors = BGColorAndFogSwitcher.ShuffleColors(_colors);
        _pillarMaterial.color = _shuffledColors[0];
    }

    public void BackToFirst()
    {
        _pillarMaterial.DOColor(_shuffledColors[0], _colorChangeDuration);
    }

    public void Switch()
    {
        _pillarMaterial.DOColor(_colors[Random.Range(0, _colors.Length)], _colorChangeDuration);
    }
}
