/*
 * Builds the scene on a chosen screen ratio, starts a run through StageHandler, and advances game
 * time frame by frame to check levels, stage changes, HUD icons, background scrolling, platforms
 * and checkpoint saving. Progress lives in shared statics on StageHandler, PlayerHandler,
 * ScoreHandler and LoopHandler. Tests set these directly to force a case and read them back after
 * a frame. Some tests call Reset mid-test so a second Start begins from startup values, and some
 * seed UnityEngine.Random to predict the game's draws.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StageTests : Fresh
{
	private StageHandler stage;

	// The scene loaded on a 16:9 screen, and a run started as the game starts it.
	private void Start()
	{
		// The ratio is set before the Scene is built and loaded, as in
		// BackgroundsAndHudFitTheScreenRatio, because that test shows the layout depends on it.
		LoopHandler.deviceScreenAR = LoopHandler.SCREEN_AR_16_9;
		stage = new Scene().stage;
		Engine.LoadScene();
		stage.Init(true);
	}

	private Component[] Platforms()
	{
		// Platforms are found through the stage's children, since they are parented to the stage
		// transform.
		return stage.GetComponentsInChildren(typeof(PlatformHandler));
	}

	private static float Alpha(Renderer renderer)
	{
		// Reading the material colour's alpha lets tests follow the background cross-fades.
		return renderer.material.color.a;
	}

	[Fact]
	public void AwakeSetsUpSliceMeshesSwordBarAndIcons()
	{
		stage = new Scene().stage;
		Engine.LoadScene();
		// Building and loading alone, without Init, fills the static slice tables and the HUD
		// meshes.
		Assert.Equal(-0.0126f, StageHandler.verticalSliceAVertices[0].x);
		Assert.Equal(0f, StageHandler.verticalSliceAVertices[2].x);
		Assert.Equal(0f, StageHandler.verticalSliceBVertices[0].x);
		Assert.Equal(0.5f, StageHandler.verticalSliceBTexCoords[0].x);
		Assert.Equal(0f, StageHandler.horizontalSliceAVertices[0].y);
		Assert.Equal(3, StageHandler.diagonal1SliceBTriangles.Length);
		Assert.Equal(-0.5125f, stage.swordChargeMeshFilter.mesh.vertices[0].x, 4);
		Assert.Equal(-0.5f, stage.swordBarMeshFilter.mesh.vertices[0].x);
		// The sword bar maps the lower half of its texture and the charge maps the upper half.
		Assert.Equal(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 0.5f), new Vector2(0, 0.5f) }, stage.swordBarMeshFilter.mesh.uv);
		Assert.Equal(new[] { new Vector2(0, 0.5f), new Vector2(1, 0.5f), new Vector2(1, 1), new Vector2(0, 1) }, stage.swordChargeMeshFilter.mesh.uv);
		Assert.Equal(SpriteInfo.SPRITE_X4_FRAME_03, stage.powSwordMeshFilter.mesh.uv);
		Assert.Equal(SpriteInfo.SPRITE_X4_FRAME_02, stage.powShurikenMeshFilter.mesh.uv);
		Assert.Equal(SpriteInfo.SPRITE_X4_FRAME_01, stage.powSandalsMeshFilter.mesh.uv);
		Assert.Equal(1f, StageHandler.STAGE_Z_POS);
	}

	[Theory]
	[InlineData(0, 70f, 0.312f)]
	[InlineData(1, 69f, 0.268f)]
	[InlineData(2, 77f, 0.359f)]
	[InlineData(3, 79f, 0.369f)]
	[InlineData(4, 82f, 0.39f)]
	[InlineData(5, 74f, 0.339f)]
	[InlineData(-1, 1f, 0f)]
	public void BackgroundsAndHudFitTheScreenRatio(int ratio, float backgroundScale, float firstIconX)
	{
		// ratio indexes these six constants. The -1 case leaves deviceScreenAR at 0, which the
		// expected values show as scale 1 and icon x 0.
		int[] ratios = { LoopHandler.SCREEN_AR_3_2, LoopHandler.SCREEN_AR_4_3, LoopHandler.SCREEN_AR_5_3, LoopHandler.SCREEN_AR_5_3_B, LoopHandler.SCREEN_AR_16_9, LoopHandler.SCREEN_AR_16_10 };
		LoopHandler.deviceScreenAR = ratio < 0 ? 0 : ratios[ratio];
		stage = new Scene().stage;
		Engine.LoadScene();
		Assert.Equal(backgroundScale, stage.BgStaticStage02Renderer.transform.localScale.x);
		Assert.Equal(backgroundScale, stage.BgParallax01Stage05Renderer.transform.localScale.y);
		Assert.Equal(firstIconX, stage.lifePoint01Renderer.transform.position.x);
		Assert.Equal(firstIconX, stage.powSwordRenderer.transform.position.x);
	}

	[Fact]
	public void InGameArtLoadsAndUnloads()
	{
		Start();
		// All three life icons share one texture, as do the power-up icons and the two sword bar
		// parts. Only the first stage's backgrounds are loaded at the start, so stage 02's static
		// background has none.
		Assert.NotNull(stage.lifePoint01Renderer.material.mainTexture);
		Assert.Same(stage.lifePoint01Renderer.material.mainTexture, stage.lifePoint03Renderer.material.mainTexture);
		Assert.Same(stage.powSwordRenderer.material.mainTexture, stage.powSandalsRenderer.material.mainTexture);
		Assert.Same(stage.swordBarRenderer.material.mainTexture, stage.swordChargeRenderer.material.mainTexture);
		Assert.NotNull(stage.BgSphereStage01Renderer.material.mainTexture);
		Assert.Null(stage.BgStaticStage02Renderer.material.mainTexture);

		StageHandler.currentStage = StageHandler.STAGE_CLOUDY_MOUNTAINS;
		// Setting currentStage and then calling LoadNewStage loads that stage's art, with the two
		// parallax layers sharing a texture.
		stage.LoadNewStage();
		Assert.NotNull(stage.BgPlaneStage04Renderer.material.mainTexture);
		Assert.Same(stage.BgParallax01Stage04Renderer.material.mainTexture, stage.BgParallax02Stage04Renderer.material.mainTexture);

		stage.UnloadInGameAssets();
		// After UnloadInGameAssets, no public Renderer field of StageHandler keeps a texture.
		foreach (FieldInfo field in typeof(StageHandler).GetFields())
		{
			if (field.FieldType == typeof(Renderer))
			{
				Assert.Null(((Renderer)field.GetValue(stage)).material.mainTexture);
			}
		}
	}

	[Fact]
	public void RunStartsAtTheSavedStartOrAtTheFirstStage()
	{
		Start();
		// A fresh run starts at level 1 on the first stage with the HUD on, the power-up icons
		// off, only the first stage's backgrounds active, and the charge at its full scale of
		// 1.01.
		Assert.Equal(StageHandler.STAGE_BAMBOO_FOREST, StageHandler.currentStage);
		Assert.Equal(1, StageHandler.currentLevel);
		Assert.True(stage.swordBarRenderer.gameObject.active && stage.lifePoint03Renderer.gameObject.active);
		Assert.False(stage.powSwordRenderer.gameObject.active);
		Assert.True(stage.BgSphereStage01Transform.gameObject.active);
		Assert.False(stage.BgStaticStage03Renderer.gameObject.active);
		Assert.Equal(1.01f, stage.swordChargeTransform.localScale.x);
		Assert.NotNull(GameObject.Find("Player"));
		Engine.RunFrame(1f / 30);
		// The state becomes UPDATING only after the first frame.
		Assert.Equal(StageHandler.UPDATING, StageHandler.stageState);

		// Reset mid-test restores the start values, so the second Start reads only what is set
		// next, as if from a saved checkpoint.
		Reset();
		StageHandler.startStage = StageHandler.STAGE_SUMMER_NIGHT_TOWN;
		StageHandler.startLevel = 21;
		StageHandler.startScore = 900;
		StageHandler.startCoins = 30;
		StageHandler.startKills = 4;
		Start();
		Assert.Equal(StageHandler.STAGE_SUMMER_NIGHT_TOWN, StageHandler.currentStage);
		Assert.Equal(21, StageHandler.currentLevel);
		Assert.True(stage.BgParallax02Stage03Renderer.gameObject.active);
		Assert.True(stage.envEffect02Script.gameObject.active);
		Assert.False(stage.BgStaticStage01Renderer.gameObject.active);
		Assert.Equal(900f, ScoreHandler.currentScore);
		Assert.Equal(30, ScoreHandler.coinsCount);
		Assert.Equal(4, ScoreHandler.killsCount);
	}

	[Fact]
	public void LevelEveryTwentySecondsStageChangesAndEndAtFifty()
	{
		Start();
		Dictionary<int, int> stageAtLevel = new Dictionary<int, int>();
		Dictionary<int, int> frameAtLevel = new Dictionary<int, int>();
		// Runs at most 32000 frames, about 1067 s, until the end platform is requested. It notes
		// the frame and stage at which each level first appears.
		for (int frame = 1; frame < 32000 && !StageHandler.endPlatform; frame++)
		{
			Engine.RunFrame(1f / 30);
			if (!stageAtLevel.ContainsKey(StageHandler.currentLevel))
			{
				stageAtLevel[StageHandler.currentLevel] = StageHandler.currentStage;
				frameAtLevel[StageHandler.currentLevel] = frame;
			}
		}
		// One level lasts 20 s, which is 600 frames at 1/30 s, with a frame or two of slack.
		Assert.InRange(frameAtLevel[2], 600, 602);
		Assert.InRange(frameAtLevel[3] - frameAtLevel[2], 599, 601);
		// The stage changes at levels 11, 21, 31 and 41, and level 50 is still on the last stage.
		Assert.Equal(StageHandler.STAGE_BAMBOO_FOREST, stageAtLevel[10]);
		Assert.Equal(StageHandler.STAGE_RICE_FIELDS, stageAtLevel[11]);
		Assert.Equal(StageHandler.STAGE_RICE_FIELDS, stageAtLevel[20]);
		Assert.Equal(StageHandler.STAGE_SUMMER_NIGHT_TOWN, stageAtLevel[21]);
		Assert.Equal(StageHandler.STAGE_CLOUDY_MOUNTAINS, stageAtLevel[31]);
		Assert.Equal(StageHandler.STAGE_GREAT_SHRINE, stageAtLevel[41]);
		Assert.Equal(StageHandler.STAGE_GREAT_SHRINE, stageAtLevel[50]);
		Assert.Equal(50, StageHandler.currentLevel);
		Assert.True(stage.BgParallax02Stage05Renderer.gameObject.active);
		Assert.False(stage.BgStaticStage04Renderer.gameObject.active);
		// Once the end platform is reached, 45 more seconds don't raise the level past 50.
		Frames(45);
		Assert.Equal(50, StageHandler.currentLevel);
	}

	[Fact]
	public void CheckpointLevelsSnapshotScoreCoinsAndKills()
	{
		// Starting at level 2, reaching level 3 after 20.1 s takes a snapshot. The score is cut to
		// a whole number (1234.7 becomes 1234), coins and kills are copied, and the checkpoint
		// message is flagged.
		StageHandler.startLevel = 2;
		Start();
		ScoreHandler.currentScore = 1234.7f;
		ScoreHandler.coinsCount = 5;
		ScoreHandler.killsCount = 2;
		Frames(20.1f);
		Assert.Equal(3, StageHandler.currentLevel);
		Assert.Equal(1234, StageHandler.startScore);
		Assert.Equal(5, StageHandler.startCoins);
		Assert.Equal(2, StageHandler.startKills);
		Assert.True(PlayerHandler.showCheckpointMsg);
		// Reaching level 4 leaves the snapshot alone, so startScore keeps 1234 although the score
		// is now 2000.
		ScoreHandler.currentScore = 2000f;
		Frames(20);
		Assert.Equal(4, StageHandler.currentLevel);
		Assert.Equal(1234, StageHandler.startScore);
	}

	[Fact]
	public void StageTransitionPausesCrossFadesAndUnpauses()
	{
		StageHandler.startLevel = 10;
		Start();
		// Going from level 10 to 11 changes the stage. The game pauses and shows the next-stage
		// text.
		Frames(20.1f);
		Assert.Equal(StageHandler.STAGE_RICE_FIELDS, StageHandler.currentStage);
		Assert.True(LoopHandler.gameInPause);
		Assert.True(stage.textNextStage.gameObject.active);
		Frames(1);
		// One second into the change, the new static background is partly opaque, and the two
		// alphas add up to 1 to three places: a cross-fade.
		Assert.InRange(Alpha(stage.BgStaticStage02Renderer), 0.1f, 0.9f);
		Assert.Equal(1f, Alpha(stage.BgStaticStage02Renderer) + Alpha(stage.BgStaticStage01Renderer), 3);
		Assert.True(stage.BgPlaneStage02Renderer.gameObject.active);
		Assert.NotNull(stage.BgPlaneStage02Renderer.material.mainTexture);
		// The loop steps frame by frame until the transition flag clears.
		while (StageHandler.needStageTransition)
		{
			Engine.RunFrame(1f / 30);
		}
		// The old stage is hidden and its art unloaded; the pause lifts 1 s later.
		Assert.False(stage.BgStaticStage01Renderer.gameObject.active);
		Assert.Null(stage.BgStaticStage01Renderer.material.mainTexture);
		Assert.Null(stage.BgSphereStage01Renderer.material.mainTexture);
		Assert.Equal(1f, Alpha(stage.BgPlaneStage02Renderer));
		// The pause still holds after 0.9 s and has lifted by 1.1 s, together with the text.
		Frames(0.9f);
		Assert.True(LoopHandler.gameInPause);
		Frames(0.2f);
		Assert.False(LoopHandler.gameInPause);
		Assert.False(stage.textNextStage.gameObject.active);
	}

	[Fact]
	public void PausedGameStandsStill()
	{
		Start();
		Engine.RunFrame(1f / 30);
		// While paused, 25 s of frames raise no level, run no bonus timer and don't turn the
		// sphere.
		LoopHandler.gameInPause = true;
		Frames(25);
		Assert.Equal(1, StageHandler.currentLevel);
		Assert.Equal(0f, BonusGeneratorHandler.lifeUpTimer);
		Assert.Equal(0f, stage.BgSphereStage01Transform.localEulerAngles.y);
	}

	[Fact]
	public void BackgroundsScrollOnEachStage()
	{
		// Each measure combines the values that move on one stage, signed so that it grows while
		// that stage scrolls.
		Func<StageHandler, float>[] moving =
		{
			s => -s.BgSphereStage01Transform.localEulerAngles.y,
			s => s.BgPlaneStage02Renderer.material.mainTextureOffset.x,
			s => s.BgParallax01Stage03Renderer.material.mainTextureOffset.x - s.BgParallax02Stage03Renderer.material.mainTextureOffset.x,
			s => s.BgPlaneStage04Renderer.material.mainTextureOffset.y + s.BgParallax02Stage04Renderer.material.mainTextureOffset.x,
			s => s.BgParallax01Stage05Renderer.material.mainTextureOffset.x - s.BgParallax02Stage05Renderer.material.mainTextureOffset.x,
		};
		for (int stageIndex = 0; stageIndex < moving.Length; stageIndex++)
		{
			Reset();
			// startStage takes a stage index, with 0 for the first stage through 4 for the fifth.
			StageHandler.startStage = stageIndex;
			Start();
			// This first frame moves the run to UPDATING before the starting reading is taken.
			Engine.RunFrame(1f / 30);
			float before = moving[stageIndex](stage);
			Frames(1);
			Assert.True(moving[stageIndex](stage) > before, "stage " + stageIndex);
		}
		// An offset past 1 wraps round.
		stage.BgParallax01Stage05Renderer.material.mainTextureOffset = new Vector2(0.999f, 0);
		Engine.RunFrame(1f / 30);
		// From 0.999, one frame's step lands between 0 and 0.1.
		Assert.InRange(stage.BgParallax01Stage05Renderer.material.mainTextureOffset.x, 0f, 0.1f);
		// So does the sphere's angle past -360.
		Reset();
		Start();
		Engine.RunFrame(1f / 30);
		stage.BgSphereStage01Transform.localEulerAngles = new Vector3(0, -359.5f, 0);
		Engine.RunFrame(1f / 30);
		// From -359.5, one frame's turn wraps back into the range -360 to 0.
		Assert.InRange(stage.BgSphereStage01Transform.localEulerAngles.y, -360f, 0f);
	}

	[Fact]
	public void LifeIconsAndHowToPlay()
	{
		Start();
		Engine.RunFrame(1f / 30);
		// Icons go out from the first one: with 2 lives icon 01 is off, at 0 all three are off,
		// and back at 3 all are on. The first lost life also asks for the how-to-play pause and
		// saves howTo10-show as 1.
		PlayerHandler.lifePoints = 2;
		Engine.RunFrame(1f / 30);
		Assert.False(stage.lifePoint01Renderer.enabled);
		Assert.True(stage.lifePoint02Renderer.enabled && stage.lifePoint03Renderer.enabled);
		Assert.True(LoopHandler.needHowToPlayPause);
		Assert.Equal(1, PlayerPrefs.GetInt("howTo10-show", 0));
		// Shown once only.
		LoopHandler.needHowToPlayPause = false;
		Engine.RunFrame(1f / 30);
		// The saved flag stops the pause being requested again.
		Assert.False(LoopHandler.needHowToPlayPause);
		PlayerHandler.lifePoints = 1;
		Engine.RunFrame(1f / 30);
		Assert.False(stage.lifePoint02Renderer.enabled);
		Assert.True(stage.lifePoint03Renderer.enabled);
		PlayerHandler.lifePoints = 0;
		Engine.RunFrame(1f / 30);
		Assert.False(stage.lifePoint03Renderer.enabled);
		PlayerHandler.lifePoints = 3;
		Engine.RunFrame(1f / 30);
		Assert.True(stage.lifePoint01Renderer.enabled && stage.lifePoint02Renderer.enabled && stage.lifePoint03Renderer.enabled);
	}

	[Fact]
	public void SwordBarFollowsTheChargeAndMode()
	{
		Start();
		Engine.RunFrame(1f / 30);
		// In shuriken mode the bar's x scale follows swordCharge and is red below full. A charge
		// of 1.5 shows as 1.01, the full scale, in cyan.
		PlayerHandler.shurikenModeOn = true;
		PlayerHandler.swordCharge = 0.2f;
		Engine.RunFrame(1f / 30);
		Assert.Equal(0.2f, stage.swordChargeTransform.localScale.x);
		Assert.True(stage.swordChargeRenderer.material.color == Color.red);
		PlayerHandler.swordCharge = 1.5f;
		Engine.RunFrame(1f / 30);
		Assert.Equal(1.01f, stage.swordChargeTransform.localScale.x);
		Assert.True(stage.swordChargeRenderer.material.color == Color.cyan);
		// The scale is only rewritten when the charge changed.
		PlayerHandler.lastSwordCharge = PlayerHandler.swordCharge = 0.7f;
		Engine.RunFrame(1f / 30);
		Assert.Equal(1.01f, stage.swordChargeTransform.localScale.x);
		// Tiger mode takes over: the bar shows tigerCharge in orange, colour (1, 0.5, 0).
		PlayerHandler.tigerModeOn = true;
		PlayerHandler.tigerCharge = 0.4f;
		Engine.RunFrame(1f / 30);
		Assert.Equal(0.4f, stage.swordChargeTransform.localScale.x);
		Assert.True(stage.swordChargeRenderer.material.color == new Color(1, 0.5f, 0, 1));
	}

	[Fact]
	public void PowerUpIconsShowTheActivePowerUps()
	{
		Start();
		Engine.RunFrame(1f / 30);
		// Each power-up icon shows while its power-up is in force: super sword damage, super
		// shuriken damage or an extra jump. Normal values hide all three.
		PlayerHandler.swordDamage = PlayerHandler.SUPER_SWORD_DMG;
		PlayerHandler.shurikenDamage = PlayerHandler.SUPER_SHURIKEN_DMG;
		PlayerHandler.extraJumpCount = 1;
		Engine.RunFrame(1f / 30);
		Assert.True(stage.powSwordRenderer.gameObject.active && stage.powShurikenRenderer.gameObject.active && stage.powSandalsRenderer.gameObject.active);
		PlayerHandler.swordDamage = PlayerHandler.SWORD_DMG;
		PlayerHandler.shurikenDamage = PlayerHandler.SHURIKEN_DMG;
		PlayerHandler.extraJumpCount = 0;
		Engine.RunFrame(1f / 30);
		Assert.False(stage.powSwordRenderer.gameObject.active || stage.powShurikenRenderer.gameObject.active || stage.powSandalsRenderer.gameObject.active);
	}

	[Fact]
	public void BonusTimersAndLevelUpEffectFollowingTheCamera()
	{
		Start();
		Transform camera = stage.cameraScript.transform;
		camera.position = new Vector3(2, 0.3f, 0);
		Frames(1);
		// After 30 frames the timer reads 29/30 s, one frame short, since the first frame only
		// starts the run. The sandals timer keeps the same value.
		Assert.Equal(29f / 30, BonusGeneratorHandler.lifeUpTimer, 3);
		Assert.Equal(BonusGeneratorHandler.lifeUpTimer, BonusGeneratorHandler.powSandalsTimer);
		Assert.False(stage.envEffect01Emitter.emit);
		// At about 20 s, level 2, the level-up effect emits.
		Frames(19.1f);
		Assert.True(stage.envEffect01Emitter.emit);
		// The effect stays at height 0.45 whatever the camera's y, and follows the camera's x plus
		// 0.45: camera x 3 gives 3.45.
		Assert.Equal(0.45f, stage.envEffect01Emitter.transform.position.y, 4);
		camera.position = new Vector3(3, 0.5f, 0);
		Engine.RunFrame(1f / 30);
		Assert.Equal(3.45f, stage.envEffect01Emitter.transform.position.x, 4);
		Assert.Equal(0.45f, stage.envEffect01Emitter.transform.position.y, 4);
		Frames(3);
		// The effect stops emitting within 3 s.
		Assert.False(stage.envEffect01Emitter.emit);
	}

	[Fact]
	public void FirstRandomAndEndPlatforms()
	{
		Start();
		stage.cameraScript.transform.position = new Vector3(1, -0.2f, -10);
		Frames(0.1f);
		Component first = Assert.Single(Platforms());
		// The first platform has half-width 0.2 and sits under the camera's x and y at z 1,
		// parented to the stage.
		Assert.Equal(0.2f, ((BoxCollider)first.collider).extents.x);
		Assert.Equal(new Vector3(1, -0.2f, 1), first.transform.position);
		Assert.Same(stage.transform, first.transform.parent);

		// Clearing startPlatform makes the next request draw a random platform.
		StageHandler.startPlatform = false;
		StageHandler.needNewPlatform = true;
		Engine.RunFrame(1f / 30);
		Transform second = Platforms()[1].transform;
		// The gap runs from the first platform's right edge (x 1 + 0.2) to the new left edge and
		// must lie within 0.05 to 0.15. The y must lie within 0.05 of -0.2.
		float gapX = second.position.x - 1.2f - ((BoxCollider)second.collider).extents.x;
		Assert.InRange(gapX, 0.0499f, 0.1501f);
		Assert.InRange(second.position.y, -0.2501f, -0.1499f);

		StageHandler.endPlatform = true;
		StageHandler.needNewPlatform = true;
		Engine.RunFrame(1f / 30);
		Component end = Platforms()[2];
		// The end platform has half-width 0.4 and the end_platform tag.
		Assert.Equal(0.4f, ((BoxCollider)end.collider).extents.x);
		Assert.True(end.CompareTag("end_platform"));
	}

	[Theory]
	[InlineData(10, 1)]
	[InlineData(11, 2)]
	[InlineData(30, 2)]
	[InlineData(31, 3)]
	public void DiceBandsPickThePlatformPlacedEdgeToEdge(int roll, int platform)
	{
		Start();
		Frames(0.1f);
		StageHandler.startPlatform = false;
		StageHandler.needNewPlatform = true;
		int seed = 0;
		// Finds the first seed whose first Range(1, 101) roll is the wanted value, then takes the
		// gap from the next draw. Reseeding makes the game draw the same two numbers, which only
		// matches if it also draws the roll before the gap.
		do
		{
			UnityEngine.Random.seed = ++seed;
		}
		while (UnityEngine.Random.Range(1, 101) != roll);
		float gapX = UnityEngine.Random.Range(LevelConfigurator.MIN_X_PLATFORMS_DIST, LevelConfigurator.MAX_X_PLATFORMS_DIST);
		UnityEngine.Random.seed = seed;
		Engine.RunFrame(1f / 30);
		Component[] platforms = Platforms();
		float lastX = platforms[0].transform.position.x;
		float extents = ((BoxCollider)platforms[1].collider).extents.x;
		// Rolls 1 to 10 give platform 1 (half-width 0.1), 11 to 30 give platform 2 and 31 upward
		// give platform 3.
		Assert.Equal(0.1f * platform, extents, 4);
		// New x = last x + last half-width 0.2 + new half-width + gap, so the platforms stand edge
		// to edge plus the gap.
		Assert.Equal(lastX + 0.2f + extents + gapX, platforms[1].transform.position.x, 4);
	}

	[Fact]
	public void CleanUpAtStageChangeDestroysOnlyTaggedPlatforms()
	{
		StageHandler.startLevel = 10;
		Start();
		Frames(0.1f);
		StageHandler.startPlatform = false;
		StageHandler.needNewPlatform = true;
		Engine.RunFrame(1f / 30);
		Component kept = Platforms()[1];
		// Only the platform tagged need_destroy goes at the stage change, and the untagged one is
		// kept.
		Platforms()[0].tag = "need_destroy";
		Frames(20.1f);
		Assert.Equal(StageHandler.STAGE_RICE_FIELDS, StageHandler.currentStage);
		Assert.Same(kept, Assert.Single(Platforms()));
	}

	[Fact]
	public void ClearResetsOnTheNextFrameAndClearFinalTearsDown()
	{
		Start();
		Frames(5);
		PlayerHandler.swordDamage = PlayerHandler.SUPER_SWORD_DMG;
		// A shuriken parented to the stage must be gone after ClearFinal.
		GameObject shuriken = new GameObject("Shuriken");
		shuriken.AddComponent<ShurikenHandler>();
		shuriken.transform.parent = stage.transform;
		stage.Clear();
		// Clear acts on the next frame. Stage and lastLevel become NONE, a start platform is
		// requested again, the handler is disabled, and sword damage and the lucky cat timer
		// return to their starting values.
		Assert.Equal(1, StageHandler.currentLevel);
		Engine.RunFrame(1f / 30);
		Assert.Equal(StageHandler.NONE, StageHandler.currentStage);
		Assert.Equal(StageHandler.NONE, StageHandler.lastLevel);
		Assert.True(StageHandler.needNewPlatform && StageHandler.startPlatform);
		Assert.False(stage.enabled);
		Assert.Equal(PlayerHandler.SWORD_DMG, PlayerHandler.swordDamage);
		Assert.Equal(0f, BonusGeneratorHandler.luckyCatTimer);

		// ClearFinal and a frame remove the player, the shuriken and the platforms, hide the HUD,
		// backgrounds and effects, unload the art, and zero the camera speed and PLATFORM_02_PREF.
		stage.ClearFinal(true);
		Engine.RunFrame(1f / 30);
		Assert.Null(GameObject.Find("Player"));
		Assert.Null(GameObject.Find("Shuriken"));
		Assert.Empty(Platforms());
		Assert.False(stage.swordBarRenderer.gameObject.active || stage.lifePoint01Renderer.gameObject.active);
		Assert.False(stage.BgSphereStage01Transform.gameObject.active || stage.BgStaticStage01Renderer.gameObject.active);
		Assert.False(stage.envEffect01Emitter.gameObject.active || stage.envEffect02Script.gameObject.active);
		Assert.Null(stage.BgStaticStage01Renderer.material.mainTexture);
		Assert.Equal(0f, CameraHandler.camSpeed);
		Assert.Equal(0f, LevelConfigurator.PLATFORM_02_PREF);

		// The next run starts again.
		stage.Init(true);
		// After ClearFinal, Init(true) starts a new run with one start platform.
		Frames(0.1f);
		Assert.Equal(StageHandler.UPDATING, StageHandler.stageState);
		Assert.Single(Platforms());
	}

	[Fact]
	public void SavesTheRestartCheckpointAndPostsTheScores()
	{
		Start();
		// The session has started but no frame has run, and the scores still reach the binding
		// when the level is saved.
		SocialGaming.InitGameSession(SocialGaming.GAME_CENTER);
		StageHandler.currentLevel = 17;
		ScoreHandler.currentScore = 4321.5f;
		ScoreHandler.coinsCount = 12;
		ScoreHandler.killsCount = 3;
		stage.SaveStartingLevel();
		// Level 17 is saved as 16 on the second stage. The posted highscore is cut from 4321.5 to
		// 4321.
		Assert.Equal(16, PlayerPrefs.GetInt("startingLevel", 0));
		Assert.Equal(StageHandler.STAGE_RICE_FIELDS, PlayerPrefs.GetInt("startingStage", -1));
		Assert.Equal(4321, GameCenterBinding.scores[SocialGaming.HIGHSCORES_LB_ID]);
		Assert.Equal(12, GameCenterBinding.scores[SocialGaming.RICHEST_LB_ID]);
		Assert.Equal(3, GameCenterBinding.scores[SocialGaming.KILLERS_LB_ID]);
	}

	[Theory]
	[InlineData(2, 1, 0)]
	[InlineData(10, 9, 0)]
	[InlineData(21, 21, 2)]
	[InlineData(50, 45, 4)]
	public void RestartRoundsDownToTheLastCheckpoint(int level, int startLevel, int startStage)
	{
		Start();
		// Each row maps a reached level to the restart level and stage index: 2 gives 1 on stage
		// 0, 10 gives 9 on stage 0, 21 gives 21 on stage 2 and 50 gives 45 on stage 4.
		StageHandler.currentLevel = level;
		stage.SaveStartingLevel();
		Assert.Equal(startLevel, StageHandler.startLevel);
		Assert.Equal(startStage, StageHandler.startStage);
	}

	[Fact]
	public void GameClearBonusIsCappedAt25000()
	{
		Start();
		// With the game-clear flag the next run starts at level 1 on the first stage. A bonus of
		// 22000 ends at the cap of 25000, which is also saved as startingScore.
		LoopHandler.needGameClearState = true;
		StageHandler.currentLevel = 50;
		StageHandler.startBonus = 22000;
		stage.SaveStartingLevel();
		Assert.Equal(1, StageHandler.startLevel);
		Assert.Equal(StageHandler.STAGE_BAMBOO_FOREST, StageHandler.startStage);
		Assert.Equal(25000, StageHandler.startBonus);
		Assert.Equal(25000, PlayerPrefs.GetInt("startingScore", 0));
		// The first clear, with no bonus yet, gives 5000.
		StageHandler.currentLevel = 50;
		StageHandler.startBonus = StageHandler.NONE;
		stage.SaveStartingLevel();
		Assert.Equal(5000, StageHandler.startBonus);
	}
}
