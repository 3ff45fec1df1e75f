using UnityEngine;

/// <summary>
/// Slides its object from side to side while enabled.
/// </summary>
public class HorizontalMovement : MonoBehaviour
{
    [SerializeField] private float _distance = 30f;
    [SerializeField] private float _speed = 3f;

    private Vector3 _origin;
    private float _time;

    private void Awake()
    {
        _origin = transform.localPosition;
    }

    private void Update()
    {
        _time += Time.deltaTime;
        transform.localPosition = _origin + new Vector3(Mathf.Sin(_time * _speed) * _distance, 0, 0);
    }
}
