using UnityEngine;

public class AppsFlyerController : MonoBehaviour
{
    [SerializeField] string _devKey;
    [SerializeField] string _iOSKey;
    [SerializeField] string _androidKey;

    // Start is called before the first frame update
    void Start()
    {
    }
    private void OnEnable()
    {
        // Subscribed only while enabled and removed in OnDisable, so a disabled object gets no
        // purchase callbacks.
        IAPController.OnIAPPurchase += IAPPurchase;
    }
    private void OnDisable()
    {
        IAPController.OnIAPPurchase -= IAPPurchase;
    }
    private void IAPPurchase(string id)
    {
    }
}
