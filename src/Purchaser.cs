using UnityEngine;
using UnityEngine.Purchasing;

namespace LORBEVIA
{
	/// <summary>
	/// 課金オブジェクト
	/// </summary>
	public class Purchaser : SingletonMonoBehaviour<Purchaser>, IStoreListener
	{
		/// <summary>
		/// StoreControllerインスタンス
		/// </summary>
		private static IStoreController storeController = null;

		/// <summary>
		/// 拡張機能プロバイダ
		/// </summary>
		private static IExtensionProvider extensionProvider = null;

		/// <summary>
		/// GooglePlay Key
		/// </summary>
		private static readonly string GooglePlayPublicKey = 
 			"YOUR_GOOGLE_PLAY_PUBLIC_KEY";

		/// <summary>
		/// コインシリーズ
		/// </summary>
		public static readonly string[] CoinProductID = {
			"kintake_a",
			"kintake_b",
			"kintake_c",
			"kintake_d",
			"kintake_e",
			"kintake_f",
			"kintake_h",
		};

		/// <summary>
		/// 各ストアからコイン製品にアクセスするためのSKU与えたプロダクトID
		/// </summary>
		private static readonly IDs[] CoinProductIDs = {
			new IDs {
				{ "jp_velmelia_obsaria_lorbevia_kintake_a", AppleAppStore.Name },
				{ "jp_velmelia_obsaria_lorbevia_kintake_a", GooglePlay.Name },
			},
			new IDs {
				{ "jp_velmelia_obsaria_lorbevia_kintake_b", AppleAppStore.Name },
				{ "jp_velmelia_obsaria_lorbevia_kintake_b", GooglePlay.Name },
			},
			new IDs {
				{ "jp_velmelia_obsaria_lorbevia_kintake_c", AppleAppStore.Name },
				{ "jp_velmelia_obsaria_lorbevia_kintake_c", GooglePlay.Name },
			},
			new IDs {
				{ "jp_velmelia_obsaria_lorbevia_kintake_d", AppleAppStore.Name },
				{ "jp_velmelia_obsaria_lorbevia_kintake_d", GooglePlay.Name },
			},
			new IDs {
				{ "jp_velmelia_obsaria_lorbevia_kintake_e", AppleAppStore.Name },
				{ "jp_velmelia_obsaria_lorbevia_kintake_e", GooglePlay.Name },
			},
			new IDs {
				{ "jp_velmelia_obsaria_lorbevia_kintake_f", AppleAppStore.Name },
				{ "jp_velmelia_obsaria_lorbevia_kintake_f", GooglePlay.Name },
			},
			new IDs {
				{ "jp_velmelia_obsaria_lorbevia_kintake_h", AppleAppStore.Name },
				{ "jp_velmelia_obsaria_lorbevia_kintake_h", GooglePlay.Name },
			},
		};

		/// <summary>
		/// 購入完了イベント引数
		/// </summary>
		public class PurchaseEvent : UnityEngine.Events.UnityEvent<string>
		{

		}

		/// <summary>
		/// 購入完了通知に渡すデータ
		/// </summary>
		public PurchaseEvent purchaseEvent = new PurchaseEvent();

		/// <summary>
		/// 購入レシート
		/// </summary>
		[System.Serializable]
		private struct PurchaseReceipt
		{
			public string Store;
			public string TransactionID;
			public string Payload;
		}

		/// <summary>
		/// GooglePlay購入ペイロード
		/// </summary>
		[System.Serializable]
		private struct GooglePurchasePayload
		{
			public string json;
			public string signature;
		}

		/// <summary>
		/// レシート送信処理が実行中
		/// </summary>
		private bool isRunningSendProc = false;

		/// <summary>
		/// 承認待ち購入が確認済み
		/// </summary>
		private bool isConfirmPendingPurchase = false;

		/// <summary>
		/// レシート送信の通信状態
		/// </summary>
		private ConnectionState sendReceiptState;

		// Use this for initialization
		private void Start()
		{
			if (storeController == null)
			{
				InitializePurchasing();
			}
		}

		/// <summary>
		/// Ins the initialize purchasing.
		/// </summary>
		private void InitializePurchasing()
		{
			if (IsInitialized())
			{
				return;
			}

			// ソリューションの作り
			var module = StandardPurchasingModule.Instance();
			var builder = ConfigurationBuilder.Instance(module);

			// コイン製品ID登録
			builder.Configure<IGooglePlayConfiguration>().SetPublicKey(GooglePlayPublicKey);

			int size = CoinProductID.Length;
			for (int i = 0; i < size; ++i)
			{
				builder.AddProduct(CoinProductID[i], ProductType.Consumable, CoinProductIDs[i]);
			}

			// 購入処理の初期化
			UnityPurchasing.Initialize(this, builder);
		}

		/// <summary>
		/// 購入処理が初期化済み
		/// </summary>
		/// <returns></returns>
		public bool IsInitialized()
		{
			// インスタンスが作成してあれば購入可能
			return storeController != null && extensionProvider != null;
		}

