using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ChestController : MonoBehaviour
{
    [SerializeField] GameObject _lockedChestButton;
    [SerializeField] GameObject _unlockedChestButton;
    [SerializeField] GameObject _remindButton;
    [SerializeField] GameObject _chestWindow;
    [SerializeField] GameObject _claimScreen;
    [SerializeField] GameObject _remindScreen;
    [SerializeField] GameObject _previewBall;

    [SerializeField] StoreItem[] _prizes;
    StoreItem _selectedPrize;

    public delegate void StoreItemEvent(string name);
    public static event StoreItemEvent OnSelect;

    List<StoreItem> _cleanedUpPrizes;

    void Awake()
    {
        _cleanedUpPrizes = new List<StoreItem>();
        // Only items still locked in storage are kept, looked up by Name.
        for (int i = 0; i < _prizes.Length; i++)
        {
            if (MonoSingleton<PersistenceEngine>.Instance.StoreItems[_prizes[i].Name].Locked)
                _cleanedUpPrizes.Add(_prizes[i]);
        }
    }

    private void OnEnable()
    {
        // Every enable starts with all popups hidden, whatever state they were left in.
        _chestWindow.SetActive(false);
        _claimScreen.SetActive(false);
        _remindScreen.SetActive(false);

        // Strictly before today: a date stamped at any time today keeps the chest locked until the
        // next calendar day. With no prize left to give it stays locked.
        if (MonoSingleton<PersistenceEngine>.Instance.FreeRewardUnlockDate < System.DateTime.Today && _cleanedUpPrizes.Count > 0)
        {
            _lockedChestButton.SetActive(false);
            _unlockedChestButton.SetActive(true);
        }
        else
        {
            _lockedChestButton.SetActive(true);
            _unlockedChestButton.SetActive(false);
        }
        if(!MonoSingleton<OneSignalController>.Instance.HasBeenPromptedForPermission())
        {
            _remindButton.SetActive(true);
        }
        else
            _remindButton.SetActive(false);
    }

    bool ChestAvailable()
    {
        return MonoSingleton<PersistenceEngine>.Instance.FreeRewardUnlockDate == System.DateTime.Today;
    }

    public void ButtonOpenChest()
    {
        // Scaling to zero before activating lets both panels pop in from nothing with the OutBack
        // overshoot.
        _chestWindow.transform.localScale = Vector3.zero;
        _claimScreen.transform.localScale = Vector3.zero;
        _chestWindow.SetActive(true);
        _claimScreen.SetActive(true);
        _chestWindow.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
        _claimScreen.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
        // Chosen on open, not on claim; the int Random.Range excludes its maximum, so every kept
        // prize can come up. The chest only opens while the list holds one.
        _selectedPrize = _cleanedUpPrizes[Random.Range(0, _cleanedUpPrizes.Count)];
        // Copies the prefab renderer's shared material onto the preview ball so it looks like the
        // prize.
        _previewBall.GetComponent<Renderer>().material = _selectedPrize.Prefab.GetComponent<Renderer>().sharedMaterial;
    }

    public void ButtonClaim()
    {
        _remindScreen.transform.localScale = Vector3.zero;
        // The remind screen appears only after the claim screen has finished shrinking.
        _claimScreen.transform.DOScale(Vector3.zero, 0.1f).OnComplete(() =>
        {
            _remindScreen.SetActive(true);
            _remindScreen.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
        });

        // The buttons flip straight away, matching what OnEnable will compute once the date below
        // is stamped.
        _lockedChestButton.SetActive(true);
        _unlockedChestButton.SetActive(false);
        MonoSingleton<PersistenceEngine>.Instance.StoreItemUnlock(_selectedPrize.AchievementID);
        MonoSingleton<PersistenceEngine>.Instance.ChosenTheme = _selectedPrize.Name;
        // Checked because the event is null when no listener is subscribed.
        if (OnSelect != null)
            OnSelect.Invoke(_selectedPrize.Name);
        // For example, claiming at 15:00 stores a time later than today's midnight, so the test in
        // OnEnable fails until tomorrow.
        MonoSingleton<PersistenceEngine>.Instance.FreeRewardUnlockDate = System.DateTime.Now;

    }

    public void ButtonClose()
    {
        // Deactivation waits for the shrink to complete so the window stays visible while it
        // animates.
        _chestWindow.transform.DOScale(Vector3.zero, 0.1f).OnComplete(() =>
         {
             _chestWindow.SetActive(false);
         });
    }

    public void ButtonRemind()
    {
        _chestWindow.transform.DOScale(Vector3.zero, 0.1f).OnComplete(() =>
        {
            _chestWindow.SetActive(false);
        });
        // Once prompted, the next OnEnable hides the remind button.
        MonoSingleton<OneSignalController>.Instance.PromptForPermission();
    }

}
