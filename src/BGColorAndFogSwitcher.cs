using UnityEngine;
using DG.Tweening;

public class BGColorAndFogSwitcher : MonoSingleton<BGColorAndFogSwitcher>
{
    [SerializeField] float _colorChangeDuration = 0.5f;
    [SerializeField] Color[] _colors;

    Camera _camera;

    int _colorIndex;

    Color[] _shuffledColors;

    protected override void Awake()
    {
        _camera = Camera.main;
        _colorIndex = 0;
        _shuffledColors = ShuffleColors(_colors);
        _camera.backgroundColor = _shuffledColors[_colorIndex];
        RenderSettings.fogColor = _shuffledColors[_colorIndex];
    }

    public void BackToFirst()
    {
        _camera.DOColor(_shuffledColors[0], _colorChangeDuration);
        // The fog tween here uses a fixed 0.3 s, not _colorChangeDuration.
        DOTween.To(() => RenderSettings.fogColor, x => RenderSettings.fogColor = x, _shuffledColors[0], 0.3f);
        _colorIndex = 0;
    }

    public void Switch()
    {
        Color color = _colors[UnityEngine.Random.Range(0, _colors.Length)];
        _camera.DOColor(color, _colorChangeDuration);
        DOTween.To(() => RenderSettings.fogColor, x => RenderSettings.fogColor = x, color, _colorChangeDuration);
    }
    
    public static Color[] ShuffleColors(Color[] array)
    {
        System.Random rng = new System.Random();
        int n = array.Length;
        while (n > 1)
        {
            int k = rng.Next(n--);
            Color temp = array[k];
            array[k] = array[n];
            array[n] = temp;
        }
        return array;
    }
}
