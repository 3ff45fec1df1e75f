/*
 * Fills the level with pillar lines at startup, stepping forward along Z until _limitZ. Lines come
 * in blocks: a random empty gap comes before each block, and then 2 to 6 lines follow at a fixed
 * spacing. Each line places a left and a right group of pillars spreading out from X = 0. Within a
 * block each group keeps its own count, X spacing and height. That height follows a slope from
 * _originalY, so with the default angle pillars sit lower as Z grows past _originalZ.
 */
using UnityEngine;

public class PillarsSpawner : MonoBehaviour
{
    [SerializeField] Transform _pillarsParent;
    [SerializeField] GameObject _pillarPrefab;
    [SerializeField] float _originalZ;
    [SerializeField] float _originalY;
    [SerializeField] float _minX;
    [SerializeField] float _maxX;
    [SerializeField] float _minY;
    [SerializeField] float _maxY;
    [SerializeField] float _minZ;
    [SerializeField] float _maxZ;
    [SerializeField] float _minZEmptyGap;
    [SerializeField] float _maxZEmptyGap;
    [SerializeField] float _limitZ;

    [SerializeField] int _minPerLine = 2;
    [SerializeField] int _maxPerLine = 5;
    [SerializeField] float _slopeAngle = 35f;

    float _currentZPos;
    float _currentYPos;
    bool _spawningBlock;
    int _blockLinesAmount;
    float _blockLinesZSeparation;
    int _leftBlockAmountPerLine;
    float _leftBlockXSeparation;
    float _leftBlockY;
    int _rightBlockAmountPerLine;
    float _rightBlockXSeparation;
    float _rightBlockY;

    private void Awake()
    {
        _currentZPos = 0f;
        _currentYPos = _originalY;

        while (_currentZPos < _limitZ)
        {
            if (!_spawningBlock)
            {
                _currentZPos += Random.Range(_minZEmptyGap, _maxZEmptyGap);
            }
            else
            {
                // The call that ends a block spawns nothing, so the empty space between blocks is
                // one line spacing plus the random gap.
                _currentZPos += _blockLinesZSeparation;
            }

            SpawnPillars();
        }
    }

    private void SpawnPillars()
    {
        if (!_spawningBlock)
        {
            _spawningBlock = true;

            // The integer Random.Range excludes its upper bound, so a block has 2 to 6 lines; the
            // +1 below makes _maxPerLine inclusive.
            _blockLinesAmount = Random.Range(2, 7);

            _blockLinesZSeparation = Random.Range(_minZ, _maxZ);

            _leftBlockAmountPerLine = Random.Range(_minPerLine, _maxPerLine + 1);
            _leftBlockXSeparation = Random.Range(_minX, _maxX);
            // The height is sampled once per block at its first line's Z, so every line of the
            // block shares it.
            _leftBlockY = GetYPosition() + Random.Range(_minY, _maxY);

            _rightBlockAmountPerLine = Random.Range(_minPerLine, _maxPerLine + 1);
            _rightBlockXSeparation = Random.Range(_minX, _maxX);
            _rightBlockY = GetYPosition() + Random.Range(_minY, _maxY);
        }

        // The post-decrement spawns while the count was above zero and ends the block on the
        // following call; with 3 lines, calls 1 to 3 spawn and call 4 returns empty.
        if (_blockLinesAmount-- == 0)
        {
            _spawningBlock = false;
            return;
        }

        float currentXPos = 0f;

        // Left Block
        for (int i = 0; i < _leftBlockAmountPerLine; i++)
        {
            // The first pillar is placed one spacing away from the center, so X = 0 stays open
            // between the two groups.
            currentXPos -= _leftBlockXSeparation;

            Vector3 spawnPosition = new Vector3(currentXPos,
                                                _leftBlockY,
                                                _currentZPos);

            GameObject pillar = Instantiate(_pillarPrefab, spawnPosition, Quaternion.identity);
            pillar.transform.parent = _pillarsParent;
        }

        currentXPos = 0f;

        // Right Block
        for (int i = 0; i < _rightBlockAmountPerLine; i++)
        {
            currentXPos += _rightBlockXSeparation;

            Vector3 spawnPosition = new Vector3(currentXPos,
                                               _rightBlockY,
                                               _currentZPos);

            GameObject pillar = Instantiate(_pillarPrefab, spawnPosition, Quaternion.identity);
            pillar.transform.parent = _pillarsParent;
        }
    }

    // Based on a right angle triangle.
    float GetYPosition()
    {
        float angleInDegrees = 90.0f - _slopeAngle;
        float adjacent = _currentZPos - _originalZ;

        // tan(90 - slope) turns the Z distance into a height drop; with the default 35 degrees,
        // each unit of Z past _originalZ lowers Y by about 1.43.
        float adjacentYPos = adjacent * Mathf.Tan(angleInDegrees * Mathf.Deg2Rad);

        return _originalY - adjacentYPos;
    }
}
