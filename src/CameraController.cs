/*
 * Keeps the camera following the target's height and depth with x held at zero, and reacts to ball
 * and game events with field-of-view tweens, a noise shake and a speed-lines object. The boost and
 * airtime handlers set the _boosting and _flying flags, and SpeedLines hides the lines only when
 * both flags are clear. SpeedBoost builds a DOTween sequence whose completion stops the shake, and
 * GameOver kills that sequence early and does the same cleanup itself. Update writes the follow
 * position first and then adds the shake on top.
 */
using DG.Tweening;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField] private float _cameraPanSpeed = 5.0f;
    [SerializeField] private float _cameraPanMaxXValue = 0.15f;
    [SerializeField] private float _cameraPanFromXValue = 0.15f;

    [SerializeField] private Transform _target;
    [SerializeField] private Vector3 _offset;

    [SerializeField] private float _speedBoostFOV;
    [SerializeField] private GameObject _speedLinesGO;

    private float _targetX;
    private Camera _camera;
    private float _originalFOV;
    private Sequence _sequence;
    private Tweener _shakeFade;

    private bool _shaking;
    [SerializeField] private float _shakeMagnitude = 2f;
    [SerializeField] private float _shakeFrequency = 10f;
    private float _originalShakeMagnitude;

    private bool _flying, _boosting;

    private void Awake()
    {
        _camera = GetComponent<Camera>();
        _originalFOV = _camera.fieldOfView;
        // An empty sequence is created here so GameOver can ask IsPlaying before any boost has
        // ever run.
        _sequence = DOTween.Sequence();
        _originalShakeMagnitude = _shakeMagnitude;
    }

    private void OnEnable()
    {
        BallController.OnSpeedBoost += SpeedBoost;
        BallController.OnSpeedBoostEnd += SpeedBoostEnd;
        BallController.OnAirTimeStart += OnAirtimeStart;
        BallController.OnAirTimeEnd += OnAirtimeEnd;

        GameController.OnLose += GameOver;
    }

    private void OnDisable()
    {
        BallController.OnSpeedBoost -= SpeedBoost;
        BallController.OnSpeedBoostEnd -= SpeedBoostEnd;
        BallController.OnAirTimeStart -= OnAirtimeStart;
        BallController.OnAirTimeEnd -= OnAirtimeEnd;

        GameController.OnLose -= GameOver;
    }

    void Update()
    {
        // The position is rewritten from the target every frame before the shake is added, so
        // shake offsets never pile up from frame to frame.
        transform.position = new Vector3(0, _target.position.y, _target.position.z) - _offset;

        //---------------------------Shake---------------------------
        if(_shaking)
        {
            Vector3 shakeVector = Vector3.zero;

            float time = Time.time * _shakeFrequency;
            // PerlinNoise is clamped to 0..1, and subtracting 0.5 centres it, so with magnitude 2
            // each axis moves by at most one unit either way.
            shakeVector.x = Mathf.Clamp01(Mathf.PerlinNoise(time, 0.0f)) - 0.5f;
            shakeVector.y = Mathf.Clamp01(Mathf.PerlinNoise(0.0f, time)) - 0.5f;

            shakeVector *= _shakeMagnitude;
            transform.position += shakeVector;
        }

        //---------------------------Shake---------------------------
    }

    private void SpeedBoost()
    {
        _boosting = true;
        _shaking = true;

        _shakeFade = DOTween.To(() => _shakeMagnitude, x => _shakeMagnitude = x, 0, 3f);

        _sequence = DOTween.Sequence();
        _sequence.Append(_camera.DOFieldOfView(_speedBoostFOV, 0.7f));
        _sequence.AppendInterval(3f);
        // Join lines up with the interval, which starts at 0.7 s, so the field of view heads back
        // from 0.7 s to 2.7 s and the sequence completes at 3.7 s.
        _sequence.Join(_camera.DOFieldOfView(_originalFOV, 2f));
        _sequence.OnComplete(() => 
        {
            _shaking = false;
            _shakeMagnitude = _originalShakeMagnitude;
        });

        SpeedLines(true);
    }

    private void SpeedBoostEnd()
    {
        _boosting = false;
        SpeedLines(false);
    }

    private void GameOver()
    {
        _flying = false;
        _boosting = false;
        SpeedLines(false);

        // The field of view is only snapped back while the boost sequence is still running. Kill
        // runs no OnComplete, so the shake is stopped and its magnitude put back here.
        if(_sequence.IsPlaying())
        {
            _sequence.Kill();
            _shakeFade.Kill();
            _shaking = false;
            _shakeMagnitude = _originalShakeMagnitude;
            _camera.DOFieldOfView(_originalFOV, 0.2f);
        }
    }

    private void OnAirtimeStart()
    {
        _flying = true;
        SpeedLines(true);
    }

    private void OnAirtimeEnd()
    {
        _flying = false;
        SpeedLines(false);
    }

    /// <summary>
    /// Showing always succeeds, but hiding waits until neither airtime nor boost is active, so
    /// ending one of them leaves lines the other still needs.
    /// </summary>
    private void SpeedLines(bool status)
    {
        if(status)
        {
            _speedLinesGO.SetActive(true);
        }
        else
        {
            if(!_flying && !_boosting)
                _speedLinesGO.SetActive(false);
        }
    }
}