		/// <summary>
		/// 何かを購入する処理
		/// </summary>
		public void BuySomething()
		{
		}

		/// <summary>
		/// 価格のID取得
		/// </summary>
		/// <param name="productId">Product Identifier.</param>
		public string GetPriceProductID(string productId)
		{
			if(IsInitialized()) {
				Product product = storeController.products.WithID(productId);
				return product.metadata.localizedPriceString;
			}

			return string.Empty;
		}

		/// <summary>
		/// 価格取得
		/// </summary>
		/// <param name="productId">Product Identifier.</param>
		public int GetPriceValue(string productId)
		{
			if (IsInitialized()) {
				Product product = storeController.products.WithID(productId);
				return (int)product.metadata.localizedPrice;
			}

			return 0;
		}

		/// <summary>
		/// Buies the product by product identifier.
		/// </summary>
		/// <param name="productId">Product Identifier.</param>
		public void BuyProductID(string productId)
		{
			try
			{
				if (IsInitialized())
				{
					// storeController から Product インスタンスを取得
					Product product = storeController.products.WithID(productId);

					// 購入対象の商品取得を確認
					if (product != null && product.availableToPurchase)
					{
						Utility.DebugLog(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

						// 商品の購入(非同期)

						// ゲストの場合などもゲストIDをそのまま付与して紐付けが可能
						string userId = SingletonMonoBehaviour<GameData>.instance.GetSaveLoadManager().GetSaveData.serverDataUser.user_id;

						string gameUserId = userId;
						storeController.InitiatePurchase(product, gameUserId);
					}
					else
					{
						Utility.DebugLog("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
					}
				}
				else
				{
					Utility.DebugLog("BuyProductID FAIL. Not initialized.");
				}
			}
			catch (System.Exception exception)
			{
				Utility.DebugLog("BuyProductID: FAIL. Exception during purchase. " + exception);
			}
		}

		/// <summary>
		/// Restores the purchases.
		/// </summary>
		public void RestorePurchases()
		{
			// 初期化できていなかったら処理しない
			if (!IsInitialized())
			{
				Utility.DebugLog("RestorePurchases FAIL. Not initialized.");
				return;
			}

			// リストを修復するコードはiOSとMacOSのアプリケーションを実行するのみ
			// アプリストアのユーザーのためにだけ必要とされる
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
			    Application.platform == RuntimePlatform.OSXPlayer)
			{
				Utility.DebugLog("RestorePurchases started ...");

				// IOSの基本的なストア拡張機能の取得
				var apple = extensionProvider.GetExtension<IAppleExtensions>();

				// リストア処理を実行
				apple.RestoreTransactions((result) =>
				{
					// ここで保留中の購入処理を解決する
					Utility.DebugLog("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				});
			}
			else
			{
				Utility.DebugLog("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			}
		}

		// IStoreListener IMPLEMENTATION ------------------------------------

		/// <summary>
		/// 購入処理初期化完了通知
		/// </summary>
		/// <param name="controller">Controller.</param>
		/// <param name="extensions">Extensions.</param>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Utility.DebugLog("OnInitialized: PASS.");
			storeController = controller;

			extensionProvider = extensions;
		}

		/// <summary>
		/// 購入処理初期化失敗通知
		/// </summary>
		/// <param name="failureReason">Failure reason.</param>
		public void OnInitializeFailed(InitializationFailureReason failureReason)
		{
			Utility.DebugLog("OnInitializeFailed: FAIL. InitializationFailureReason: " + failureReason);
		}

		/// <summary>
		/// 購入完了通知
		/// </summary>
		/// <returns>The purchase.</returns>
		/// <param name="args">Arguments.</param>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			string productId = args.purchasedProduct.definition.id;

			Utility.DebugLog("ProcessPurchase : " + productId);

			// オフライン時のケアはとりあえずしない

			// コインシリーズのみ
			int productIdSize = CoinProductID.Length;
			for (int i = 0; i < productIdSize; ++i)
			{
				if (productId == CoinProductID[i])
				{
					// レシート作成
					string skuId = args.purchasedProduct.definition.storeSpecificId;

					// 購入レシート取得
					PurchaseReceipt receipt = JsonUtility.FromJson<PurchaseReceipt>(args.purchasedProduct.receipt);

					// googleplayは見く署名をjsonにしてさらにシグネチャを付与
					GooglePurchasePayload payload = JsonUtility.FromJson<GooglePurchasePayload>(receipt.Payload);

					// json側をbase64
					byte[] bytes = System.Text.Encoding.UTF8.GetBytes(payload.json);
					string receiptBase64 = System.Convert.ToBase64String(bytes);

					// サーバと同一の署名コードにするためにと改行コードを削除
					string signature = payload.signature.Replace("\r", string.Empty).Replace("\n", string.Empty);

					// コルーチン起動
					StartCoroutine(SendReceiptProc(args.purchasedProduct, skuId, receiptBase64, signature));
				}
			}

			// 購入はレシート送信の成功後に確定させるので保留を返す
			return PurchaseProcessingResult.Pending;
		}

		/// <summary>
		/// 購入失敗通知
		/// </summary>
		/// <param name="product">Product.</param>
		/// <param name="failureReason">Failure reason.</param>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			Utility.DebugLogFormat("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason);
			
			purchaseEvent.RemoveAllListeners();
		}

		/// <summary>
		/// レシートの送信処理
		/// </summary>
		/// <param name="product">プロダクトインスタンス</param>
		/// <param name="skuId">SKUID</param>
		/// <param name="receipt">レシート</param>
		/// <param name="signature">署名</param>
		/// <returns>コルーチン用列挙値</returns>
		private System.Collections.IEnumerator SendReceiptProc(Product product, string skuId, string receipt, string signature)
		{
			if (isRunningSendProc)
			{
				yield break;
			}
			isRunningSendProc = true;

			// 課金中にしておく
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(true);
			isConfirmPendingPurchase = false;

			// レシートの送信処理
			SendReceiptCreate(skuId, receipt, signature);

			yield return null;

			while (sendReceiptState == ConnectionState.Request)
			{
				yield return null;
			}

			// 承認待ち購入が存在した
			if (isConfirmPendingPurchase)
			{
				// 承認待ち購入が確認されたら販売完了
				purchaseEvent.Invoke(skuId);
			}
			
			// 送信成功
			if (sendReceiptState == ConnectionState.Success)
			{
				// 商品を実際に購入する処理を完了させる場合は ProcessPurchase から PurchaseProcessingResult.Pending を返した後で呼び出す
				storeController.ConfirmPendingPurchase(product);
				
			}

			// 課金中終了
			SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting(false);

			isRunningSendProc = false;
		}

		/// <summary>
		/// レシートの作成通知
		/// </summary>
		/// <param name="skuId">SKUID</param>
		/// <param name="receipt">レシート</param>
		/// <param name="signature">署名</param>
		private void SendReceiptCreate(string skuId, string receipt, string signature)
		{
			sendReceiptState = ConnectionState.Request;

			SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			string username = saveData.serverDataUser.user_id;
			string time = Utility.GetNowUnixTime().ToString();
			string version = Application.version;
			string os = Utility.GetOSString();
			string postJson = JsonUtility.ToJson(new ServerDataBaseFormat.SendReceiptCreate()
				{
					time = (int)Utility.GetNowUnixTime(),
					access_token = SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken,
					sku_id = skuId,
					receipt = receipt,
					signature = signature,
				}, true);
			string gameSecret = saveData.serverDataSecret;

			ServerConnectionHandler serverConnection = GetComponent<ServerConnectionHandler>();
			serverConnection.SendData(
				"receipt/create"
			, gameSecret
			, username
			, time
			, version
			, os
			, postJson
            , OnCompleteSendReceiptCreate
			, OnCompleteFailure
			, ConnectionErrorDialogType.OkRetry
			, true);
		}

		/// <summary>
		/// レシートの送信
		/// </summary>
		/// <param name="resultCode">結果のコード</param>
		/// <param name="msg">メッセージ</param>
		/// <param name="json">結果のjson</param>
		private void OnCompleteSendReceiptCreate(string resultCode, string msg, string json)
		{
            Utility.DebugLog("## Send Receipt Finish.");

            // サーバ情報にある処理種別を挿入
            sendReceiptState = ConnectionState.Success;

            if (int.Parse(resultCode) != 1)
            {
                ServerConnectionHandler.ShowServerErrorDialog(int.Parse(resultCode), false);
                return;
            }

            // アイテムのデータ
            if (json == null)
			{
				return;
			}

            Utility.DebugLog("## purchase Reqponse : \n" + json);

			// 購入記録
			ServerDataBaseFormat.ResponseReceiptCreate res = JsonUtility.FromJson<ServerDataBaseFormat.ResponseReceiptCreate>(json);

			// セーブデータに変更を適用する
			SaveLoadManager.SaveData saveData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			
			// ユーザ情報をまずアプリケーション側に格納
			saveData.ApplyUserData(res.user);
			
			// 所持しているアイテムの上書き
			saveData.serverDataItems = res.items;
			
			// ユーザ情報とアイテムの情報が入ったセーブデータを永続化メモリに保存
			SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

			// 承認待ち購入状態で購入履歴が作成された時のステータスは承認あり
			int status = res.status;
			if (status != 0)
			{
				isConfirmPendingPurchase = true;
			}
		}

		/// <summary>
		/// 通信失敗
		/// </summary>
		/// <param name="errorMsg">検索エラーメッセージ.</param>
		private void OnCompleteFailure(string errorMsg)
		{
			Utility.DebugLog("## Send Receipt Error.");

			sendReceiptState = ConnectionState.Error;
		}
	}
}
