/*
 * Builds an endless downhill track of platforms with rows of pillars on both sides, and rebuilds
 * it from scratch on GameController.OnReset. SpawnLevel chains 50 platforms, each placed from the
 * position of child 2 of the one before, and every PlatformController.OnCleanup then adds one more
 * at the end. SpawnPlatform chooses a progression, side or normal platform, then advances
 * _currentZPos and calls SpawnPillars until the pillars reach the new platform's child 2.
 * SpawnPillars keeps its block settings in fields between calls, so one block can span several
 * platforms. _platforms and _pillars record every spawned object so OnReset can destroy them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RollingSky
{
    public class LevelGenerator : MonoBehaviour
    {

        [Header("Platforms")]  
        [SerializeField] private GameObject[] _platformPrefabs;
        [SerializeField] private GameObject[] _sidePlatformPrefabs;
        [SerializeField] private GameObject _progressionPlatform;
        [SerializeField] private Transform _platformsParent;
        [SerializeField] private Transform _startingPosition;
        /// <summary>
        /// Chance per platform of the side branch; inside it one of Length+1 equal outcomes is the
        /// paired platform.
        /// </summary>
        [Range(0, 1)] [SerializeField] private float _sidePlatformChance = 0.3f;
        /// <summary>
        /// Set from _progressionStartAt in SpawnLevel and doubled after each progression platform.
        /// </summary>
        private int _progressionAt;
        [SerializeField] private int _progressionStartAt = 10;

        [Space(10)]
        [Header("Pillars")]
        [SerializeField] private Transform _pillarsParent;
        [SerializeField] private GameObject _pillarPrefab;

        /// <summary>
        /// Reference point of the sloped line that GetYPosition measures pillar heights from.
        /// </summary>
        [SerializeField] private float _originalZ;
        [SerializeField] private float _originalY;
        
        [SerializeField] private float _minX;
        [SerializeField] private float _maxX;
        [SerializeField] private float _minY;
        [SerializeField] private float _maxY;
        [SerializeField] private float _minZ;
        [SerializeField] private float _maxZ;

        [SerializeField] private float _minZEmptyGap;
        [SerializeField] private float _maxZEmptyGap;

        [SerializeField] private int _minPerLine = 2;
        [SerializeField] private int _maxPerLine = 5;
        [SerializeField] private float _slopeAngle = 35f;

        /// <summary>
        /// Z of the latest pillar line or gap, carried across platforms and set back to 0 on reset.
        /// </summary>
        private float _currentZPos;

        /// <summary>
        /// Block settings kept between SpawnPillars calls; _spawningBlock tells whether a block is
        /// in progress.
        /// </summary>
        private bool _spawningBlock;
        private int _blockLinesAmount;
        private float _blockLinesZSeparation;
        private int _leftBlockAmountPerLine;
        private float _leftBlockXSeparation;
        private float _leftBlockY;
        private int _rightBlockAmountPerLine;
        private float _rightBlockXSeparation;
        private float _rightBlockY;

        private GameObject _currentPlatform;

        private int _amountToCreateAtStart = 50;
        /// <summary>
        /// Starts at 1 and counts every instantiated platform, both halves of a pair included.
        /// </summary>
        private int _platformCounter = 1;

        /// <summary>
        /// True only during the first SpawnPlatform call of a level: platforms made then get their
        /// speed booster on, and pillar gaps use the minimum.
        /// </summary>
        private bool _firstPlatform = true;
        private bool _firstProgressionPlatform = true;

        private List<GameObject> _platforms, _pillars;

        void Awake()
        {
            _currentZPos = 0;
            _platforms = new List<GameObject>();
            _pillars = new List<GameObject>();

            SpawnLevel();
        }

        private void OnEnable()
        {
            GameController.OnReset += OnReset;
            PlatformController.OnCleanup += Spawn;
        }

        private void OnDisable()
        {
            GameController.OnReset -= OnReset;
            PlatformController.OnCleanup -= Spawn;
        }

        private void SpawnLevel()
        {
            _firstPlatform = true;
            _firstProgressionPlatform = true;
            _progressionAt = _progressionStartAt;

            SpawnPlatform(_startingPosition.position);

            for (int i = 0; i < _amountToCreateAtStart - 1; i++)
            {
                // Prefabs need at least three children, as child 2's position is where the next
                // platform is hung from.
                SpawnPlatform(_currentPlatform.transform.GetChild(2).position);
            }
        }

        /// <summary>
        /// The cleaned-up platform passed in is not used; one platform is added after the current
        /// last one.
        /// </summary>
        private void Spawn(GameObject platform)
        {
            SpawnPlatform(_currentPlatform.transform.GetChild(2).position);
        }

        private void SpawnPlatform(Vector3 position)
        {
            float xLimit = 0f;
            float xOffset = 0;

            // xOffset and xLimit are both 0, so the random offset is zero and the clamp keeps x at
            // 0; each step goes down 2 and forward 1, so (0,-5,10) becomes (0,-7,11).
            Vector3 offset = new Vector3(Random.Range(-xOffset, xOffset), -2, 1);
            position = position + offset;

            if (position.x > xLimit)
            {
                position.x = xLimit;
            }
            else if (position.x < -xLimit)
            {
                position.x = -xLimit;
            }

            GameObject platform;

            bool special = false;
            bool progression = false;

            // A side pair adds two to the count, so the threshold is passed, not only met.
            if(_platformCounter >= _progressionAt)
            {
                platform = _progressionPlatform;
                // The threshold doubles each time. Starting at 10, progression platforms come at
                // counts 10, 20, 40, 80, or one later where a side pair steps over the count.
                _progressionAt += _progressionAt;
                progression = true;
            }
            else if(Random.Range(0f, 1f) <= _sidePlatformChance)
            {
                // The upper bound is exclusive, so with 3 side prefabs indexes 0..2 pick a single
                // side platform and index 3 picks the pair.
                int platformIndex = Random.Range(0, _sidePlatformPrefabs.Length+1);

                if(platformIndex < _sidePlatformPrefabs.Length)
                {
                    platform = _sidePlatformPrefabs[platformIndex];
                    
                    // A single side platform is shifted 0.3 left or right at even odds.
                    xOffset = Random.Range(0f, 1f) <= 0.5f ? -0.3f : 0.3f;
                    position = position + new Vector3(xOffset, 0, 0);
                }
                else
                {
                    platform = _sidePlatformPrefabs[0];
                    special = true;
                }
            }
            else
            {
                //Choose random platform
                platform = _platformPrefabs[Random.Range(0, _platformPrefabs.Length)];
            }

            if(special)
            {
                bool turnOnLeftOne = false;

                // The pair sits at -0.3 and then +0.3 (-0.3 plus 0.6) around the chained position.
                position = position + new Vector3(-0.3f, 0, 0);
                _currentPlatform = Instantiate(platform, position, _platformsParent.rotation);
                _platforms.Add(_currentPlatform);
                _platformCounter ++;

                if (_firstPlatform)
                {
                    _currentPlatform.GetComponent<PlatformController>().EnableSpeedBooster();
                }

                _currentPlatform.transform.parent = _platformsParent;

                // Exactly one of the pair, chosen at even odds, gets child 4 and that child's
                // first child turned on, so these prefabs need at least five children.
                if(Random.Range(0f, 1f) <= 0.5f)
                {
                    turnOnLeftOne = true;
                    
                    _currentPlatform.transform.GetChild(4).gameObject.SetActive(true);
                    _currentPlatform.transform.GetChild(4).GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    _currentPlatform.transform.GetChild(4).gameObject.SetActive(false);
                }

                position = position + new Vector3(0.6f, 0, 0);
                // _currentPlatform ends on the right-hand platform, so the next platform chains
                // from its child 2.
                _currentPlatform = Instantiate(platform, position, _platformsParent.rotation);  
                _platforms.Add(_currentPlatform);
                _platformCounter ++;

                if (_firstPlatform)
                {
                    _currentPlatform.GetComponent<PlatformController>().EnableSpeedBooster();
                }

                _currentPlatform.transform.parent = _platformsParent;

                if(!turnOnLeftOne)
                {
                    _currentPlatform.transform.GetChild(4).gameObject.SetActive(true);
                    _currentPlatform.transform.GetChild(4).GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    _currentPlatform.transform.GetChild(4).gameObject.SetActive(false);
                }
            }
            else
            {
                _currentPlatform = Instantiate(platform, position, _platformsParent.rotation);  
                _platforms.Add(_currentPlatform);
                _platformCounter ++;

                if (_firstPlatform)
                {
                    _currentPlatform.GetComponent<PlatformController>().EnableSpeedBooster();
                }

                if(progression)
                {
                    if(_firstProgressionPlatform)
                    {
                        _firstProgressionPlatform = false;
                    }
                    else
                    {
                        // Each progression platform after the first in a level gets its last child
                        // narrowed to x scale 0.15 and moved to a random world x from -0.7 to 0.7;
                        // the prefab's child count indexes the instance because both share one
                        // hierarchy.
                        Vector3 tempScale = _currentPlatform.transform.GetChild(platform.transform.childCount - 1).localScale;
                        tempScale.x = 0.15f;
                        _currentPlatform.transform.GetChild(platform.transform.childCount - 1).localScale = tempScale;

                        Vector3 tempPos = _currentPlatform.transform.GetChild(platform.transform.childCount - 1).position;
                        tempPos.x = Random.Range(-0.7f, 0.7f);
                        _currentPlatform.transform.GetChild(platform.transform.childCount - 1).position = tempPos;
                    }
                }

                _currentPlatform.transform.parent = _platformsParent;
            }

            // Each pass advances by a random gap between blocks or by the block's line spacing, so
            // pillars run until _currentZPos reaches the new platform's child 2.
            while (_currentZPos < _currentPlatform.transform.GetChild(2).position.z)
            {
                if(!_spawningBlock)
                {
                    if(_firstPlatform)
                    {
                        // On the first platform every gap is the smallest one. The level starts
                        // at z 0, so the first block begins at _minZEmptyGap.
                        _currentZPos += _minZEmptyGap;
                    }
                    else
                    {
                        _currentZPos += Random.Range(_minZEmptyGap, _maxZEmptyGap);
                    }
                }
                else
                {
                    _currentZPos += _blockLinesZSeparation;
                }

                SpawnPillars();
            }
            
            if(_firstPlatform)
            {
                _firstPlatform = false;
            }
        }

        private void SpawnPillars()
        {
            if(!_spawningBlock)
            {
                _spawningBlock = true;

                // Integer Range excludes the top, so a block has 2 to 6 lines, and the +1 makes
                // _maxPerLine inclusive, giving 2 to 5 pillars per side.
                _blockLinesAmount = Random.Range(2, 7);
                _blockLinesZSeparation = Random.Range(_minZ, _maxZ);
                _leftBlockAmountPerLine = Random.Range(_minPerLine, _maxPerLine + 1);
                _leftBlockXSeparation = Random.Range(_minX, _maxX);
                // Each side's height is the slope height at the block's first line plus its own
                // random rise, kept for every line of the block.
                _leftBlockY = GetYPosition() + Random.Range(_minY, _maxY);
                _rightBlockAmountPerLine = Random.Range(_minPerLine, _maxPerLine + 1);
                _rightBlockXSeparation = Random.Range(_minX, _maxX);
                _rightBlockY = GetYPosition() + Random.Range(_minY, _maxY);
            }
            
            // The post-decrement tests the old count, so a 3-line block spawns 3 lines and the
            // fourth call only ends the block after one more spacing step, with no pillars.
            if(_blockLinesAmount-- == 0)
            {
                _spawningBlock = false; 
                return;
            }

            float xPos = 0f;
            for(int i = 0; i < _leftBlockAmountPerLine; i++)
            {
                // Left pillars go out from x 0 by equal steps; 3 per line with separation 1.5 land
                // at -1.5, -3 and -4.5, and the right side mirrors this.
                xPos -= _leftBlockXSeparation;
                Vector3 position = new Vector3(xPos, _leftBlockY, _currentZPos);
                var pillar = Instantiate(_pillarPrefab, position, Quaternion.identity);

                pillar.transform.parent = _pillarsParent;
                // The material is read from the GradientSwitcher singleton at spawn time.
                pillar.GetComponent<MeshRenderer>().material = MonoSingleton<GradientSwitcher>.Instance.PillarMaterial;
                _pillars.Add(pillar);
            }
            
            xPos = 0f;
            for(int j = 0; j < _rightBlockAmountPerLine; j++)
            {
                xPos += _rightBlockXSeparation;
                Vector3 position = new Vector3(xPos, _rightBlockY, _currentZPos);
                var pillar = Instantiate(_pillarPrefab, position, Quaternion.identity);

                pillar.transform.parent = _pillarsParent;
                pillar.GetComponent<MeshRenderer>().material = MonoSingleton<GradientSwitcher>.Instance.PillarMaterial;
                _pillars.Add(pillar);
            }
        }
        /// <summary>
        /// Counters and flags go back first so SpawnLevel, which also restores _progressionAt,
        /// starts the new level at z 0 with the first-platform rules.
        /// </summary>
        private void OnReset()
        {
            _currentZPos = 0;
            _spawningBlock = false;
            _firstPlatform = true;
            _firstProgressionPlatform = true;
            _platformCounter = 1;

            foreach (GameObject pillar in _pillars)
            {
                Destroy(pillar);
            }

            foreach (GameObject platform in _platforms)
            {
                Destroy(platform);
            }
    
            _platforms = new List<GameObject>();
            _pillars = new List<GameObject>();


            SpawnLevel();
        }

        /// <summary>
        /// Height falls linearly with z; with slope 35 the angle is 55 and tan 55 is about 1.43, so
        /// 10 units past _originalZ gives _originalY minus about 14.3.
        /// </summary>
        private float GetYPosition()
        {
            float angle = 90f - _slopeAngle;
            float distance = _currentZPos - _originalZ;

            float opposite = distance * Mathf.Tan(angle * Mathf.Deg2Rad);

            return _originalY - opposite;
        }
    }
}
