// Stand-in for the rest of the VoxelBusters native-plugins package: the device's store, game
// services, share sheet and review prompt, none of which can be had here. The store answers on a
// later frame, as a real one does, and answers unpaid: a purchase fails, a restore finds nothing,
// and only a test's own call to AcceptPayment lets one product be bought. The leaderboard keeps
// each player's best score for as long as the scene lives.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    /// <summary>
    /// The plugin's object in the scene: it holds the services and delivers the store's answers.
    /// </summary>
    public class NPBinding : MonoBehaviour
    {
        static NPBinding _instance;

        readonly List<Action> _answers = new List<Action>();
        readonly Billing _billing = new Billing();
        readonly GameServices _gameServices = new GameServices();

        static NPBinding Instance
        {
            get
            {
                if (_instance == null) _instance = new GameObject("NPBinding").AddComponent<NPBinding>();
                return _instance;
            }
        }

        public static Billing Billing { get { return Instance._billing; } }
        public static GameServices GameServices { get { return Instance._gameServices; } }
        public static Sharing Sharing { get { return new Sharing(); } }
        public static UI UI { get { return new UI(); } }
        public static Utility Utility { get { return new Utility(); } }

        internal static void Later(Action answer)
        {
            Instance._answers.Add(answer);
        }

        void Update()
        {
            Action[] answers = _answers.ToArray();
            _answers.Clear();
            foreach (Action answer in answers) answer();
        }
    }

    public static class NPSettings
    {
        public static BillingSettings Billing { get; } = new BillingSettings();
    }

    public class BillingSettings
    {
        /// <summary>
        /// The products configured for the game.
        /// </summary>
        public BillingProduct[] Products;
    }

    public class BillingProduct
    {
        public string Name { get; set; }
        public string Price { get; set; }
        public string ProductIdentifier { get; set; }
    }

    public enum eBillingTransactionState
    {
        PURCHASED,
        FAILED,
        RESTORED,
        REFUNDED
    }

    public enum eBillingTransactionVerificationState
    {
        NOT_CHECKED,
        SUCCESS,
        FAILED
    }

    public class BillingTransaction
    {
        public string ProductIdentifier { get; set; }
        public eBillingTransactionState TransactionState { get; set; }
        public eBillingTransactionVerificationState VerificationState { get; set; }
        public DateTime TransactionDateUTC { get; set; }
        public DateTime TransactionDateLocal { get; set; }
        public string TransactionIdentifier { get; set; }
        public string TransactionReceipt { get; set; }
        public string Error { get; set; }
    }

    public class Billing
    {
        public static event Action<BillingProduct[], string> DidFinishRequestForBillingProductsEvent;
        public static event Action<BillingTransaction> DidFinishProductPurchaseEvent;
        public static event Action<BillingTransaction[], string> DidFinishRestoringPurchasesEvent;

        readonly HashSet<string> _paymentAccepted = new HashSet<string>();
        readonly HashSet<string> _purchased = new HashSet<string>();

        /// <summary>
        /// Answers with the products asked for; a request for none fails.
        /// </summary>
        public void RequestForBillingProducts(BillingProduct[] products)
        {
            NPBinding.Later(() =>
            {
                bool none = products == null || products.Length == 0;
                if (DidFinishRequestForBillingProductsEvent != null) DidFinishRequestForBillingProductsEvent(none ? null : products, none ? "no products requested" : null);
            });
        }

        public void BuyProduct(BillingProduct product)
        {
            string id = product == null ? null : product.ProductIdentifier;
            NPBinding.Later(() =>
            {
                bool paid = id != null && _paymentAccepted.Contains(id);
                if (paid) _purchased.Add(id);
                Debug.Log("Store: purchase of " + id + (paid ? " paid" : " not paid"));
                if (DidFinishProductPurchaseEvent != null) DidFinishProductPurchaseEvent(Transaction(id, paid ? eBillingTransactionState.PURCHASED : eBillingTransactionState.FAILED));
            });
        }

        public bool IsProductPurchased(BillingProduct product)
        {
            return product != null && _purchased.Contains(product.ProductIdentifier);
        }

        public void RestorePurchases()
        {
            NPBinding.Later(() =>
            {
                if (DidFinishRestoringPurchasesEvent != null) DidFinishRestoringPurchasesEvent(_purchased.Select(id => Transaction(id, eBillingTransactionState.RESTORED)).ToArray(), null);
            });
        }

        /// <summary>
        /// For tests only: the store takes the player's payment for this product from now on.
        /// </summary>
        public void AcceptPayment(string productId)
        {
            _paymentAccepted.Add(productId);
        }

        static BillingTransaction Transaction(string id, eBillingTransactionState state)
        {
            bool failed = state == eBillingTransactionState.FAILED;
            return new BillingTransaction
            {
                ProductIdentifier = id,
                TransactionState = state,
                VerificationState = failed ? eBillingTransactionVerificationState.FAILED : eBillingTransactionVerificationState.SUCCESS,
                TransactionDateUTC = DateTime.UtcNow,
                TransactionDateLocal = DateTime.Now,
                TransactionIdentifier = failed ? null : Guid.NewGuid().ToString(),
                Error = failed ? "payment not made" : null
            };
        }
    }

    public enum eLeaderboardTimeScope
    {
        TODAY,
        WEEK,
        ALL_TIME
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            // Sign-in succeeds at once and calls back on the same frame. The real plugin signs in
            // through the platform's game service, which answers asynchronously and can fail.
            IsAuthenticated = true;
            Debug.Log("GameServices: local player signed in");
            onCompletion(true, null);
        }
    }

    public class GameServices
    {
        readonly Dictionary<string, long> _bestScores = new Dictionary<string, long>();

        public LocalUser LocalUser { get; } = new LocalUser();

        public void ReportScoreWithGlobalID(string leaderboardId, long score, Action<bool, string> onCompletion)
        {
            long best;
            if (!_bestScores.TryGetValue(leaderboardId, out best) || score > best) _bestScores[leaderboardId] = score;
            Debug.Log("GameServices: score " + score + " reported to " + leaderboardId);
            onCompletion(true, null);
        }

        public void ShowLeaderboardUIWithGlobalID(string leaderboardId, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            long best;
            Debug.Log("GameServices: leaderboard " + leaderboardId + " (" + timeScope + "): "
                + (_bestScores.TryGetValue(leaderboardId, out best) ? "local player " + best : "no scores"));
            onCompletion(null);
        }
    }

    public enum eShareResult
    {
        CLOSED
    }

    public class ShareSheet
    {
        internal bool ScreenShot;

        public string Text { get; set; }

        public void AttachScreenShot()
        {
            ScreenShot = true;
        }
    }

    public class Sharing
    {
        public void ShowView(ShareSheet shareSheet, Action<eShareResult> onCompletion)
        {
            // No sheet appears here: the text is only logged, and the callback fires at once with
            // CLOSED. The real plugin opens the platform's share sheet and reports only when the
            // player leaves it.
            Debug.Log("Sharing: " + shareSheet.Text + (shareSheet.ScreenShot ? " [screenshot attached]" : ""));
            onCompletion(eShareResult.CLOSED);
        }
    }

    public class UI
    {
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    public class RateMyApp
    {
        public void AskForReviewNow()
        {
            Debug.Log("RateMyApp: review requested");
        }
    }

    public class Utility
    {
        public RateMyApp RateMyApp { get; } = new RateMyApp();
    }
}

namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        public static string GetPrintableString(this string value)
        {
            return value ?? "null";
        }
    }
}

namespace VoxelBusters.UASUtils
{
    /// <summary>
    /// Named by IAssetStoreProduct; nothing here uses it.
    /// </summary>
    public class AssetStoreProduct
    {
    }
}
