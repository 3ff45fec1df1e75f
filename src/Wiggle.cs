/*
 * Rocks the object around z by a sine of accumulated time while wiggling; StopWiggle puts back the
 * rotation StartWiggle recorded.
 */
using UnityEngine;

/// <summary>
/// Rocks its object around z until stopped, then puts it back as it was.
/// </summary>
public class Wiggle : MonoBehaviour
{
    [SerializeField] private float _angle = 10f;
    [SerializeField] private float _speed = 10f;

    private bool _wiggling;
    private float _time;
    private Quaternion _originalRotation;

    public void StartWiggle()
    {
        if (!_wiggling)
        {
            // Recorded only on the first start, so a repeated call can't capture a mid-swing
            // rotation.
            _originalRotation = transform.rotation;
            _wiggling = true;
        }
    }

    public void StopWiggle()
    {
        if (_wiggling)
        {
            _wiggling = false;
            transform.rotation = _originalRotation;
        }
    }

    private void Update()
    {
        if (_wiggling)
        {
            _time += Time.deltaTime;
            // Swings between -_angle and +_angle degrees, zeroing x and y; at speed 10 one full
            // swing takes about 0.63 seconds.
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Sin(_time * _speed) * _angle);
        }
    }
}
