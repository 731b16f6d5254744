using System.Linq;
using App.Data;
using App.Models;
using App.Views.Meta;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 20: the shop offers the root's items, sells what the resources cover and applies it. Also builds the shop's
/// scene objects (gaps.md §9 row 9) for the other map tests.
/// </summary>
public class ShopTests : GameTest
{
	int _fogCleared;
	int _redrawRequests;
	Item _added;

	void OnFogCleared()
	{
		_fogCleared++;
	}

	void OnRedrawRequest()
	{
		_redrawRequests++;
	}

	void OnItemAdded(Item item)
	{
		_added = item;
	}

	/// <summary>"ShopScreen" with its two item cards and "BottomButton"; every button clicks through a Button.</summary>
	internal static GameObject BuildShop()
	{
		var screen = new GameObject("ShopScreen");
		foreach (var name in new[] { "Item1", "Item2" })
		{
			var item = "ShopScreen/" + name;
			BootScene.Put<RectTransform>(item).anchoredPosition = new Vector2(name == "Item1" ? -300 : 300, 10);
			foreach (var text in new[] { "Name", "DescGame", "DescFiction", "PriceCounter" })
				BootScene.Put<Text>(item + "/" + text);
			BootScene.Put<Image>(item + "/PriceIcon1");
			BootScene.Put<Image>(item + "/PriceIcon2");
			BootScene.Put<Button>(item + "/BuyButtonSelect");
			BootScene.Put<TargetedUI>(item + "/BuyButtonSelect");
		}
		BootScene.Put<Button>("ShopScreen/Item2/CloseButton");
		BootScene.Put<TargetedUI>("ShopScreen/Item2/CloseButton");
		BootScene.Put<Button>("BottomButton/Button");
		BootScene.Put<TargetedUI>("BottomButton/Button");
		BootScene.Put<BoxCollider>("BottomButton/Button");
		BootScene.Put<Text>("BottomButton/Button/Name");
		return screen;
	}

	internal static void Click(GameObject root, string path)
	{
		root.transform.Find(path).GetComponent<Button>().onClick.Invoke();
	}

	static string Text(GameObject root, string path)
	{
		return root.transform.Find(path).GetComponent<Text>().text;
	}

	/// <summary>A shop as MetaGameController starts it, on a root holding the given object, shown once the root is drawn.</summary>
	static GameObject OpenShop(StaticData sd, Model m, ViewModel vm, MetaObjectType rootType)
	{
		var screen = BuildShop();
		var shop = new GameObject("meta").AddComponent<ShopController>();
		shop.Init();
		shop.Disable();
		shop.Enable();
		m.MetaModel.Tree.RootNode.MetaObject = new MetaObject { Data = sd.GetMetaObjectData(rootType) };
		m.MetaModel.Tree.FireRootUpdated();
		vm.NewRootDrawed.Invoke();
		EngineLoop.RunFrames(2);
		return screen;
	}

	[Fact]
	public void ShopOffersTheRootsItemsAndSellsOnlyWhatTheResourcesCover()
	{
		var sd = MetaTreeTests.StartGame(Complexity.Medium, out var m, out var vm);
		var fogged = m.MetaModel.Tree.Rows[1][0];
		fogged.MetaObject = new MetaObject { Data = sd.GetMetaObjectData(MetaObjectType.Golgi), WithFog = true };
		vm.FogCleared.AddListener(OnFogCleared);
		vm.RedrawMetaObjectRequest.AddListener(OnRedrawRequest);
		m.ItemAddedEvent.AddListener(OnItemAdded);
		var screen = OpenShop(sd, m, vm, MetaObjectType.Ribosome);

		// A ribosome offers the fog marker (5 s of outrun time) and the signal peptide (10 proteins, none owned).
		Assert.True(screen.activeSelf);
		Assert.Equal("Ribosome", Text(GameObject.Find("BottomButton"), "Button/Name"));
		Assert.Equal(new[] { ItemType.RevealFog, ItemType.IncreaseObjectWeight }, m.MetaModel.AvailableItems.Select(i => i.Data.Type));
		Assert.Equal("Fluorescent marker", Text(screen, "Item1/Name"));
		Assert.Equal("5", Text(screen, "Item1/PriceCounter"));
		Assert.True(screen.transform.Find("Item1/PriceIcon2").GetComponent<Image>().enabled);
		Assert.Equal("Organelles weigh 1 more on the route map", Text(screen, "Item2/DescGame"));
		Assert.True(screen.transform.Find("Item1/BuyButtonSelect").GetComponent<Button>().interactable);
		Assert.False(screen.transform.Find("Item2/BuyButtonSelect").GetComponent<Button>().interactable);

		Click(screen, "Item2/BuyButtonSelect");
		Assert.Empty(m.Items);
		Assert.Equal(0f, m.Resources.Points);
		Assert.True(screen.activeSelf);

		var time = m.Resources.Time;
		Click(screen, "Item1/BuyButtonSelect");
		Assert.Equal(time - 5, m.Resources.Time);
		var item = Assert.Single(m.Items);
		Assert.Same(item, _added);
		Assert.Equal(ItemType.RevealFog, item.Data.Type);
		Assert.Equal(1, m.ItemsCount[ItemType.RevealFog]);
		Assert.True(item.WasApplied);
		Assert.False(fogged.MetaObject.WithFog);
		Assert.Equal(1, _fogCleared);
		Assert.Equal(1, _redrawRequests);
		// One purchase per root: the shop closes and its button no longer opens it.
		Assert.False(screen.activeSelf);
		Click(GameObject.Find("BottomButton"), "Button");
		Assert.False(screen.activeSelf);
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
	}

	[Fact]
	public void TutorialShopOffersOnlyTheSpeedItemAndStaysHiddenUntilTheFirstRacing()
	{
		var sd = MetaTreeTests.StartGame(Complexity.Easy, out var m, out var vm);
		var screen = OpenShop(sd, m, vm, MetaObjectType.Ribosome);

		Assert.Equal(ItemType.IncreaseAverageSpeed, Assert.Single(m.MetaModel.AvailableItems).Data.Type);
		Assert.False(screen.activeSelf);
		Click(GameObject.Find("BottomButton"), "Button");
		Assert.False(screen.activeSelf);

		m.GameplaySteps.Push(new GameStep());
		m.MetaModel.Tree.FireRootUpdated();
		vm.NewRootDrawed.Invoke();
		Assert.True(screen.activeSelf);
		// A single item shows on the second card, centred.
		Assert.False(screen.transform.Find("Item1").gameObject.activeSelf);
		Assert.Equal("Motor protein", Text(screen, "Item2/Name"));
		Assert.Equal(new Vector2(0, 10), screen.transform.Find("Item2").GetComponent<RectTransform>().anchoredPosition);
	}
}
