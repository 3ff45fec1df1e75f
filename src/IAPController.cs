/*
 * Keeps an in-memory catalog of billing products and passes completed purchases on to listeners.
 * Awake asks the billing plugin for the products listed in its settings, and the reply comes back
 * later through events that are subscribed only while the component is enabled. A successful reply
 * replaces _products, which GetProduct searches by identifier, and a verified, purchased
 * transaction raises OnIAPPurchase with its product identifier.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class IAPController : MonoSingleton<IAPController> {
  public delegate void IAPEvent(string id);

  /// <summary>
  /// Receives only the product identifier, so listeners must map it to a reward themselves.
  /// </summary>
  public static event IAPEvent OnIAPPurchase;

  /// <summary>
  /// Stays null until a products request succeeds; an error reply leaves it as it was.
  /// </summary>
  private BillingProduct[] _products;

  protected override void Awake(){
    base.Awake();
    RequestBillingProducts();
  }

  private void RequestBillingProducts (){
    NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
  }

  private void OnEnable (){
    // Handlers are removed in OnDisable, so replies arriving while disabled are not handled.
    Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
    Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
    Billing.DidFinishRestoringPurchasesEvent += OnDidFinishRestoringPurchases;
  }

  private void OnDisable (){
    Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
    Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
    Billing.DidFinishRestoringPurchasesEvent -= OnDidFinishRestoringPurchases;
  }

  private void OnDidFinishProductsRequest(BillingProduct[] regProductsList, string error){
    if (error != null) {
      if (Debug.isDebugBuild) {
        Debug.Log ("IAP: Error");
      }
    }else {
      _products = regProductsList;

      if (Debug.isDebugBuild) {
        foreach (var item in _products) {
          Debug.Log (item.Name+" -- "+item.Price);
        }
      }
    }
  }

  private void OnDidFinishTransaction(BillingTransaction transaction){
    // All three checks must pass; for example a purchased but unverified transaction raises no
    // event.
    if (transaction != null
      && transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS
      && transaction.TransactionState == eBillingTransactionState.PURCHASED) {
      if (OnIAPPurchase != null) {
        OnIAPPurchase (transaction.ProductIdentifier);
      }
    }
  }

  private void OnDidFinishRestoringPurchases(BillingTransaction[] transactions, string error){
    // Restored transactions are only logged here and never raise OnIAPPurchase.
    Debug.Log(string.Format("Received restore purchases response. Error = {0}.", error.GetPrintableString()));

    if (transactions != null) {
      Debug.Log(string.Format("Count of transaction information received = {0}.", transactions.Length));
      
      foreach (BillingTransaction _transaction in transactions)
      {
        Debug.Log("Product Identifier = " + _transaction.ProductIdentifier);
        Debug.Log("Transaction State = " + _transaction.TransactionState);
        Debug.Log("Verification State = " + _transaction.VerificationState);
        Debug.Log("Transaction Date[UTC] = " + _transaction.TransactionDateUTC);
        Debug.Log("Transaction Date[Local] = " + _transaction.TransactionDateLocal);
        Debug.Log("Transaction Identifier = " + _transaction.TransactionIdentifier);
        Debug.Log("Transaction Receipt = " + _transaction.TransactionReceipt);
        Debug.Log("Error = " + _transaction.Error.GetPrintableString());
      }
    }
  }

  public void BuyItem (BillingProduct product) {
    // Products already owned return here, with no purchase attempt and no log line.
    if (NPBinding.Billing.IsProductPurchased(product)) {
      return;
    }

    NPBinding.Billing.BuyProduct(product);

    Debug.Log ("Purchase in Progress");
  }

  public void RestorePurchases (){
    NPBinding.Billing.RestorePurchases();
  }

  public BillingProduct GetProduct (string id){
    // Null means either the catalog has not arrived yet or no identifier matches; with duplicate
    // identifiers the first one wins.
    if (_products == null) {
      return null;
    }
    foreach (var item in _products) {
      if (item.ProductIdentifier == id) {
        return item;
      }
    }
    return null;
  }
}
