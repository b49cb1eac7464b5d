// Scene "MainGame", part: the shop and payments. The payment managers (PaymentManager with the
// Google Play payment object it makes, IapMng, ShopManager) are scene objects that keep themselves
// across scene loads; the shop window (ShopListController) is a prefab that the HUD's shop button
// opens (GameUI.prefShopList = ShopListPrefab()).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class MainGameShop
	{
		public static void Build()
		{
			if (Make.Kept("PaymentManager")) return;
			Payment();
			Make.Root("IapMng").Add<IapMng>();
			Make.Root("ShopManager").Add<ShopManager>();
		}

		/// <summary>PaymentManager: makes its AndroidPayment and sets the store up in Awake.</summary>
		public static void Payment()
		{
			Make.Root("PaymentManager").Add<PaymentManager>();
		}

		/// <summary>The shop window prefab (ShopListController).</summary>
		public static GameObject ShopListPrefab()
		{
			GameObject view = ShopListView();
			GameObject plate = PlatePrefab();
			GameObject monsterPlate = MonsterPlatePrefab();
			return Make.Prefab("ShopList", p => p.Add<ShopListController>(c =>
			{
				c.prefShopList = view;
				c.prefShopListPlate = plate;
				c.prefShopListMonsterPlate = monsterPlate;
			}));
		}

		/// <summary>The window: header (coins, +, info), the two tabs, the reset time, the list, back.</summary>
		static GameObject ShopListView()
		{
			return Make.Prefab("ShopListView", p =>
			{
				p.At("bg").Image("shop_bg");
				ShopListView v = p.Add<ShopListView>();
				p.At("header/coin").Image("coin");
				v.coinNumText = p.At("header/coin/Text_00").Text();
				v.coinPlusBtn = p.At("header/coin/btn_plus").Button();
				v.infoBtn = p.At("header/btn_info").Button();
				v.infoExclImg = p.At("header/btn_info/excl").Image("excl");

				// Both tabs start on; Open turns the second off, so the first (btn_special) shows the
				// special list, and its value change switches the lists.
				GameObject tgl = p.At("tab/tglGroup");
				v.tglGroup = tgl.Add<ToggleGroup>();
				foreach (string name in new[] { "btn_special", "btn_coin" })
				{
					Toggle t = tgl.At(name).Toggle(true);
					tgl.At(name).Image(name);
					t.m_Group = v.tglGroup;
					tgl.At(name + "/Text_00").Text();
				}
				v.coinExclImg = tgl.At("btn_coin/excl").Image("excl");
				v.specialExclImg = tgl.At("btn_special/excl").Image("excl");

				p.At("time/Text_00").Text();
				v.lestTimeText = p.At("time/Text_01").Text();
				// OnTwice/OnMealStrom/OnMonsterBuy find the controller five parents above a plate.
				v.plateRoot = p.At("scroll/Viewport/Content").transform;
				v.backBtn = p.At("footer/btn_back").Button();
			});
		}

		/// <summary>A row: a coin pack, x2/x3 or the maelstrom.</summary>
		static GameObject PlatePrefab()
		{
			GameObject view = Make.Prefab("ShopListPlateView", p =>
			{
				ShopListPlateView v = p.Add<ShopListPlateView>();
				v.iconImg = p.At("icon").Image("plate");
				v.thumbnailRoot = p.At("thumbnail").transform;
				p.At("thumbnail").Image();
				v.itemNameText = p.At("name").Text();
				v.goodsText = p.At("goods").Text();
				v.buyBtn = p.At("btn_buy").Button();
				v.coinImg = p.At("btn_buy/coin").Image("coin");
				v.priceText = p.At("btn_buy/Text_00").Text();
				v.coinBuyBtn = v.buyBtn;
			});
			return Make.Prefab("ShopListPlate", p => p.Add<ShopListPlateController>().prefShopList = view);
		}

		/// <summary>A daily monster row: thumbnail, name, attack, skill icons, price.</summary>
		static GameObject MonsterPlatePrefab()
		{
			GameObject view = Make.Prefab("ShopListMonsterPlateView", p =>
			{
				ShopListMonsterPlateView v = p.Add<ShopListMonsterPlateView>();
				v.thumbnailRoot = p.At("thumbnail").transform;
				v.nameText = p.At("name").Text();
				v.atkText = p.At("atk").Text();
				v.skillIcon = new MonsterSkillIconView[4];
				for (int i = 0; i < v.skillIcon.Length; i++)
					v.skillIcon[i] = new MonsterSkillIconView { IconImg = p.At("skill/icon" + i).Image(), IconText = p.At("skill/icon" + i + "/Text_00").Text() };
				v.buyBtn = p.At("btn_buy").Button();
				v.coinImg = p.At("btn_buy/coin").Image("coin");
				v.coinText = p.At("btn_buy/Text_00").Text();
			});
			GameObject thumb = MainGameMonsters.ThumbnailPrefab();
			GameObject composition = MainGameMonsters.CompositionPrefab();
			GameObject acquisition = MainGameMonsters.AcquisitionPrefab();
			return Make.Prefab("ShopListMonsterPlate", p => p.Add<ShopListMonsterPlateController>(c =>
			{
				c.prefShopMonsterPlate = view;
				c.prefMonsterThumbnail = thumb;
				c.prefMonsterComposition = composition;
				c.prefMonsterAcquisition = acquisition;
				c.m_CanvasRoot = p.transform;
			}));
		}
	}
}
