using UnityEngine;

/// <summary>
/// A platform of the level. Instantiate copies no references, so its parts are found by child
/// index: child 3 is the speed booster. Once the ball is far enough past it, it asks for a new
/// platform at the far end and is destroyed.
/// </summary>
public class PlatformController : MonoBehaviour
{
    public delegate void PlatformEvent(GameObject platform);
    public static event PlatformEvent OnCleanup;

    [SerializeField] private float _cleanupDistance = 15f;

    public void EnableSpeedBooster()
    {
        transform.GetChild(3).gameObject.SetActive(true);
    }

    private void Update()
    {
        if (MonoSingleton<GameController>.Instance.Ball.transform.position.z - transform.position.z > _cleanupDistance)
        {
            if (OnCleanup != null)
            {
                OnCleanup(gameObject);
            }
            Destroy(gameObject);
        }
    }
}
