using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityIAP;
using Xunit;

// The calls the game offers its own code that need the game running: each a scenario on a
// started game in a fresh process.
public class CallsTests
{
	static GlobalObjects GO
	{
		get { return GlobalObjects.Instance; }
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// A placeholder sprite pack (a folder) and texture in a folder of their own, which the engine then
	// reads; once loaded, they are kept when the files are gone.
	static void LoadsOnceThenCaches(Host host)
	{
		string dir = Play.NewData();
		Directory.CreateDirectory(Path.Combine(dir, "Pack"));
		File.WriteAllText(Path.Combine(dir, "Pack", "a.json"), "{\"type\": \"Sprite\", \"rect\": [0, 0, 16, 16]}");
		File.WriteAllText(Path.Combine(dir, "Pack", "b.json"), "{\"type\": \"Sprite\", \"rect\": [16, 0, 16, 16]}");
		File.WriteAllText(Path.Combine(dir, "Tex.json"), "{\"type\": \"Texture2D\", \"width\": 64, \"height\": 32}");
		EngineLoop.Configure(dir, Application.persistentDataPath, Application.systemLanguage, Application.platform, Screen.width, Screen.height, 1);

		SpriteManager sprites = new GameObject("Sprites").AddComponent<SpriteManager>();
		Sprite b = sprites.getSprite("Pack", "b");
		Assert.Equal(16, b.rect.x);
		Assert.Null(sprites.getSprite("Pack", "none"));
		Assert.Null(sprites.getSprite("NoPack", "a"));
		Texture tex = GO.TexMan.Get("Tex");
		Assert.Equal(64, tex.width);
		Assert.Null(GO.TexMan.Get("NoTex"));

		Directory.Delete(Path.Combine(dir, "Pack"), true);
		File.Delete(Path.Combine(dir, "Tex.json"));
		sprites.loadSprite("Pack");
		GO.TexMan.Load("Tex");
		Assert.Same(b, sprites.getSprite("Pack", "b"));
		Assert.Equal(0, sprites.getSprite("Pack", "a").rect.x);
		Assert.Same(tex, GO.TexMan.Get("Tex"));
	}

	[Fact]
	public void SpriteManagerAndTextureManagerLoadOnceThenCache()
	{
		Play.Scenario(LoadsOnceThenCaches, Play.NewData());
	}

	// Test draws follow the ratios (a unit at 0 never comes) and leave the save alone.
	static void TestLotteryDraws(Host host)
	{
		int coin = GO.UD.Coin;
		var drawn = new HashSet<string>();
		for (int i = 0; i < 300; i++)
		{
			GachaMaster.Result result = GO.Gacha.TestLottery;
			Assert.True(result.IsNew);
			drawn.Add(result.UnitId);
		}
		Assert.Equal("unit_0002 unit_0003 unit_0004", string.Join(" ", drawn.OrderBy(u => u)));
		Assert.False(GO.UD.GetUnitInfo("unit_0004").have);
		Assert.Equal(coin, GO.UD.Coin);
	}

	[Fact]
	public void GachaTestLotteryDrawsByRatioWithoutSaving()
	{
		Play.Scenario(TestLotteryDraws, Play.NewData());
	}

	// Flush writes the prefs file; LoadChangeVersion starts the data anew; saveDelete empties the prefs.
	static void UserDataFlushesResetsAndDeletes(Host host)
	{
		UserData ud = GO.UD;
		string dir = Application.persistentDataPath;
		ud.Coin = 123;
		ud.SaveData();
		ud.Flush();
		Assert.Equal(123, Play.Load(dir).game.coin);

		ud.Bait = 10;
		Assert.True(ud.LoadChangeVersion());
		Assert.Equal(4000, ud.Coin);
		Assert.Equal(5000, ud.Bait);
		Assert.True(ud.SaveData());
		ud.Flush();
		Assert.Equal(4000, Play.Load(dir).game.coin);

		ud.saveDelete();
		Assert.False(PlayerPrefs.HasKey("VERSION"));
		ud.Flush();
		Assert.Empty(Play.Prefs(dir));
	}

	[Fact]
	public void UserDataFlushLoadChangeVersionAndSaveDelete()
	{
		Play.Scenario(UserDataFlushesResetsAndDeletes, Play.NewData());
	}

	// NGUI sends OnPress(true) when the finger goes down on the button and OnPress(false) when it lifts.
	static void HoldRepeats(Host host)
	{
		host.Wait(2);
		var go = new GameObject("Hold");
		go.AddComponent<UIButton>();
		HoldPressButton hold = go.AddComponent<HoldPressButton>();
		int calls = 0;
		hold.SetActionHoldPress(() => calls++);
		host.Wait(0.5f);
		go.SendMessage("OnPress", true);
		Assert.True(hold.pressed);
		Assert.Equal(0, calls);
		host.Wait(1.0f);
		Assert.InRange(calls, 4, 5);
		go.SendMessage("OnPress", false);
		int held = calls;
		host.Wait(1.0f);
		Assert.Equal(held, calls);
	}

	[Fact]
	public void HoldPressButtonRepeatsWhileHeld()
	{
		Play.Scenario(HoldRepeats, Play.NewData());
	}

	static Vector2[] Cell(float x, float y, float size)
	{
		return new[] { new Vector2(x, y), new Vector2(x + size, y + size), new Vector2(x + size, y), new Vector2(x, y + size) };
	}

	// Sprite-sheet cells of size S (0.15625, line 1 starts at v 0.6875) on a placeholder quad.
	static void MaterialsSetUVs(Host host)
	{
		host.Wait(2);
		var body = new GameObject("Body");
		body.transform.localScale = new Vector3(2, 3, 1);
		MeshFilter filter = body.AddComponent<MeshFilter>();
		filter.sharedMesh = new Mesh();
		MaterialAnim anim = body.AddComponent<MaterialAnim>();
		anim.line = 1;
		anim.frame = 2;
		host.Frames(1);
		Assert.Equal(Cell(0, 0.6875f, 0.15625f), filter.mesh.uv);
		Assert.Equal(anim.DIR == MaterialAnim.Dir.L ? 2 : -2, body.transform.localScale.x);

		anim.Play(MaterialAnim.AnimNo.Move, MaterialAnim.Dir.R);
		Assert.Equal(Cell(0.15625f, 0.6875f, 0.15625f), filter.mesh.uv);
		Assert.Equal(-2, body.transform.localScale.x);
		host.Frames(2);
		Assert.Equal(Cell(0.3125f, 0.6875f, 0.15625f), filter.mesh.uv);
		host.Frames(6);
		Assert.Equal(Cell(0.15625f, 0.6875f, 0.15625f), filter.mesh.uv);
		anim.Play(MaterialAnim.AnimNo.Idle, MaterialAnim.Dir.L);
		host.Frames(4);
		Assert.Equal(Cell(0, 0.6875f, 0.15625f), filter.mesh.uv);
		Assert.Equal(2, body.transform.localScale.x);
		anim.Play(MaterialAnim.AnimNo.Idle, MaterialAnim.Dir.R);
		Assert.Equal(-2, body.transform.localScale.x);

		var quad = new GameObject("Quad");
		MeshFilter quadFilter = quad.AddComponent<MeshFilter>();
		MaterialQuad material = quad.AddComponent<MaterialQuad>();
		material.sprite = new MaterialQuad.Sprite { name = "cell", src = new Rect(0.25f, 0.5f, 0.25f, 0.5f), scaleX = 2, scaleY = 3 };
		material.dispScale = 0.5f;
		material.dirScale = -1;
		var blank = new GameObject("Blank");
		MeshFilter blankFilter = blank.AddComponent<MeshFilter>();
		blank.AddComponent<MaterialQuad>();
		host.Frames(1);
		Assert.Equal(new[] { new Vector2(0.25f, 0.5f), new Vector2(0.5f, 1), new Vector2(0.5f, 0.5f), new Vector2(0.25f, 1) }, quadFilter.mesh.uv);
		Assert.Equal(new Vector3(-1, 1.5f, 1), quad.transform.localScale);
		Assert.Null(quad.GetComponent<MaterialQuad>());
		Assert.Empty(blankFilter.mesh.uv);
		Assert.Equal(Vector3.one, blank.transform.localScale);
		Assert.Null(blank.GetComponent<MaterialQuad>());
	}

	[Fact]
	public void MaterialAnimAndMaterialQuadSetUVsAndFlip()
	{
		Play.Scenario(MaterialsSetUVs, Play.NewData());
	}

	// Scale, move and alpha wait for openDelay, then come in over a second; the script then goes.
	static void OpensAfterTheDelay(Host host)
	{
		host.Wait(2);
		var window = new GameObject("Window");
		window.AddComponent<UIPanel>();
		GameObject scale = Child(window, "Scale");
		GameObject move = Child(window, "Move");
		move.transform.localPosition = new Vector3(0, 100, 0);
		UIWidget widget = Child(window, "Alpha").AddComponent<UIWidget>();
		OpenUIAnim open = window.AddComponent<OpenUIAnim>();
		open.objectScale = scale;
		open.objectMove = move;
		open.objectAlpha = widget.gameObject;
		open.openDelay = 0.5f;
		open.startOffset = new Vector3(0, -100, 0);
		OpenUIAnim bare = new GameObject("Bare").AddComponent<OpenUIAnim>();
		host.Wait(0.4f);
		Assert.Equal(new Vector3(0, 0, 1), scale.transform.localScale);
		Assert.Equal(0, move.transform.localPosition.y);
		Assert.Equal(0, widget.alpha);
		Assert.Equal(1, window.GetComponent<UIPanel>().alpha);
		Assert.True(open);
		Assert.False(bare);

		host.Wait(1.2f);
		Assert.Equal(Vector3.one, scale.transform.localScale);
		Assert.Equal(100, move.transform.localPosition.y);
		Assert.Equal(1, widget.alpha);
		Assert.False(open);
	}

	[Fact]
	public void OpenUIAnimScalesMovesAndFadesIn()
	{
		Play.Scenario(OpensAfterTheDelay, Play.NewData());
	}

	// On the pen: a coin flies to the header's coin icon and the header counts the coins; the smoke
	// goes after its particle system's duration (0.5 s).
	static void CoinFliesAndSmokeGoes(Host host)
	{
		host.Wait(2);
		GO.UD.data.game.coin += 500;
		var coin = new GameObject("Coin2");
		coin.transform.localPosition = new Vector3(1, -2, 0);
		coin.AddComponent<CoinParticle2>();
		host.Frames(25);
		Vector3 p = coin.transform.localPosition;
		Assert.InRange(p.x, -90 * 0.0015625f, 0.9f);
		Assert.InRange(p.y, -1.9f, 560 * 0.0015625f);
		Assert.Contains(": 4,000\n", host.Screen());
		host.Frames(25);
		Assert.False(coin);
		host.Wait(3);
		Assert.Contains(": 4,500\n", host.Screen());

		GameObject smoke = Object.Instantiate(GO.GetClonePrefab(GlobalObjects.GamePrefab.pfSmoke), Vector3.zero, Quaternion.identity);
		host.Wait(0.4f);
		Assert.True(smoke);
		host.Wait(0.2f);
		Assert.False(smoke);
	}

	[Fact]
	public void CoinParticle2FliesToTheHeaderAndDestroyParticlesEndsTheEffect()
	{
		Play.Scenario(CoinFliesAndSmokeGoes, Play.NewData());
	}

	// Restore before the store is ready answers nothing; on Android it answers at once. A purchase
	// the game's callback doesn't take stays pending until ConfirmPendingPurchase.
	static void ConfirmsPending(Host host)
	{
		Purchaser purchaser = GO.IapPurchaser;
		var answers = new List<bool>();
		purchaser.RestorePurchases(answers.Add);
		host.Wait(0.5f);
		Assert.Empty(answers);
		purchaser.RestorePurchases(answers.Add);
		Assert.Equal(new[] { true }, answers);

		StoreStandIn.Pays = true;
		purchaser.BuyProductID("sheep", product => false);
		host.Frames(2);
		Product sheep = purchaser.getProduct("sheep");
		Assert.NotNull(sheep.receipt);
		Assert.False(sheep.hasReceipt);
		purchaser.ConfirmPendingPurchase();
		Assert.True(sheep.hasReceipt);
	}

	[Fact]
	public void PurchaserConfirmsAPendingPurchase()
	{
		Play.Scenario(ConfirmsPending, Play.NewData());
	}

	// On iOS the store hands each bought product to the game again: a lost unit comes back.
	static void RestoresOnIos(Host host)
	{
		host.Wait(0.5f);
		StoreStandIn.Pays = true;
		GO.IapPurchaser.BuyProductID("sheep");
		host.Frames(2);
		SaveData.UserUnitInfo sheep = GO.UD.GetUnitInfo("unit_0006");
		Assert.True(sheep.have);
		Assert.False(GO.UD.data.conf.isRestoreData);

		sheep.have = false;
		var answers = new List<bool>();
		GO.IapPurchaser.RestorePurchases(answers.Add);
		host.Frames(2);
		Assert.Equal(new[] { true }, answers);
		Assert.True(sheep.have);
		Assert.True(GO.UD.data.conf.isRestoreData);
	}

	[Fact]
	public void PurchaserRestoresPurchasesOnIos()
	{
		Play.Scenario(RestoresOnIos, Play.NewData(), "--platform", "ios");
	}
}
