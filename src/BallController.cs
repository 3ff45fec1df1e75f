using UnityEngine;

/// <summary>
/// Rolls the ball forward while the game is playing, steers it with a held touch and turns the
/// physics contacts into the game's events. While not playing, a tap asks for a game to start.
/// </summary>
public class BallController : MonoBehaviour
{
    public delegate void BallEvent();
    public static event BallEvent OnSpeedBoost;
    public static event BallEvent OnSpeedBoostEnd;
    public static event BallEvent OnAirTimeStart;
    public static event BallEvent OnAirTimeEnd;
    public static event BallEvent OnCrash;
    public static event BallEvent OnFall;
    public static event BallEvent OnRequestGameStart;

    [SerializeField] private float _startSpeed = 4f;
    [SerializeField] private float _topSpeed = 8f;
    [SerializeField] private float _acceleration = 0.4f;
    [SerializeField] private float _boostSpeed = 4f;
    [SerializeField] private float _boostDuration = 3f;
    [SerializeField] private float _steerSensitivity = 0.01f;
    [SerializeField] private float _fallHeight = 5f;
    [SerializeField] private float _blinkTime = 1f;

    [HideInInspector] public GameObject LastPlatform;
    [HideInInspector] public Vector3 LastPlatformStartPosition;

    private Rigidbody _rigidbody;
    private Renderer _renderer;
    private float _speed, _boostTimeLeft, _blinkTimeLeft, _groundY, _lastTouchX;
    private bool _flying;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        _renderer = GetComponent<Renderer>();
        MonoSingleton<GameController>.Instance.Ball = gameObject;

        // Listened to for the ball's whole life: a new level is built while a crashed ball is
        // inactive.
        GameController.OnReset += OnReset;
    }

    private void OnDestroy()
    {
        GameController.OnReset -= OnReset;
    }

    private void Update()
    {
        if (!MonoSingleton<GameController>.Instance.Playing)
        {
            if (Input.GetMouseButtonDown(0) && OnRequestGameStart != null)
            {
                OnRequestGameStart();
            }
            return;
        }

        // After a revive the ball holds still and blinks before it rolls again.
        if (_blinkTimeLeft > 0)
        {
            _blinkTimeLeft -= Time.deltaTime;
            _renderer.enabled = _blinkTimeLeft <= 0 || (int)(_blinkTimeLeft * 10) % 2 == 0;
            ResetRigidbody();
            return;
        }

        if (_boostTimeLeft > 0)
        {
            _boostTimeLeft -= Time.deltaTime;
            if (_boostTimeLeft <= 0 && OnSpeedBoostEnd != null)
            {
                OnSpeedBoostEnd();
            }
        }

        _speed = Mathf.Min(_speed + _acceleration * Time.deltaTime, _topSpeed);
        float speed = _speed + (_boostTimeLeft > 0 ? _boostSpeed : 0);
        _rigidbody.velocity = new Vector3(0, _rigidbody.velocity.y, speed);

        PersistenceEngine persistence = MonoSingleton<PersistenceEngine>.Instance;
        if (speed > persistence.MaxSpeed)
        {
            persistence.MaxSpeed = speed;
        }

        // A held touch moves the ball sideways with the finger.
        if (Input.GetMouseButton(0))
        {
            if (!Input.GetMouseButtonDown(0))
            {
                transform.position += new Vector3((Input.mousePosition.x - _lastTouchX) * _steerSensitivity, 0, 0);
            }
            _lastTouchX = Input.mousePosition.x;
        }

        if (transform.position.y < _groundY - _fallHeight && OnFall != null)
        {
            OnFall();
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Obstacle"))
        {
            if (OnCrash != null)
            {
                OnCrash();
            }
            return;
        }

        if (collision.gameObject.GetComponent<PlatformController>() == null) return;

        // Reaching a progression platform moves the colours on.
        if (collision.gameObject != LastPlatform && collision.gameObject.CompareTag("progression"))
        {
            MonoSingleton<GradientSwitcher>.Instance.Switch();
            MonoSingleton<BGColorAndFogSwitcher>.Instance.Switch();
        }

        LastPlatform = collision.gameObject;
        LastPlatformStartPosition = LastPlatform.transform.position;
        _groundY = LastPlatformStartPosition.y;

        if (_flying)
        {
            _flying = false;
            if (OnAirTimeEnd != null)
            {
                OnAirTimeEnd();
            }
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (!_flying && collision.gameObject.GetComponent<PlatformController>() != null)
        {
            _flying = true;
            if (OnAirTimeStart != null)
            {
                OnAirTimeStart();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("booster"))
        {
            // Used up until the platform's booster is enabled again.
            other.gameObject.SetActive(false);
            _boostTimeLeft = _boostDuration;
            if (OnSpeedBoost != null)
            {
                OnSpeedBoost();
            }
        }
        else if (other.gameObject.CompareTag("diamond"))
        {
            other.gameObject.SetActive(false);
            MonoSingleton<PersistenceEngine>.Instance.Diamonds++;
        }
    }

    public void GameReset()
    {
        _speed = _startSpeed;
        _boostTimeLeft = 0;
        _blinkTimeLeft = 0;
        _flying = false;
        _groundY = transform.position.y;
        _renderer.enabled = true;
        ResetRigidbody();
    }

    public void StopAndBlink()
    {
        _blinkTimeLeft = _blinkTime;
    }

    public void ResetRigidbody()
    {
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.angularVelocity = Vector3.zero;
    }

    private void OnReset()
    {
        LastPlatform = null;
        LastPlatformStartPosition = default(Vector3);
    }
}
