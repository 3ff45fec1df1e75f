using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows each theme of the store as locked or not and dresses the ball in the chosen theme.
/// </summary>
public class StoreController : MonoSingleton<StoreController>
{
    [SerializeField] private StoreItem[] _storeItems;
    // One lock image per store item, in the same order.
    [SerializeField] private GameObject[] _lockImages;
    [SerializeField] private Renderer _ball;

    private void Start()
    {
        UpdateStore();
    }

    private void OnEnable()
    {
        ChestController.OnSelect += OnSelect;
    }

    private void OnDisable()
    {
        ChestController.OnSelect -= OnSelect;
    }

    private void OnSelect(string name)
    {
        UpdateStore();
    }

    public void UpdateStore()
    {
        PersistenceEngine persistence = MonoSingleton<PersistenceEngine>.Instance;
        Dictionary<string, StoreItemData> items = persistence.StoreItems;

        for (int i = 0; i < _storeItems.Length; i++)
        {
            _lockImages[i].SetActive(items[_storeItems[i].Name].Locked);

            if (_storeItems[i].Name == persistence.ChosenTheme)
            {
                _ball.material = _storeItems[i].Prefab.GetComponent<Renderer>().sharedMaterial;
            }
        }
    }
}
