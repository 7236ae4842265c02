/*
 * Runs the in-game stage of a side-scrolling run. It loads and frees background and HUD textures,
 * advances the level on a fixed timer and cross-fades one stage's backgrounds into the next at set
 * levels. It also scrolls the active backdrop, keeps the life, sword-charge and power-up icons in
 * step with static PlayerHandler values, and spawns each new platform to the right of the last
 * one. Most run state lives in public static fields shared with the rest of the game. Awake
 * prepares meshes and screen layout, Init starts a run, Update drives a small state machine from
 * INITING through UPDATING, and Clear marks the run for the reset that Update's CLEARING branch
 * carries out, while ClearFinal destroys spawned objects. SaveStartingLevel rounds the reached
 * level down to a checkpoint and stores it with PlayerPrefs for the next run.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class StageHandler : MonoBehaviour
{
	// ENUM
	[NonSerialized]
	public static int INITING;
	/// <summary>
	/// Seconds of counted gameplay since the last level-up. Update adds the clamped frame time and
	/// subtracts LEVEL_DURATION on each level-up, so any overshoot carries into the next level. The
	/// CLEARING branch resets it to 0.
	/// </summary>
	private float levelUpTimer;
	/// <summary>
	/// Age in seconds of the level-up particle burst, or -1 when no burst is running. A level-up
	/// sets it to 0, and Update stops the emitter and returns it to -1 once it reaches
	/// ENV_EFFECT_TTL.
	/// </summary>
	private float envLvUpTimer = -1f;
	/// <summary>
	/// Set together with needStageTransition at the levels that change stage. The first transition
	/// frame clears it and does the one-time work (clean-up, texture load, activating the new
	/// layers at alpha 0) before the fade starts.
	/// </summary>
	private bool needStageAllocation;
	/// <summary>
	/// Most recently spawned platform and its box collider; the next platform is placed relative to
	/// this position and half-width. Both are null at the start of a run, and then the camera
	/// position and the new platform's own half-width are used instead.
	/// </summary>
	private Transform lastPlatformTransform;
	private BoxCollider lastPlatformCollider;
	[NonSerialized]
	public static int PLATFORMS = 10;
	[NonSerialized]
	public static int SLICED_ELEMENTS = 16;
	[NonSerialized]
	public static int SLICED_ENEMIES = 17;
	[NonSerialized]
	public static int PLAYER = 18;
	[NonSerialized]
	public static int PLAYER_AURA = 20;
	[NonSerialized]
	public static int BONUS_ELEMENTS = 21;
	[NonSerialized]
	public static int CAM = 12;
	[NonSerialized]
	public static int UI_ELEMENTS = 11;
	[NonSerialized]
	public static int SIZE_ONLY = 15;
	[NonSerialized]
	public static int SHURIKEN = 22;
	[NonSerialized]
	public static int GOD_OF_POVERTY = 23;
	[NonSerialized]
	public static int SPIKED_BRICK = 24;
	[NonSerialized]
	public static int LUCKY_CAT = 25;
	[NonSerialized]
	public static int GHOST_TILES = 26;
	[NonSerialized]
	public static int PLAYER_PLATFORM = 27;
	[NonSerialized]
	public static int BOMB = 28;
	[NonSerialized]
	public static int PLAYER_TIGER = 29;
	[NonSerialized]
	public static int SLICE_PHYSICS_ELEMENTS = 30;
	/// <summary>
	/// NONE (-1) means unset. stageState, the current stage and level, and every start value begin
	/// as NONE, and Init falls back to the first stage and level 1 while startStage or startLevel
	/// still equals it.
	/// </summary>
	[NonSerialized]
	public static int NONE = -1;
	/// <summary>
	/// UPDATING and CLEARING are two of the three states Update switches on; the third, INITING,
	/// has no initializer and so is 0. Any other stageState value, such as NONE after clearing,
	/// makes Update do nothing beyond the pause check and the frame-time clamp.
	/// </summary>
	[NonSerialized]
	public static int UPDATING = 1;
	[NonSerialized]
	public static int CLEARING = 2;
	// VAL
	[NonSerialized]
	public static float LEVEL_DURATION = 20f;
	// SLICING ------------------------------
	[NonSerialized]
	public static int SLICE_FINGER = 8;
	[NonSerialized]
	public static int SLICE_ELEMENTS = 9;
	[NonSerialized]
	public static int SLICE_ENEMIES_T = 13;
	[NonSerialized]
	public static int SLICE_ENEMIES_A = 14;
	[NonSerialized]
	public static int BONUS_SOUL = 19;
	/// <summary>
	/// Static copy of swordChargeRenderer made in Awake. The HUD code here reads the charge bar's
	/// material through this field, so it can only be used after Awake has run.
	/// </summary>
	[NonSerialized]
	public static Renderer swordBarChargeRenderer;
	/// <summary>
	/// Inspector-assigned HUD pieces: the sword bar and its charge overlay, three life icons, three
	/// power-up icons with their mesh filters, and the next-stage text that the stage-transition
	/// coroutine shows and hides.
	/// </summary>
	public Renderer swordBarRenderer;
	public Renderer swordChargeRenderer;
	/// <summary>
	/// Its x scale is the visible fill of the charge bar. Update sets it from the sword or tiger
	/// charge, and Init sets it to 1.01.
	/// </summary>
	public Transform swordChargeTransform;
	public MeshFilter swordBarMeshFilter;
	/// <summary>
	/// Awake shifts this mesh and gives it new UVs; the base bar's mesh only gets new UVs.
	/// </summary>
	public MeshFilter swordChargeMeshFilter;
	public Renderer lifePoint01Renderer;
	public Renderer lifePoint02Renderer;
	public Renderer lifePoint03Renderer;
	public Renderer powSwordRenderer;
	public Renderer powShurikenRenderer;
	public Renderer powSandalsRenderer;
	/// <summary>
	/// Awake sets their UVs once, so each picks one cell from the shared power-up atlas loaded in
	/// LoadInGameAssets.
	/// </summary>
	public MeshFilter powSwordMeshFilter;
	public MeshFilter powShurikenMeshFilter;
	public MeshFilter powSandalsMeshFilter;
	public TextMesh textNextStage;
	/// <summary>
	/// Stage identifiers. STAGE_BAMBOO_FOREST has no initializer and so is 0, which gives the order
	/// 0 to 4 that Update walks through at levels 11, 21, 31 and 41: bamboo forest, rice fields,
	/// summer night town, cloudy mountains, great shrine.
	/// </summary>
	[NonSerialized]
	public static int STAGE_RICE_FIELDS = 1;
	[NonSerialized]
	public static int STAGE_BAMBOO_FOREST;
	[NonSerialized]
	public static int STAGE_SUMMER_NIGHT_TOWN = 2;
	[NonSerialized]
	public static int STAGE_CLOUDY_MOUNTAINS = 3;
	[NonSerialized]
	public static int STAGE_GREAT_SHRINE = 4;
	// STAGE --------------------------------
	[NonSerialized]
	public static int stageState = NONE;
	/// <summary>
	/// Selects which background set LoadNewStage, UnloadPrevStage, Init and Update act on. Update
	/// changes it at levels 11, 21, 31 and 41, before the cross-fade starts.
	/// </summary>
	[NonSerialized]
	public static int currentStage = NONE;
	/// <summary>
	/// Starts at startLevel or 1, rises by one per LEVEL_DURATION of counted play, and is held at
	/// 50; lastLevel keeps the value it had before the latest level-up. From level 1, reaching 50
	/// takes 49 level-ups, or 980 seconds of counted time at 20 s each.
	/// </summary>
	[NonSerialized]
	public static int currentLevel = NONE;
	[NonSerialized]
	public static int lastLevel = NONE;
	/// <summary>
	/// Request flag for the platform spawner in Update. The spawner clears it at once, so one
	/// request yields one platform, and the CLEARING branch sets it back to true for the next run.
	/// </summary>
	[NonSerialized]
	public static bool needNewPlatform = true;
	/// <summary>
	/// While true, the spawner uses platform02Prefab and places it at the anchor's x and y with no
	/// random gap. The CLEARING branch resets it to true.
	/// </summary>
	[NonSerialized]
	public static bool startPlatform = true;
	/// <summary>
	/// Set once the level would pass 50. It stops further level-ups and makes the next spawned
	/// platform a platform04Prefab tagged "end_platform".
	/// </summary>
	[NonSerialized]
	public static bool endPlatform;
	/// <summary>
	/// True while a background cross-fade is running. It also lets Update keep running while
	/// LoopHandler.gameInPause is set, so the fade can finish during the pause it triggers.
	/// </summary>
	[NonSerialized]
	public static bool needStageTransition;
	/// <summary>
	/// Depth of this object, read in Awake; every spawned platform is placed at this z.
	/// </summary>
	[NonSerialized]
	public static float STAGE_Z_POS;
	/// <summary>
	/// Checkpoint values for the next run. Init reads startStage and startLevel and passes score,
	/// coins and kills to ScoreHandler. Update overwrites the score, coins and kills at checkpoint
	/// levels, and SaveStartingLevel sets and persists all of them.
	/// </summary>
	[NonSerialized]
	public static int startStage = NONE;
	[NonSerialized]
	public static int startLevel = NONE;
	[NonSerialized]
	public static int startScore = NONE;
	/// <summary>
	/// Carried bonus that grows by 5000 per game clear, is capped at 25000, and becomes the
	/// starting score after a clear.
	/// </summary>
	[NonSerialized]
	public static int startBonus = NONE;
	[NonSerialized]
	public static int startCoins = NONE;
	[NonSerialized]
	public static int startKills = NONE;
	/// <summary>
	/// How long, in seconds, the level-up particle emitter keeps emitting and following the camera;
	/// 3 as declared.
	/// </summary>
	[NonSerialized]
	public static float ENV_EFFECT_TTL = 3f;
	[NonSerialized]
	public static float FIRST_PLATFORM_DEALLOC_TTL = 10f;
	/// <summary>
	/// Static copies of inspector references (finger slicer, player jump effect, player shuriken),
	/// filled in Awake from the matching instance fields.
	/// </summary>
	[NonSerialized]
	public static Transform slicerTransform;
	public Transform fingerSlicerTransform;
	/// <summary>
	/// Collaborators that Init starts and ClearFinal stops along with the run. LevelConfigurator's
	/// static platform preferences and distances also drive platform spawning in Update.
	/// </summary>
	public LevelConfigurator lvConfigScript;
	public CameraHandler cameraScript;
	public ScoreHandler scoreScript;
	/// <summary>
	/// Cached in Awake; the camera position anchors the first platform and the level-up particle
	/// effect.
	/// </summary>
	private Transform cameraTransform;
	/// <summary>
	/// Instance created from playerPrefab in Init and destroyed in ClearFinal, so ClearFinal needs
	/// Init to have run.
	/// </summary>
	private Transform playerTransform;
	/// <summary>
	/// This object's own transform, cached in Awake. Its z is the stage depth, platforms become its
	/// children, and its parent receives the player.
	/// </summary>
	private Transform objectTransform;
	/// <summary>
	/// Effect started with Init by Init and by the night-town transition, and stopped with Clear by
	/// the cloudy-mountains transition and by ClearFinal.
	/// </summary>
	public FireworksManager envEffect02Script;
	/// <summary>
	/// Particle emitter switched on at each level-up; Awake caches its transform in
	/// envEffect01Transform.
	/// </summary>
	public ParticleEmitter envEffect01Emitter;
	private Transform envEffect01Transform;
	/// <summary>
	/// Background layers grouped by stage number, paired by LoadNewStage as 01 bamboo forest, 02
	/// rice fields, 03 summer night town, 04 cloudy mountains and 05 great shrine. Each group is
	/// scaled per screen shape, textured when its stage loads, cross-faded by alpha and scrolled by
	/// texture offset or rotation.
	/// </summary>
	public Renderer BgStaticStage01Renderer;
	public Renderer BgSphereStage01Renderer;
	public Transform BgSphereStage01Transform;
	public Renderer BgStaticStage02Renderer;
	public Renderer BgPlaneStage02Renderer;
	public Renderer BgStaticStage03Renderer;
	public Renderer BgParallax01Stage03Renderer;
	public Renderer BgParallax02Stage03Renderer;
	public Renderer BgStaticStage04Renderer;
	public Renderer BgPlaneStage04Renderer;
	public Renderer BgParallax01Stage04Renderer;
	public Renderer BgParallax02Stage04Renderer;
	public Renderer BgStaticStage05Renderer;
	public Renderer BgParallax01Stage05Renderer;
	public Renderer BgParallax02Stage05Renderer;
	[NonSerialized]
	public static Transform jumpFXTransform;
	[NonSerialized]
	public static Transform shurikenTransform;
	/// <summary>
	/// Inspector references that Awake copies into the static jumpFXTransform and
	/// shurikenTransform.
	/// </summary>
	public Transform playerJumpFXTransform;
	public Transform playerShurikenTransform;
	// OTHER TRANSFORMS ---------------------
	public Transform platform01Prefab;
	/// <summary>
	/// Platform prefabs 01 to 09, picked by weighted dice in Update. 02 is used for the start
	/// platform and 04 for the end platform.
	/// </summary>
	public Transform platform02Prefab;
	public Transform platform03Prefab;
	public Transform platform04Prefab;
	public Transform platform05Prefab;
	public Transform platform06Prefab;
	public Transform platform07Prefab;
	public Transform platform08Prefab;
	public Transform platform09Prefab;
	/// <summary>
	/// Loaded from Resources in LoadInGameAssets and released in UnloadInGameAssets. Init
	/// instantiates it, so a run started with Init(false) relies on an earlier full load still
	/// being in place.
	/// </summary>
	private Transform playerPrefab;
	// VALUES -------------------------------
	private const float SPINNING_HALF_FULL_SEG_SIZE = 0.0126f;
	/// <summary>
	/// Mesh data for the two halves of a cut square, filled once by CalculateMeshPartsData in
	/// Awake. There are A and B arrays for vertical, horizontal and two diagonal cuts, each as
	/// vertices, texture coordinates and triangle indices.
	/// </summary>
	[NonSerialized]
	public static Vector3[] verticalSliceAVertices;
	[NonSerialized]
	public static Vector3[] horizontalSliceAVertices;
	[NonSerialized]
	public static Vector3[] diagonal1SliceAVertices;
	[NonSerialized]
	public static Vector3[] diagonal2SliceAVertices;
	[NonSerialized]
	public static Vector2[] verticalSliceATexCoords;
	[NonSerialized]
	public static Vector2[] horizontalSliceATexCoords;
	[NonSerialized]
	public static Vector2[] diagonal1SliceATexCoords;
	[NonSerialized]
	public static Vector2[] diagonal2SliceATexCoords;
	[NonSerialized]
	public static int[] verticalSliceATriangles;
	[NonSerialized]
	public static int[] horizontalSliceATriangles;
	[NonSerialized]
	public static int[] diagonal1SliceATriangles;
	[NonSerialized]
	public static int[] diagonal2SliceATriangles;
	/// <summary>
	/// The B arrays hold the complementary half of each cut, so an A half and its B half together
	/// cover the whole square.
	/// </summary>
	[NonSerialized]
	public static Vector3[] verticalSliceBVertices;
	[NonSerialized]
	public static Vector3[] horizontalSliceBVertices;
	[NonSerialized]
	public static Vector3[] diagonal1SliceBVertices;
	[NonSerialized]
	public static Vector3[] diagonal2SliceBVertices;
	[NonSerialized]
	public static Vector2[] verticalSliceBTexCoords;
	[NonSerialized]
	public static Vector2[] horizontalSliceBTexCoords;
	[NonSerialized]
	public static Vector2[] diagonal1SliceBTexCoords;
	[NonSerialized]
	public static Vector2[] diagonal2SliceBTexCoords;
	[NonSerialized]
	public static int[] verticalSliceBTriangles;
	[NonSerialized]
	public static int[] horizontalSliceBTriangles;
	[NonSerialized]
	public static int[] diagonal1SliceBTriangles;
	[NonSerialized]
	public static int[] diagonal2SliceBTriangles;

    /// <summary>
    /// Caches references, copies inspector fields into statics, records the stage depth and builds
    /// the slice mesh data. It then reshapes the sword-bar meshes and power-up icon UVs and lays
    /// out the HUD and backgrounds for the screen shape. Code that reads these statics needs this
    /// Awake to have run first.
    /// </summary>
    public void Awake()
    {
        slicerTransform = fingerSlicerTransform;
        cameraTransform = cameraScript.transform;
        objectTransform = transform;
        swordBarChargeRenderer = swordChargeRenderer;
        jumpFXTransform = playerJumpFXTransform;
        shurikenTransform = playerShurikenTransform;
        envEffect01Transform = envEffect01Emitter.transform;
        STAGE_Z_POS = objectTransform.position.z;
        CalculateMeshPartsData();

        // For the charging sword bar renderer, we need to move the mesh to the left
        // because it's place on top of the sword bar one.
        Mesh mesh = swordChargeMeshFilter.mesh;
        // Every vertex moves 0.0125 units along x. Mesh.vertices returns a copy, so the edited
        // array has to be assigned back below for the change to take effect.
        Vector3[] vertices = mesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i].x -= 0.0125f;
        }
        mesh.vertices = vertices;
        // Prepare the vertical UVMapping for both mesh.
        Vector2[] swordBarUVs = new Vector2[4];
        Vector2[] swordChargeUVs = new Vector2[4];
        swordBarUVs[0] = new Vector2(0, 0);
        swordBarUVs[1] = new Vector2(1, 0);
        swordBarUVs[2] = new Vector2(1, 0.5f);
        swordBarUVs[3] = new Vector2(0, 0.5f);
        swordChargeUVs[0] = new Vector2(0, 0.5f);
        swordChargeUVs[1] = new Vector2(1, 0.5f);
        swordChargeUVs[2] = new Vector2(1, 1f);
        swordChargeUVs[3] = new Vector2(0, 1f);
        swordBarMeshFilter.mesh.uv = swordBarUVs;
        mesh.uv = swordChargeUVs;
        // Change the pews ups meshes uv mapping to the right cell
        powSwordMeshFilter.mesh.uv = SpriteInfo.SPRITE_X4_FRAME_03;
        powShurikenMeshFilter.mesh.uv = SpriteInfo.SPRITE_X4_FRAME_02;
        powSandalsMeshFilter.mesh.uv = SpriteInfo.SPRITE_X4_FRAME_01;
        // Stage related
        AdjustToCurrentScreen();
    }

    /// <summary>
    /// Changes only the world x of a transform. Transform.position is a struct value, so it is
    /// read, edited and assigned back; SetPositionY does the same for y.
    /// </summary>
    private static void SetPositionX(Transform target, float x)
    {
        Vector3 tmpPos = target.position;
        tmpPos.x = x;
        target.position = tmpPos;
    }

    private static void SetPositionY(Transform target, float y)
    {
        Vector3 tmpPos = target.position;
        tmpPos.y = y;
        target.position = tmpPos;
    }

    /// <summary>
    /// Uses LoopHandler.deviceScreenAR to choose fixed scales and heights for every stage's
    /// background layers and x positions for the life and power-up icons. An aspect ratio that
    /// matches no branch leaves all of these transforms as they were. All five stages are laid out,
    /// not just the current one, so a later stage change needs no new layout.
    /// </summary>
    public void AdjustToCurrentScreen()
    {
        if (LoopHandler.deviceScreenAR == LoopHandler.SCREEN_AR_3_2)
        {
            // The bamboo sphere's scale and height are the same in every branch; only the static
            // backdrop behind it changes scale with the aspect ratio.
            BgStaticStage01Renderer.transform.localScale = new Vector3(1035f, 1035f, 1f);
            BgSphereStage01Renderer.transform.localScale = new Vector3(15f, 15.5f, 12f);
            SetPositionY(BgSphereStage01Renderer.transform, -0.5f);

			BgStaticStage02Renderer.transform.localScale = new Vector3(70f, 70f, 1f);
            BgPlaneStage02Renderer.transform.localScale = new Vector3(218f, 194f, 1f);
            SetPositionY(BgPlaneStage02Renderer.transform, -0.74f);

			BgStaticStage03Renderer.transform.localScale = new Vector3(70f, 70f, 1f);
			BgParallax01Stage03Renderer.transform.localScale = new Vector3(70f, 70f, 1f);
			BgParallax02Stage03Renderer.transform.localScale = new Vector3(70f, 70f, 1f);
            SetPositionY(BgStaticStage03Renderer.transform, -0.005f);
			SetPositionY(BgParallax01Stage03Renderer.transform, -0.175f);
			SetPositionY(BgParallax02Stage03Renderer.transform, -0.06f);

			BgStaticStage04Renderer.transform.localScale = new Vector3(70f, 70f, 1f);
			BgPlaneStage04Renderer.transform.localScale = new Vector3(230f, 194f, 1f);
			BgParallax01Stage04Renderer.transform.localScale = new Vector3(82f, 41f, 1f);
			BgParallax02Stage04Renderer.transform.localScale = new Vector3(240f, 60f, 1f);
            SetPositionY(BgStaticStage04Renderer.transform, -0.005f);
			SetPositionY(BgPlaneStage04Renderer.transform, -0.11f);
			SetPositionY(BgParallax01Stage04Renderer.transform, 0.04f);
			SetPositionY(BgParallax02Stage04Renderer.transform, 0.15f);

			BgStaticStage05Renderer.transform.localScale = new Vector3(70f, 70f, 1f);
			BgParallax01Stage05Renderer.transform.localScale = new Vector3(70f, 70f, 1f);
			BgParallax02Stage05Renderer.transform.localScale = new Vector3(70f, 35f, 1f);
            SetPositionY(BgStaticStage05Renderer.transform, 0.025f);
			SetPositionY(BgParallax01Stage05Renderer.transform, 0f);
			SetPositionY(BgParallax02Stage05Renderer.transform, -0.2f);

            // Life icons and power-up icons share the same three x positions, here 0.048 apart, so
            // each power-up icon sits in the column of a life icon.
            SetPositionX(lifePoint01Renderer.transform, 0.312f);
            SetPositionX(lifePoint02Renderer.transform, 0.36f);
            SetPositionX(lifePoint03Renderer.transform, 0.408f);

            SetPositionX(powSwordRenderer.transform, 0.312f);
            SetPositionX(powShurikenRenderer.transform, 0.36f);
            SetPositionX(powSandalsRenderer.transform, 0.408f);
        }
        else if (LoopHandler.deviceScreenAR == LoopHandler.SCREEN_AR_4_3)
        {
            BgStaticStage01Renderer.transform.localScale = new Vector3(1035f, 1035f, 1f);
            BgSphereStage01Renderer.transform.localScale = new Vector3(15f, 15.5f, 12f);
            SetPositionY(BgSphereStage01Renderer.transform, -0.5f);

        	BgStaticStage02Renderer.transform.localScale = new Vector3(69f, 69f, 1f);
            BgPlaneStage02Renderer.transform.localScale = new Vector3(196f, 194f, 1f);
            SetPositionY(BgPlaneStage02Renderer.transform, -0.74f);

        	BgStaticStage03Renderer.transform.localScale = new Vector3(69f, 69f, 1f);
			BgParallax01Stage03Renderer.transform.localScale = new Vector3(69f, 69f, 1f);
			BgParallax02Stage03Renderer.transform.localScale = new Vector3(69f, 69f, 1f);
            SetPositionY(BgStaticStage03Renderer.transform, 0f);
			SetPositionY(BgParallax01Stage03Renderer.transform, -0.18f);
			SetPositionY(BgParallax02Stage03Renderer.transform, -0.07f);

			BgStaticStage04Renderer.transform.localScale = new Vector3(69f, 69f, 1f);
			BgPlaneStage04Renderer.transform.localScale = new Vector3(200f, 194f, 1f);
			BgParallax01Stage04Renderer.transform.localScale = new Vector3(82f, 41f, 1f);
			BgParallax02Stage04Renderer.transform.localScale = new Vector3(236f, 59f, 1f);
            SetPositionY(BgStaticStage04Renderer.transform, 0f);
			SetPositionY(BgPlaneStage04Renderer.transform, -0.085f);
			SetPositionY(BgParallax01Stage04Renderer.transform, 0.075f);
			SetPositionY(BgParallax02Stage04Renderer.transform, 0.22f);

			BgStaticStage05Renderer.transform.localScale = new Vector3(69f, 69f, 1f);
			BgParallax01Stage05Renderer.transform.localScale = new Vector3(69f, 69f, 1f);
			BgParallax02Stage05Renderer.transform.localScale = new Vector3(69f, 34.5f, 1f);
            SetPositionY(BgStaticStage05Renderer.transform, 0.035f);
			SetPositionY(BgParallax01Stage05Renderer.transform, 0.01f);
			SetPositionY(BgParallax02Stage05Renderer.transform, -0.19f);

            // The 4:3 layout packs the icons closer, 0.046 apart, starting at 0.268.
            SetPositionX(lifePoint01Renderer.transform, 0.268f);
            SetPositionX(lifePoint02Renderer.transform, 0.314f);
            SetPositionX(lifePoint03Renderer.transform, 0.36f);

            SetPositionX(powSwordRenderer.transform, 0.268f);
            SetPositionX(powShurikenRenderer.transform, 0.314f);
            SetPositionX(powSandalsRenderer.transform, 0.36f);
        }
        else if (LoopHandler.deviceScreenAR == LoopHandler.SCREEN_AR_5_3)
        {
            // Wider ratios scale the backgrounds up. The bamboo static layer grows from 1035 at
            // 3:2 and 4:3 to 1148 here at 5:3, and the icons start further right, at 0.359.
            BgStaticStage01Renderer.transform.localScale = new Vector3(1148f, 1148f, 1f);
            BgSphereStage01Renderer.transform.localScale = new Vector3(15f, 15.5f, 12f);
            SetPositionY(BgSphereStage01Renderer.transform, -0.5f);

			BgStaticStage02Renderer.transform.localScale = new Vector3(77f, 77f, 1f);
            BgPlaneStage02Renderer.transform.localScale = new Vector3(245f, 194f, 1f);
            SetPositionY(BgPlaneStage02Renderer.transform, -0.735f);

			BgStaticStage03Renderer.transform.localScale = new Vector3(77f, 77f, 1f);
			BgParallax01Stage03Renderer.transform.localScale = new Vector3(77f, 77f, 1f);
			BgParallax02Stage03Renderer.transform.localScale = new Vector3(77f, 77f, 1f);
			SetPositionY(BgStaticStage03Renderer.transform, -0.06f);
			SetPositionY(BgParallax01Stage03Renderer.transform, -0.135f);
			SetPositionY(BgParallax02Stage03Renderer.transform, -0.12f);

			BgStaticStage04Renderer.transform.localScale = new Vector3(77f, 77f, 1f);
			BgPlaneStage04Renderer.transform.localScale = new Vector3(252f, 194f, 1f);
			BgParallax01Stage04Renderer.transform.localScale = new Vector3(84f, 42f, 1f);
			BgParallax02Stage04Renderer.transform.localScale = new Vector3(236f, 59f, 1f);
			SetPositionY(BgStaticStage04Renderer.transform, -0.067f);
			SetPositionY(BgPlaneStage04Renderer.transform, -0.32f);
			SetPositionY(BgParallax01Stage04Renderer.transform, 0.025f);
			SetPositionY(BgParallax02Stage04Renderer.transform, 0f);

			BgStaticStage05Renderer.transform.localScale = new Vector3(77f, 77f, 1f);
			BgParallax01Stage05Renderer.transform.localScale = new Vector3(77f, 77f, 1f);
			BgParallax02Stage05Renderer.transform.localScale = new Vector3(77f, 38.5f, 1f);
			SetPositionY(BgStaticStage05Renderer.transform, 0.03f);
			SetPositionY(BgParallax01Stage05Renderer.transform, 0.05f);
			SetPositionY(BgParallax02Stage05Renderer.transform, -0.17f);

            SetPositionX(lifePoint01Renderer.transform, 0.359f);
            SetPositionX(lifePoint02Renderer.transform, 0.407f);
            SetPositionX(lifePoint03Renderer.transform, 0.455f);

            SetPositionX(powSwordRenderer.transform, 0.359f);
            SetPositionX(powShurikenRenderer.transform, 0.407f);
            SetPositionX(powSandalsRenderer.transform, 0.455f);
        }
        else if (LoopHandler.deviceScreenAR == LoopHandler.SCREEN_AR_5_3_B)
        {
            // 5:3 B differs from 5:3 only by small tweaks, for example 79 instead of 77 for the
            // static layers and icons 0.01 further right.
            BgStaticStage01Renderer.transform.localScale = new Vector3(1177f, 1177f, 1f);
            BgSphereStage01Renderer.transform.localScale = new Vector3(15f, 15.5f, 12f);
            SetPositionY(BgSphereStage01Renderer.transform, -0.5f);

		 	BgStaticStage02Renderer.transform.localScale = new Vector3(79f, 79f, 1f);
            BgPlaneStage02Renderer.transform.localScale = new Vector3(250f, 194f, 1f);
            SetPositionY(BgPlaneStage02Renderer.transform, -0.73f);

			BgStaticStage03Renderer.transform.localScale = new Vector3(79f, 79f, 1f);
			BgParallax01Stage03Renderer.transform.localScale = new Vector3(79f, 79f, 1f);
			BgParallax02Stage03Renderer.transform.localScale = new Vector3(79f, 79f, 1f);
			SetPositionY(BgStaticStage03Renderer.transform, -0.06f);
			SetPositionY(BgParallax01Stage03Renderer.transform, -0.145f);
			SetPositionY(BgParallax02Stage03Renderer.transform, -0.13f);

			BgStaticStage04Renderer.transform.localScale = new Vector3(79f, 79f, 1f);
			BgPlaneStage04Renderer.transform.localScale = new Vector3(259f, 194f, 1f);
			BgParallax01Stage04Renderer.transform.localScale = new Vector3(84f, 42f, 1f);
			BgParallax02Stage04Renderer.transform.localScale = new Vector3(236f, 59f, 1f);
			SetPositionY(BgStaticStage04Renderer.transform, -0.067f);
			SetPositionY(BgPlaneStage04Renderer.transform, -0.32f);
			SetPositionY(BgParallax01Stage04Renderer.transform, 0.025f);
			SetPositionY(BgParallax02Stage04Renderer.transform, 0f);

			BgStaticStage05Renderer.transform.localScale = new Vector3(79f, 79f, 1f);
			BgParallax01Stage05Renderer.transform.localScale = new Vector3(79f, 79f, 1f);
			BgParallax02Stage05Renderer.transform.localScale = new Vector3(79f, 39.5f, 1f);
			SetPositionY(BgStaticStage05Renderer.transform, 0.03f);
			SetPositionY(BgParallax01Stage05Renderer.transform, 0.05f);
			SetPositionY(BgParallax02Stage05Renderer.transform, -0.18f);

            SetPositionX(lifePoint01Renderer.transform, 0.369f);
            SetPositionX(lifePoint02Renderer.transform, 0.417f);
            SetPositionX(lifePoint03Renderer.transform, 0.465f);

            SetPositionX(powSwordRenderer.transform, 0.369f);
            SetPositionX(powShurikenRenderer.transform, 0.417f);
            SetPositionX(powSandalsRenderer.transform, 0.465f);
        }
        else if (LoopHandler.deviceScreenAR == LoopHandler.SCREEN_AR_16_9)
        {
            // 16:9, the widest ratio here, has the largest background scales (1225 for the bamboo
            // static layer, 82 for the other static layers) and the icons furthest right, from
            // 0.39.
            BgStaticStage01Renderer.transform.localScale = new Vector3(1225f, 1225f, 1f);
            BgSphereStage01Renderer.transform.localScale = new Vector3(15f, 15.5f, 12f);
            SetPositionY(BgSphereStage01Renderer.transform, -0.5f);

			BgStaticStage02Renderer.transform.localScale = new Vector3(82f, 82f, 1f);
            BgPlaneStage02Renderer.transform.localScale = new Vector3(261f, 194f, 1f);
            SetPositionY(BgPlaneStage02Renderer.transform, -0.73f);

			BgStaticStage03Renderer.transform.localScale = new Vector3(82f, 82f, 1f);
			BgParallax01Stage03Renderer.transform.localScale = new Vector3(82f, 82f, 1f);
			BgParallax02Stage03Renderer.transform.localScale = new Vector3(82f, 82f, 1f);
			SetPositionY(BgStaticStage03Renderer.transform, -0.06f);
			SetPositionY(BgParallax01Stage03Renderer.transform, -0.135f);
			SetPositionY(BgParallax02Stage03Renderer.transform, -0.12f);

			BgStaticStage04Renderer.transform.localScale = new Vector3(82f, 82f, 1f);
			BgPlaneStage04Renderer.transform.localScale = new Vector3(272f, 194f, 1f);
			BgParallax01Stage04Renderer.transform.localScale = new Vector3(86f, 43f, 1f);
			BgParallax02Stage04Renderer.transform.localScale = new Vector3(236f, 59f, 1f);	
			SetPositionY(BgStaticStage04Renderer.transform, -0.105f);
			SetPositionY(BgPlaneStage04Renderer.transform, -0.45f);
			SetPositionY(BgParallax01Stage04Renderer.transform, 0.01f);
			SetPositionY(BgParallax02Stage04Renderer.transform, -0.12f);

			BgStaticStage05Renderer.transform.localScale = new Vector3(82f, 82f, 1f);
			BgParallax01Stage05Renderer.transform.localScale = new Vector3(82f, 82f, 1f);
			BgParallax02Stage05Renderer.transform.localScale = new Vector3(82f, 41f, 1f);
			SetPositionY(BgStaticStage05Renderer.transform, 0.03f);
			SetPositionY(BgParallax01Stage05Renderer.transform, 0.05f);
			SetPositionY(BgParallax02Stage05Renderer.transform, -0.185f);

            SetPositionX(lifePoint01Renderer.transform, 0.39f);
            SetPositionX(lifePoint02Renderer.transform, 0.438f);
            SetPositionX(lifePoint03Renderer.transform, 0.486f);

            SetPositionX(powSwordRenderer.transform, 0.39f);
            SetPositionX(powShurikenRenderer.transform, 0.438f);
            SetPositionX(powSandalsRenderer.transform, 0.486f);
        }
        else if (LoopHandler.deviceScreenAR == LoopHandler.SCREEN_AR_16_10)
        {
            // 16:10 sits between 3:2 and 5:3, with 1102 for the bamboo static layer and 74 for the
            // other static layers.
            BgStaticStage01Renderer.transform.localScale = new Vector3(1102f, 1102f, 1f);
            BgSphereStage01Renderer.transform.localScale = new Vector3(15f, 15.5f, 12f);
            SetPositionY(BgSphereStage01Renderer.transform, -0.5f);

		 	BgStaticStage02Renderer.transform.localScale = new Vector3(74f, 74f, 1f);
            BgPlaneStage02Renderer.transform.localScale = new Vector3(235f, 194f, 1f);
            SetPositionY(BgPlaneStage02Renderer.transform, -0.736f);

			BgStaticStage03Renderer.transform.localScale = new Vector3(74f, 74f, 1f);
			BgParallax01Stage03Renderer.transform.localScale = new Vector3(74f, 74f, 1f);
			BgParallax02Stage03Renderer.transform.localScale = new Vector3(74f, 74f, 1f);
			SetPositionY(BgStaticStage03Renderer.transform, -0.04f);
			SetPositionY(BgParallax01Stage03Renderer.transform, -0.16f);
			SetPositionY(BgParallax02Stage03Renderer.transform, -0.12f);

			BgStaticStage04Renderer.transform.localScale = new Vector3(74f, 74f, 1f);
			BgPlaneStage04Renderer.transform.localScale = new Vector3(240f, 194f, 1f);
			BgParallax01Stage04Renderer.transform.localScale = new Vector3(84f, 42f, 1f);
			BgParallax02Stage04Renderer.transform.localScale = new Vector3(244f, 61f, 1f);	
			SetPositionY(BgStaticStage04Renderer.transform, -0.04f);
			SetPositionY(BgPlaneStage04Renderer.transform, -0.22f);
			SetPositionY(BgParallax01Stage04Renderer.transform, 0.05f);
			SetPositionY(BgParallax02Stage04Renderer.transform, 0.05f);

			BgStaticStage05Renderer.transform.localScale = new Vector3(74f, 74f, 1f);
			BgParallax01Stage05Renderer.transform.localScale = new Vector3(74f, 74f, 1f);
			BgParallax02Stage05Renderer.transform.localScale = new Vector3(74f, 37.5f, 1f);
			SetPositionY(BgStaticStage05Renderer.transform, 0.03f);
			SetPositionY(BgParallax01Stage05Renderer.transform, 0.05f);
			SetPositionY(BgParallax02Stage05Renderer.transform, -0.17f);

            SetPositionX(lifePoint01Renderer.transform, 0.339f);
            SetPositionX(lifePoint02Renderer.transform, 0.387f);
            SetPositionX(lifePoint03Renderer.transform, 0.435f);

            SetPositionX(powSwordRenderer.transform, 0.339f);
            SetPositionX(powShurikenRenderer.transform, 0.387f);
            SetPositionX(powSandalsRenderer.transform, 0.435f);
        }
	}

	/// <summary>
	/// Loads the player prefab and HUD textures through Resources, then the current stage's
	/// backgrounds via LoadNewStage. currentStage therefore has to be set before this is called, as
	/// Init does.
	/// </summary>
	public void LoadInGameAssets()
    {
		// Only the prefab's transform is kept; Init later instantiates from it.
		GameObject player = (GameObject)Resources.Load("Prefab/Player");
		playerPrefab = player.transform;
		// UI
		lifePoint01Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Elements/Bonus/life_256");
		// The second and third life icons reuse the first icon's texture instead of loading it
		// again, so all three show the same image.
		lifePoint02Renderer.material.mainTexture = lifePoint01Renderer.material.mainTexture;
       	lifePoint03Renderer.material.mainTexture = lifePoint01Renderer.material.mainTexture;
        // Sword Bar & Power ups
        powSwordRenderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Elements/Bonus/AtlasSheet#Power_ups");
        powShurikenRenderer.material.mainTexture = powSwordRenderer.material.mainTexture;
        powSandalsRenderer.material.mainTexture = powSwordRenderer.material.mainTexture;
        swordBarRenderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_UI/AtlasSheet#Spirit_Bar");
        // swordBarChargeRenderer is the same renderer as swordChargeRenderer, copied in Awake.
        // Both halves of the bar draw from one texture and are told apart by the UVs set in Awake.
        swordBarChargeRenderer.material.mainTexture = swordBarRenderer.material.mainTexture;
       	// The stage backgrounds load last, for whatever stage the caller has already chosen.
       	LoadNewStage();
    }

	/// <summary>
	/// Drops the player prefab reference and clears every HUD texture and the background textures
	/// of all five stages. It only removes references and does not call
	/// Resources.UnloadUnusedAssets itself.
	/// </summary>
	public void UnloadInGameAssets()
    {
		playerPrefab = null;
        // UI
        lifePoint01Renderer.material.mainTexture = null;
       	lifePoint02Renderer.material.mainTexture = null;
       	lifePoint03Renderer.material.mainTexture = null;
        // Sword Bar & Power ups
        powSwordRenderer.material.mainTexture = null;
        powShurikenRenderer.material.mainTexture = null;
        powSandalsRenderer.material.mainTexture = null;
        swordBarRenderer.material.mainTexture = null;
        swordBarChargeRenderer.material.mainTexture = null;
        // Bg
        BgStaticStage01Renderer.material.mainTexture = null;
      	BgSphereStage01Renderer.material.mainTexture = null;
      	BgStaticStage02Renderer.material.mainTexture = null;
       	BgPlaneStage02Renderer.material.mainTexture = null;
       	BgStaticStage03Renderer.material.mainTexture = null;
       	BgParallax01Stage03Renderer.material.mainTexture = null;
       	BgParallax02Stage03Renderer.material.mainTexture = null;
       	BgStaticStage04Renderer.material.mainTexture = null;
       	BgPlaneStage04Renderer.material.mainTexture = null;
       	BgParallax01Stage04Renderer.material.mainTexture = null;
      	BgParallax02Stage04Renderer.material.mainTexture = null;
      	BgStaticStage05Renderer.material.mainTexture = null;
       	BgParallax01Stage05Renderer.material.mainTexture = null;
       	BgParallax02Stage05Renderer.material.mainTexture = null;
    }

	/// <summary>
	/// Assigns textures only for the stage in currentStage; other stages' renderers keep what they
	/// have. The second cloudy-mountains parallax layer reuses the first layer's texture. A
	/// currentStage that matches no stage, such as NONE, loads nothing.
	/// </summary>
	public void LoadNewStage()
    {
		if (currentStage == STAGE_BAMBOO_FOREST)
        {
      		BgStaticStage01Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/bamboo_forest_BG_1024");
       		BgSphereStage01Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/bamboo_forest_FG_1024");
        }
        else if (currentStage == STAGE_RICE_FIELDS)
        {
        	BgStaticStage02Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/paddy_field_BG_1024");
       		BgPlaneStage02Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/paddy_field_FG_1024");
        }
        else if (currentStage == STAGE_SUMMER_NIGHT_TOWN)
        {
        	BgStaticStage03Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/night_town_BG_1024");
       		BgParallax01Stage03Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/night_town_FG1_1024");
        	BgParallax02Stage03Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/night_town_FG2_1024");
       	}
        else if (currentStage == STAGE_CLOUDY_MOUNTAINS)
        {
        	BgStaticStage04Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/sky_BG_1024");
       		BgPlaneStage04Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/clouds_tex_1024");
        	BgParallax01Stage04Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/sky_FG_1024");
        	BgParallax02Stage04Renderer.material.mainTexture = BgParallax01Stage04Renderer.material.mainTexture;
		}
        else if (currentStage == STAGE_GREAT_SHRINE)
        {
        	BgStaticStage05Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/shrine_palace_BG_1024");
       		BgParallax01Stage05Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/shrine_palace_FG1_1024");
        	BgParallax02Stage05Renderer.material.mainTexture = (Texture)Resources.Load("Texture/InGame_Backgrounds/shrine_palace_FG2_1024");
        }
	}

	/// <summary>
	/// Clears the textures of the stage before currentStage. With rice fields current it empties
	/// the bamboo-forest layers, and with great shrine current it empties the cloudy-mountains
	/// layers. Update calls it once the fade into the new stage ends. The bamboo forest has no
	/// earlier stage, so its branch clears nothing.
	/// </summary>
	public void UnloadPrevStage()
    {
		if (currentStage == STAGE_BAMBOO_FOREST)
        {}
        else if (currentStage == STAGE_RICE_FIELDS)
        {
        	BgStaticStage01Renderer.material.mainTexture = null;
      		BgSphereStage01Renderer.material.mainTexture = null;
        }
        else if (currentStage == STAGE_SUMMER_NIGHT_TOWN)
        {
        	BgStaticStage02Renderer.material.mainTexture = null;
       		BgPlaneStage02Renderer.material.mainTexture = null;
        }
        else if (currentStage == STAGE_CLOUDY_MOUNTAINS)
        {
        	BgStaticStage03Renderer.material.mainTexture = null;
       		BgParallax01Stage03Renderer.material.mainTexture = null;
       		BgParallax02Stage03Renderer.material.mainTexture = null;
        }
        else if (currentStage == STAGE_GREAT_SHRINE)
        {
        	BgStaticStage04Renderer.material.mainTexture = null;
       		BgPlaneStage04Renderer.material.mainTexture = null;
       		BgParallax01Stage04Renderer.material.mainTexture = null;
       		BgParallax02Stage04Renderer.material.mainTexture = null;
        }
        // Unloading comes after the references are cleared, because UnloadUnusedAssets releases
        // only assets that nothing refers to any more; the forced collection follows.
        Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// Starts a run. It enables the component, sets INITING, picks the stage and level from the
	/// checkpoint values or falls back to the first stage and level 1, and optionally loads assets.
	/// It then starts the level, camera and score handlers, spawns the player and resets the HUD.
	/// Finally it turns on the current stage's backgrounds and resets alpha, offset and scale for
	/// all stages, so leftovers from an earlier run's fades and scrolling are cleared.
	/// </summary>
	public void Init(bool full)
    {
        enabled = true;
		stageState = INITING;
		if (startStage != NONE)
        {
			currentStage = startStage;
		}
        else
        {
        	currentStage = STAGE_BAMBOO_FOREST;
		}
		if (startLevel != NONE)
        {
			currentLevel = startLevel;
		}
        else
        {
			currentLevel = 1;
		}
		if (full)
        {
			LoadInGameAssets();
		}
		lvConfigScript.Init();
		cameraScript.Init();
		scoreScript.Init(startScore, startCoins, startKills);
		// Requires playerPrefab to be loaded, either by LoadInGameAssets above when full is true
		// or by an earlier full load. Sharing this object's parent makes the player its sibling.
		playerTransform = (Transform)Instantiate(playerPrefab, playerPrefab.position, playerPrefab.rotation);
		playerTransform.parent = objectTransform.parent;
		swordBarRenderer.gameObject.active = true;
		swordChargeRenderer.gameObject.active = true;
		lifePoint01Renderer.gameObject.active = true;
		lifePoint02Renderer.gameObject.active = true;
		lifePoint03Renderer.gameObject.active = true;
        powSwordRenderer.gameObject.active = false;
        powShurikenRenderer.gameObject.active = false;
        powSandalsRenderer.gameObject.active = false;
		// The charge bar starts drawn as full; 1.01 is the same value Update uses for any charge
		// at or above 1.
		float fakeFullVal = 1.01f;
		Vector3 tmpScale = swordChargeTransform.localScale;
		tmpScale.x = fakeFullVal;
		swordChargeTransform.localScale = tmpScale;
        // Stage related
        if (currentStage == STAGE_BAMBOO_FOREST)
        {
        	// Only the current stage's layers are switched on here. Starting in the night town
        	// also starts envEffect02Script, as the transition into that stage does.
        	BgStaticStage01Renderer.gameObject.active = true;
        	BgSphereStage01Transform.gameObject.active = true;
        }
        else if (currentStage == STAGE_RICE_FIELDS)
        {
       		BgStaticStage02Renderer.gameObject.active = true;
        	BgPlaneStage02Renderer.gameObject.active = true;
        }
        else if (currentStage == STAGE_SUMMER_NIGHT_TOWN)
        {
        	BgStaticStage03Renderer.gameObject.active = true;
        	BgParallax01Stage03Renderer.gameObject.active = true;
        	BgParallax02Stage03Renderer.gameObject.active = true;
        	envEffect02Script.Init();
        }
        else if (currentStage == STAGE_CLOUDY_MOUNTAINS)
        {
        	BgStaticStage04Renderer.gameObject.active = true;
        	BgPlaneStage04Renderer.gameObject.active = true;
        	BgParallax01Stage04Renderer.gameObject.active = true;
        	BgParallax02Stage04Renderer.gameObject.active = true;
		}
        else if (currentStage == STAGE_GREAT_SHRINE)
        {
        	BgStaticStage05Renderer.gameObject.active = true;
        	BgParallax01Stage05Renderer.gameObject.active = true;
        	BgParallax02Stage05Renderer.gameObject.active = true;
		}
		// Stage related
		Color tmpColor;
		// Stage 01
		tmpColor = BgStaticStage01Renderer.material.color;
		tmpColor.a = 1;
		BgStaticStage01Renderer.material.color = tmpColor;
		tmpColor = BgSphereStage01Renderer.material.color;
		tmpColor.a = 1;
		BgSphereStage01Renderer.material.color = tmpColor;
        // The bamboo sphere texture repeats twice across (scale 2 by 1), and the sphere's rotation
        // is reset to zero.
        BgSphereStage01Renderer.material.mainTextureScale = new Vector2(2f, 1f);
		BgSphereStage01Transform.localEulerAngles = new Vector3(0, 0, 0);
		// Stage 02
		tmpColor = BgStaticStage02Renderer.material.color;
		tmpColor.a = 1;
		BgStaticStage02Renderer.material.color = tmpColor;
		tmpColor = BgPlaneStage02Renderer.material.color;
		tmpColor.a = 1;
		BgPlaneStage02Renderer.material.color = tmpColor;
		Vector2 tmpV2;
		// Offsets are reset on x only; y keeps its value, so the cloud plane's vertical drift
		// carries over between runs.
		tmpV2 = BgPlaneStage02Renderer.material.mainTextureOffset;
		tmpV2.x = 0;
		BgPlaneStage02Renderer.material.mainTextureOffset = tmpV2;
		BgPlaneStage02Renderer.material.mainTextureScale = new Vector2(2, 2);
		// Stage 03
		tmpColor = BgStaticStage03Renderer.material.color;
		tmpColor.a = 1;
		BgStaticStage03Renderer.material.color = tmpColor;
		tmpColor = BgParallax01Stage03Renderer.material.color;
		tmpColor.a = 1;
		BgParallax01Stage03Renderer.material.color = tmpColor;
		tmpColor = BgParallax02Stage03Renderer.material.color;
		tmpColor.a = 1;
		BgParallax02Stage03Renderer.material.color = tmpColor;
		tmpV2 = BgParallax01Stage03Renderer.material.mainTextureOffset;
		tmpV2.x = 0;
		BgParallax01Stage03Renderer.material.mainTextureOffset = tmpV2;
		tmpV2 = BgParallax02Stage03Renderer.material.mainTextureOffset;
		tmpV2.x = 0;
		BgParallax02Stage03Renderer.material.mainTextureOffset = tmpV2;
		// Stage 04
		tmpColor = BgStaticStage04Renderer.material.color;
		tmpColor.a = 1;
		BgStaticStage04Renderer.material.color = tmpColor;
		tmpColor = BgPlaneStage04Renderer.material.color;
		// The cloud plane's resting alpha is 0.63, not 1; the transition into this stage also ends
		// on 0.63.
		tmpColor.a = 0.63f;
		BgPlaneStage04Renderer.material.color = tmpColor;
		tmpColor = BgParallax01Stage04Renderer.material.color;
		tmpColor.a = 1;
		BgParallax01Stage04Renderer.material.color = tmpColor;
		tmpColor = BgParallax02Stage04Renderer.material.color;
		tmpColor.a = 1;
		BgParallax02Stage04Renderer.material.color = tmpColor;
		tmpV2 = BgPlaneStage04Renderer.material.mainTextureOffset;
		tmpV2.x = 0;
		BgPlaneStage04Renderer.material.mainTextureOffset = tmpV2;
		tmpV2 = BgParallax01Stage04Renderer.material.mainTextureOffset;
		tmpV2.x = 0;
		BgParallax01Stage04Renderer.material.mainTextureOffset = tmpV2;
		tmpV2 = BgParallax02Stage04Renderer.material.mainTextureOffset;
		// The second sky layer starts at x offset 0.5, while every other layer starts at 0.
		tmpV2.x = 0.5f;
		BgParallax02Stage04Renderer.material.mainTextureOffset = tmpV2;
		BgPlaneStage04Renderer.material.mainTextureScale = new Vector2(2, 2);
		BgParallax02Stage04Renderer.material.mainTextureScale = new Vector2(2, 1);
        // Envs
        envEffect01Emitter.gameObject.active = true;
	}
	
	/// <summary>
	/// Per-frame driver that runs after the pause check and frame-time clamp. INITING only moves to
	/// UPDATING. UPDATING refreshes the life icons, then, unless the player is dead or a zombie, it
	/// advances the level clock, runs a cross-fade or scrolling, updates the level-up effect, sword
	/// bar, power-up icons and bonus timers, and spawns a platform on request. CLEARING resets the
	/// run and disables the component.
	/// </summary>
	public void Update()
    {
		// While paused, nothing runs except a stage transition, which keeps fading so the pause it
		// started can end. All other work, including CLEARING, waits until the pause lifts.
		if (LoopHandler.gameInPause && ! needStageTransition)
			return;
		float deltaTime = Time.deltaTime;
		// Frame time is capped at 1/10 × 0.625 = 0.0625 s, so a long frame advances timers, fades
		// and scrolling by at most that much; a 0.2 s hitch counts as 0.0625 s.
		if (deltaTime >= 1f / 10 * 0.625f)
        {
			deltaTime = 1f / 10 * 0.625f;
		}
		if (stageState == INITING)
        {
			// The first Update after Init only changes state, so the UPDATING work starts one
			// frame later.
			stageState = UPDATING;
		}
        else if (stageState == UPDATING)
        {
			// UI
			if (PlayerHandler.lifePoints == 3)
            {
				// Life icons are hidden from 01 upward as life drops. Three lives show all icons,
				// two hide 01, one hides 01 and 02, and none hides all. Each renderer is written
				// only when its state differs, and values outside 0 to 3 leave the icons
				// unchanged.
				if (! lifePoint01Renderer.enabled)
                {
					lifePoint01Renderer.enabled = true;
				}
				if (! lifePoint02Renderer.enabled)
                {
					lifePoint02Renderer.enabled = true;
				}
				if (! lifePoint03Renderer.enabled)
                {
					lifePoint03Renderer.enabled = true;
				}
			}
            else if (PlayerHandler.lifePoints == 2)
            {
				if (lifePoint01Renderer.enabled)
                {
					lifePoint01Renderer.enabled = false;
				}
				if (! lifePoint02Renderer.enabled)
                {
					lifePoint02Renderer.enabled = true;
				}
				if (! lifePoint03Renderer.enabled)
                {
					lifePoint03Renderer.enabled = true;
				}
                // How To Play text //
                int key = 10;
                // The first time life falls to two with how-to-play enabled, this requests a
                // how-to pause and marks entry 10 as shown, saving it under the PlayerPrefs key
                // "howTo10-show". Later frames skip it because the entry is now 1.
                if (LoopHandler.enableHowToPlay != 0 && LoopHandler.howToTextsNeededList[key] == 0)
                {
                    LoopHandler.needHowToPlayPause = true;
                    LoopHandler.howToTextsNeededList[key] = 1;
                    PlayerPrefs.SetInt("howTo" + key + "-show", LoopHandler.howToTextsNeededList[key]);
                }
			}
            else if (PlayerHandler.lifePoints == 1)
            {
				if (lifePoint01Renderer.enabled)
                {
					lifePoint01Renderer.enabled = false;
				}
				if (lifePoint02Renderer.enabled)
                {
					lifePoint02Renderer.enabled = false;
				}
				if (! lifePoint03Renderer.enabled)
                {
					lifePoint03Renderer.enabled = true;
				}
			}
            else if (PlayerHandler.lifePoints == 0)
            {
				if (lifePoint01Renderer.enabled)
                {
					lifePoint01Renderer.enabled = false;
				}
				if (lifePoint02Renderer.enabled)
                {
					lifePoint02Renderer.enabled = false;
				}
				if (lifePoint03Renderer.enabled)
                {
					lifePoint03Renderer.enabled = false;
				}
			}
			// PLAYER
			if (PlayerHandler.playerState == PlayerHandler.DEAD || PlayerHandler.playerState == PlayerHandler.ZOMBIE)
            {
				// A dead or zombie player stops the rest of the frame: no level clock, fades,
				// scrolling, sword bar, bonus timers or platform spawning. The life icons above
				// still update.
				return;
			}
			// LEVEL
			levelUpTimer += deltaTime;
			// A level-up needs a full LEVEL_DURATION of counted time and stops once endPlatform is
			// set. Subtracting the duration keeps the overshoot, so 20.05 s becomes 0.05 s toward
			// the next level. The level-up, transition and scrolling branches exclude one another,
			// so a level-up frame neither fades nor scrolls.
			if (levelUpTimer >= LEVEL_DURATION && ! endPlatform)
            {
				levelUpTimer -= LEVEL_DURATION;
				lastLevel = currentLevel;
				currentLevel++;
				// Checkpoint levels copy the live score (truncated to int), coins and kills into
				// the start values and flag a checkpoint message. Levels 11, 21, 31 and 41 are
				// checkpoints too, and they also switch currentStage, pause gameplay and request a
				// cross-fade with allocation. The level 1 branch can only be reached from level 0
				// and does nothing.
				if (currentLevel == 1)
                {
				}
                else if (currentLevel == 3 || currentLevel == 6 || currentLevel == 9)
                {
					startScore = (int)ScoreHandler.currentScore;
					startCoins = ScoreHandler.coinsCount;
					startKills = ScoreHandler.killsCount;
					PlayerHandler.showCheckpointMsg = true;
				}
                else if (currentLevel == 11)
                {
					// Changing currentStage first is what makes the transition branch fade stage
					// 01 out and stage 02 in on the following frames, and what makes
					// UnloadPrevStage free stage 01 when that fade ends.
					currentStage = STAGE_RICE_FIELDS;
					needStageTransition = true;
					needStageAllocation = true;
					StartCoroutine(PauseGameplayForStageTransition(true));
					startScore = (int)ScoreHandler.currentScore;
					startCoins = ScoreHandler.coinsCount;
					startKills = ScoreHandler.killsCount;
					PlayerHandler.showCheckpointMsg = true;
				}
                else if (currentLevel == 13 || currentLevel == 16 || currentLevel == 19)
                {
					startScore = (int)ScoreHandler.currentScore;
					startCoins = ScoreHandler.coinsCount;
					startKills = ScoreHandler.killsCount;
					PlayerHandler.showCheckpointMsg = true;
				}
                else if (currentLevel == 21)
                {
					currentStage = STAGE_SUMMER_NIGHT_TOWN;
					needStageTransition = true;
					needStageAllocation = true;
					StartCoroutine(PauseGameplayForStageTransition(true));
					startScore = (int)ScoreHandler.currentScore;
					startCoins = ScoreHandler.coinsCount;
					startKills = ScoreHandler.killsCount;
					PlayerHandler.showCheckpointMsg = true;
				}
                else if (currentLevel == 23 || currentLevel == 26 || currentLevel == 29)
                {
					startScore = (int)ScoreHandler.currentScore;
					startCoins = ScoreHandler.coinsCount;
					startKills = ScoreHandler.killsCount;
					PlayerHandler.showCheckpointMsg = true;
				}
                else if (currentLevel == 31)
                {
					currentStage = STAGE_CLOUDY_MOUNTAINS;
					needStageTransition = true;
					needStageAllocation = true;
					StartCoroutine(PauseGameplayForStageTransition(true));
					startScore = (int)ScoreHandler.currentScore;
					startCoins = ScoreHandler.coinsCount;
					startKills = ScoreHandler.killsCount;
					PlayerHandler.showCheckpointMsg = true;
				}
                else if (currentLevel == 33 || currentLevel == 36 || currentLevel == 39)
                {
					startScore = (int)ScoreHandler.currentScore;
					startCoins = ScoreHandler.coinsCount;
					startKills = ScoreHandler.killsCount;
					PlayerHandler.showCheckpointMsg = true;
				}
                else if (currentLevel == 41)
                {
					currentStage = STAGE_GREAT_SHRINE;
					needStageTransition = true;
					needStageAllocation = true;
					StartCoroutine(PauseGameplayForStageTransition(true));
					startScore = (int)ScoreHandler.currentScore;
					startCoins = ScoreHandler.coinsCount;
					startKills = ScoreHandler.killsCount;
					PlayerHandler.showCheckpointMsg = true;
				}
                else if (currentLevel == 45)
                {
					startScore = (int)ScoreHandler.currentScore;
					startCoins = ScoreHandler.coinsCount;
					startKills = ScoreHandler.killsCount;
					PlayerHandler.showCheckpointMsg = true;
				}
                else if (currentLevel > 50)
                {
					// Past level 50 the level is held at 50 and endPlatform is set, which ends
					// level-ups and turns the next spawned platform into the end platform. No
					// checkpoint message is flagged here.
					currentLevel = 50;
					startScore = (int)ScoreHandler.currentScore;
					startCoins = ScoreHandler.coinsCount;
					startKills = ScoreHandler.killsCount;
					endPlatform = true;
				}
				// Every level-up, the capped one included, restarts the burst timer and places the
				// emitter 0.15 above the camera. The ENVS block below then keeps it 0.45 to the
				// right of the camera each frame.
				envLvUpTimer = 0f;
				envEffect01Emitter.emit = true;
				float nPosY = cameraTransform.position.y + 0.15f;
				Vector3 newPosition = envEffect01Transform.position;
				newPosition.y = nPosY;
				envEffect01Transform.position = newPosition;
			}
            else if (needStageTransition)
            {
				// Each transition has two phases. On the first frame, needStageAllocation triggers
				// CleanUp, LoadNewStage and activation of the incoming layers at alpha 0. After
				// that, every frame moves the outgoing alphas down and the incoming ones up by
				// deltaTime × 0.5, so a fade lasts at least 2 s of counted time, or 32 capped
				// frames. The bamboo forest is never a transition target here, so its branch is
				// empty.
				if (currentStage == STAGE_BAMBOO_FOREST)
                {}
                else if (currentStage == STAGE_RICE_FIELDS)
                {
					// Allocation runs once per transition: CleanUp removes platforms tagged
					// "need_destroy" and frees memory, LoadNewStage loads the rice-field textures,
					// and both new layers start invisible.
					if (needStageAllocation)
                    {
						needStageAllocation = false;
						CleanUp();
						LoadNewStage();
						BgStaticStage02Renderer.gameObject.active = true;
						BgPlaneStage02Renderer.gameObject.active = true;
						Color tmpColor;
						tmpColor = BgStaticStage02Renderer.material.color;
						tmpColor.a = 0f;
						BgStaticStage02Renderer.material.color = tmpColor;
						tmpColor = BgPlaneStage02Renderer.material.color;
						tmpColor.a = 0f;
						BgPlaneStage02Renderer.material.color = tmpColor;
						BgPlaneStage02Renderer.material.mainTextureScale = new Vector2(2, 2);
					}
					// Outgoing and incoming layers move by the same step, so the outgoing ones are
					// near 0 when the incoming static layer reaches 1; the end block then snaps
					// them to exactly 0 and 1.
					float stage01fadeOut = BgStaticStage01Renderer.material.color.a - deltaTime * 0.5f;
					Color prevTmpColor;
					// Fade out the first stage
					prevTmpColor = BgStaticStage01Renderer.material.color;
					prevTmpColor.a = stage01fadeOut;
					BgStaticStage01Renderer.material.color = prevTmpColor;
					prevTmpColor = BgSphereStage01Renderer.material.color;
					prevTmpColor.a = stage01fadeOut;
					BgSphereStage01Renderer.material.color = prevTmpColor;
					// Fade in the stage transition
					float stage02fadeIn = BgStaticStage02Renderer.material.color.a + deltaTime * 0.5f;
					prevTmpColor = BgStaticStage02Renderer.material.color;
					prevTmpColor.a = stage02fadeIn;
					BgStaticStage02Renderer.material.color = prevTmpColor;
					prevTmpColor = BgPlaneStage02Renderer.material.color;
					prevTmpColor.a = stage02fadeIn;
					BgPlaneStage02Renderer.material.color = prevTmpColor;
					// Control the transition duration
					if (BgStaticStage02Renderer.material.color.a >= 1)
                    {
						// Ending the fade clears needStageTransition first, so later frames return
						// to scrolling. It then frees the previous stage's textures, starts the
						// coroutine that unpauses after 1 s, snaps the alphas and deactivates the
						// old layers. Because the flag is already off, Update returns early at the
						// pause check during that second.
						needStageTransition = false;
						UnloadPrevStage();
						StartCoroutine(PauseGameplayForStageTransition(false));
						// Restore the previous stage
						prevTmpColor = BgStaticStage01Renderer.material.color;
						prevTmpColor.a = 0f;
						BgStaticStage01Renderer.material.color = prevTmpColor;
						prevTmpColor = BgSphereStage01Renderer.material.color;
						prevTmpColor.a = 0f;
						BgSphereStage01Renderer.material.color = prevTmpColor;
						// Set the next stage alpha
						prevTmpColor = BgStaticStage02Renderer.material.color;
						prevTmpColor.a = 1f;
						BgStaticStage02Renderer.material.color = prevTmpColor;
						prevTmpColor = BgPlaneStage02Renderer.material.color;
						prevTmpColor.a = 1f;
						BgPlaneStage02Renderer.material.color = prevTmpColor;
						// This stage is not needed anymore
						BgStaticStage01Renderer.gameObject.active = false;
						BgSphereStage01Renderer.gameObject.active = false;
					}
				}
                else if (currentStage == STAGE_SUMMER_NIGHT_TOWN)
                {
					// Same two phases for the move to the night town: its three layers start at
					// alpha 0 and fade in while both rice-field layers fade out.
					if (needStageAllocation)
                    {
						needStageAllocation = false;
						CleanUp();
						LoadNewStage();
						BgStaticStage03Renderer.gameObject.active = true;
						BgParallax01Stage03Renderer.gameObject.active = true;
						BgParallax02Stage03Renderer.gameObject.active = true;
						Color tmpColor;
						tmpColor = BgStaticStage03Renderer.material.color;
						tmpColor.a = 0;
						BgStaticStage03Renderer.material.color = tmpColor;
						tmpColor = BgParallax01Stage03Renderer.material.color;
						tmpColor.a = 0;
						BgParallax01Stage03Renderer.material.color = tmpColor;
						tmpColor = BgParallax02Stage03Renderer.material.color;
						tmpColor.a = 0;
						BgParallax02Stage03Renderer.material.color = tmpColor;
					}
					float stage02fadeOut = BgStaticStage02Renderer.material.color.a - deltaTime * 0.5f;
					Color prevTmpColor;
					// Fade out the first stage
					prevTmpColor = BgStaticStage02Renderer.material.color;
					prevTmpColor.a = stage02fadeOut;
					BgStaticStage02Renderer.material.color = prevTmpColor;
					prevTmpColor = BgPlaneStage02Renderer.material.color;
					prevTmpColor.a = stage02fadeOut;
					BgPlaneStage02Renderer.material.color = prevTmpColor;
					// Fade in the stage transition
					float stage03fadeIn = BgStaticStage03Renderer.material.color.a + deltaTime * 0.5f;
					prevTmpColor = BgStaticStage03Renderer.material.color;
					prevTmpColor.a = stage03fadeIn;
					BgStaticStage03Renderer.material.color = prevTmpColor;
					float bGParallax01Stage03fadeIn = BgParallax01Stage03Renderer.material.color.a + deltaTime * 0.5f;
					prevTmpColor = BgParallax01Stage03Renderer.material.color;
					prevTmpColor.a = bGParallax01Stage03fadeIn;
					BgParallax01Stage03Renderer.material.color = prevTmpColor;
					float bGParallax02Stage03fadeIn = BgParallax02Stage03Renderer.material.color.a + deltaTime * 0.5f;
					prevTmpColor = BgParallax02Stage03Renderer.material.color;
					prevTmpColor.a = bGParallax02Stage03fadeIn;
					BgParallax02Stage03Renderer.material.color = prevTmpColor;
					// Control the transition duration
					if (BgStaticStage03Renderer.material.color.a >= 1)
                    {
						// The night-town fade also starts envEffect02Script once the town is fully
						// shown; the cloudy-mountains allocation stops it again with Clear.
						needStageTransition = false;
						UnloadPrevStage();
						StartCoroutine(PauseGameplayForStageTransition(false));
						// Restore the previous stage
						prevTmpColor = BgStaticStage02Renderer.material.color;
						prevTmpColor.a = 0;
						BgStaticStage02Renderer.material.color = prevTmpColor;
						prevTmpColor = BgPlaneStage02Renderer.material.color;
						prevTmpColor.a = 0;
						BgPlaneStage02Renderer.material.color = prevTmpColor;
						// Set the next stage alpha
						prevTmpColor = BgStaticStage03Renderer.material.color;
						prevTmpColor.a = 1;
						BgStaticStage03Renderer.material.color = prevTmpColor;
						prevTmpColor = BgParallax01Stage03Renderer.material.color;
						prevTmpColor.a = 1;
						BgParallax01Stage03Renderer.material.color = prevTmpColor;
						prevTmpColor = BgParallax02Stage03Renderer.material.color;
						prevTmpColor.a = 1;
						BgParallax02Stage03Renderer.material.color = prevTmpColor;
						// Init Env Effects
						envEffect02Script.Init();
						// This stage is not needed anymore
						BgStaticStage02Renderer.gameObject.active = false;
						BgPlaneStage02Renderer.gameObject.active = false;
					}
				}
                else if (currentStage == STAGE_CLOUDY_MOUNTAINS)
                {
					// For the cloudy mountains, four layers start at alpha 0, including the cloud
					// plane, which fades in at a slower rate below.
					if (needStageAllocation)
                    {
						needStageAllocation = false;
						CleanUp();
						LoadNewStage();
						BgStaticStage04Renderer.gameObject.active = true;
						BgPlaneStage04Renderer.gameObject.active = true;
						BgParallax01Stage04Renderer.gameObject.active = true;
						BgParallax02Stage04Renderer.gameObject.active = true;
						Color tmpColor;
						tmpColor = BgStaticStage04Renderer.material.color;
						tmpColor.a = 0;
						BgStaticStage04Renderer.material.color = tmpColor;
						tmpColor = BgPlaneStage04Renderer.material.color;
						tmpColor.a = 0;
						BgPlaneStage04Renderer.material.color = tmpColor;
						tmpColor = BgParallax01Stage04Renderer.material.color;
						tmpColor.a = 0;
						BgParallax01Stage04Renderer.material.color = tmpColor;
						tmpColor = BgParallax02Stage04Renderer.material.color;
						tmpColor.a = 0;
						BgParallax02Stage04Renderer.material.color = tmpColor;
						// The effect started for the night town is stopped as soon as the move to
						// the cloudy mountains begins, before the fade.
						envEffect02Script.Clear();
					}
					float stage03fadeOut = BgStaticStage03Renderer.material.color.a - deltaTime * 0.5f;
					float bGParallax01Stage03fadeOut = BgParallax01Stage03Renderer.material.color.a - deltaTime * 0.5f;
					float bGParallax02Stage03fadeOut = BgParallax02Stage03Renderer.material.color.a - deltaTime * 0.5f;
					Color prevTmpColor;
					// Fade out the first stage
					prevTmpColor = BgStaticStage03Renderer.material.color;
					prevTmpColor.a = stage03fadeOut;
					BgStaticStage03Renderer.material.color = prevTmpColor;
					prevTmpColor = BgParallax01Stage03Renderer.material.color;
					prevTmpColor.a = bGParallax01Stage03fadeOut;
					BgParallax01Stage03Renderer.material.color = prevTmpColor;
					prevTmpColor = BgParallax02Stage03Renderer.material.color;
					prevTmpColor.a = bGParallax02Stage03fadeOut;
					BgParallax02Stage03Renderer.material.color = prevTmpColor;
					// Fade in the stage transition
					float stage04fadeIn = BgStaticStage04Renderer.material.color.a + deltaTime * 0.5f;
					// The cloud plane fades in at 0.3 per second instead of 0.5. When the static
					// sky reaches alpha 1 after 2 s of counted time, the plane is at about 0.6,
					// and the end block sets it to its resting 0.63.
					float bGPlaneStage04fadeIn = BgPlaneStage04Renderer.material.color.a + deltaTime * 0.3f;
					float bGParallax01Stage04fadeIn = BgParallax01Stage04Renderer.material.color.a + deltaTime * 0.5f;
					float bGParallax02Stage04fadeIn = BgParallax02Stage04Renderer.material.color.a + deltaTime * 0.5f;
					prevTmpColor = BgStaticStage04Renderer.material.color;
					prevTmpColor.a = stage04fadeIn;
					BgStaticStage04Renderer.material.color = prevTmpColor;
					prevTmpColor = BgPlaneStage04Renderer.material.color;
					prevTmpColor.a = bGPlaneStage04fadeIn;
					BgPlaneStage04Renderer.material.color = prevTmpColor;
					prevTmpColor = BgParallax01Stage04Renderer.material.color;
					prevTmpColor.a = bGParallax01Stage04fadeIn;
					BgParallax01Stage04Renderer.material.color = prevTmpColor;
					prevTmpColor = BgParallax02Stage04Renderer.material.color;
					prevTmpColor.a = bGParallax02Stage04fadeIn;
					BgParallax02Stage04Renderer.material.color = prevTmpColor;
					// Control the transition duration
					if (BgStaticStage04Renderer.material.color.a >= 1)
                    {
						// Once the sky is fully shown, the night-town layers are cleared through
						// UnloadPrevStage, snapped to alpha 0 and switched off, and the cloud
						// plane is set to 0.63 to match Init.
						needStageTransition = false;
						UnloadPrevStage();
						StartCoroutine(PauseGameplayForStageTransition(false));
						// Restore the previous stage
						prevTmpColor = BgStaticStage03Renderer.material.color;
						prevTmpColor.a = 0;
						BgStaticStage03Renderer.material.color = prevTmpColor;
						prevTmpColor = BgParallax01Stage03Renderer.material.color;
						prevTmpColor.a = 0;
						BgParallax01Stage03Renderer.material.color = prevTmpColor;
						prevTmpColor = BgParallax02Stage03Renderer.material.color;
						prevTmpColor.a = 0;
						BgParallax02Stage03Renderer.material.color = prevTmpColor;
						// Set the next stage alpha
						prevTmpColor = BgStaticStage04Renderer.material.color;
						prevTmpColor.a = 1;
						BgStaticStage04Renderer.material.color = prevTmpColor;
						prevTmpColor = BgPlaneStage04Renderer.material.color;
						prevTmpColor.a = 0.63f;
						BgPlaneStage04Renderer.material.color = prevTmpColor;
						prevTmpColor = BgParallax01Stage04Renderer.material.color;
						prevTmpColor.a = 1;
						BgParallax01Stage04Renderer.material.color = prevTmpColor;
						prevTmpColor = BgParallax02Stage04Renderer.material.color;
						prevTmpColor.a = 1;
						BgParallax02Stage04Renderer.material.color = prevTmpColor;
						// This stage is not needed anymore
						BgStaticStage03Renderer.gameObject.active = false;
						BgParallax01Stage03Renderer.gameObject.active = false;
						BgParallax02Stage03Renderer.gameObject.active = false;
					}
				}
                else if (currentStage == STAGE_GREAT_SHRINE)
                {
					// Move to the great shrine, the last stage; no later level in Update changes
					// the stage again.
					if (needStageAllocation)
                    {
						needStageAllocation = false;
						CleanUp();
						LoadNewStage();
						BgStaticStage05Renderer.gameObject.active = true;
						BgParallax01Stage05Renderer.gameObject.active = true;
						BgParallax02Stage05Renderer.gameObject.active = true;
						Color tmpColor;
						tmpColor = BgStaticStage05Renderer.material.color;
						tmpColor.a = 0;
						BgStaticStage05Renderer.material.color = tmpColor;
						tmpColor = BgParallax01Stage05Renderer.material.color;
						tmpColor.a = 0;
						BgParallax01Stage05Renderer.material.color = tmpColor;
						tmpColor = BgParallax02Stage05Renderer.material.color;
						tmpColor.a = 0;
						BgParallax02Stage05Renderer.material.color = tmpColor;
					}
					float stage04fadeOut = BgStaticStage04Renderer.material.color.a - deltaTime * 0.5f;
					// The cloud plane fades out at its slower 0.3 rate from 0.63. It is at about
					// 0.03 when the shrine's static layer reaches 1, and the end block then sets
					// it to 0.
					float bGPlaneStage04fadeOut = BgPlaneStage04Renderer.material.color.a - deltaTime * 0.3f;
					float bGParallax01Stage04fadeOut = BgParallax01Stage04Renderer.material.color.a - deltaTime * 0.5f;
					float bGParallax02Stage04fadeOut = BgParallax02Stage04Renderer.material.color.a - deltaTime * 0.5f;
					Color prevTmpColor;
					// Fade out the first stage
					prevTmpColor = BgStaticStage04Renderer.material.color;
					prevTmpColor.a = stage04fadeOut;
					BgStaticStage04Renderer.material.color = prevTmpColor;
					prevTmpColor = BgPlaneStage04Renderer.material.color;
					prevTmpColor.a = bGPlaneStage04fadeOut;
					BgPlaneStage04Renderer.material.color = prevTmpColor;
					prevTmpColor = BgParallax01Stage04Renderer.material.color;
					prevTmpColor.a = bGParallax01Stage04fadeOut;
					BgParallax01Stage04Renderer.material.color = prevTmpColor;
					prevTmpColor = BgParallax02Stage04Renderer.material.color;
					prevTmpColor.a = bGParallax02Stage04fadeOut;
					BgParallax02Stage04Renderer.material.color = prevTmpColor;
					// Fade in the stage transition
					float stage05fadeIn = BgStaticStage05Renderer.material.color.a + deltaTime * 0.5f;
					float bGParallax01Stage05fadeIn = BgParallax01Stage05Renderer.material.color.a + deltaTime * 0.5f;
					float bGParallax02Stage05fadeIn = BgParallax02Stage05Renderer.material.color.a + deltaTime * 0.5f;
					prevTmpColor = BgStaticStage05Renderer.material.color;
					prevTmpColor.a = stage05fadeIn;
					BgStaticStage05Renderer.material.color = prevTmpColor;
					prevTmpColor = BgParallax01Stage05Renderer.material.color;
					prevTmpColor.a = bGParallax01Stage05fadeIn;
					BgParallax01Stage05Renderer.material.color = prevTmpColor;
					prevTmpColor = BgParallax02Stage05Renderer.material.color;
					prevTmpColor.a = bGParallax02Stage05fadeIn;
					BgParallax02Stage05Renderer.material.color = prevTmpColor;
					// Control the transition duration
					if (BgStaticStage05Renderer.material.color.a >= 1)
                    {
						// Ending the last transition frees the cloudy-mountains textures and
						// switches off all four of its layers.
						needStageTransition = false;
						UnloadPrevStage();
						StartCoroutine(PauseGameplayForStageTransition(false));
						// Restore the previous stage
						prevTmpColor = BgStaticStage04Renderer.material.color;
						prevTmpColor.a = 0;
						BgStaticStage04Renderer.material.color = prevTmpColor;
						prevTmpColor = BgPlaneStage04Renderer.material.color;
						prevTmpColor.a = 0;
						BgPlaneStage04Renderer.material.color = prevTmpColor;
						prevTmpColor = BgParallax01Stage04Renderer.material.color;
						prevTmpColor.a = 0;
						BgParallax01Stage04Renderer.material.color = prevTmpColor;
						prevTmpColor = BgParallax02Stage04Renderer.material.color;
						prevTmpColor.a = 0;
						BgParallax02Stage04Renderer.material.color = prevTmpColor;
						// Set the next stage alpha
						prevTmpColor = BgStaticStage05Renderer.material.color;
						prevTmpColor.a = 1;
						BgStaticStage05Renderer.material.color = prevTmpColor;
						prevTmpColor = BgParallax01Stage05Renderer.material.color;
						prevTmpColor.a = 1;
						BgParallax01Stage05Renderer.material.color = prevTmpColor;
						prevTmpColor = BgParallax02Stage05Renderer.material.color;
						prevTmpColor.a = 1;
						BgParallax02Stage05Renderer.material.color = prevTmpColor;
						// This stage is not needed anymore
						BgStaticStage04Renderer.gameObject.active = false;
						BgPlaneStage04Renderer.gameObject.active = false;
						BgParallax01Stage04Renderer.gameObject.active = false;
						BgParallax02Stage04Renderer.gameObject.active = false;
					}
				}
			}
            else
            {
				if (currentStage == STAGE_BAMBOO_FOREST)
                {
					// Runs only on frames with neither a level-up nor a transition. Each stage
					// animates only its own layers, scaled by deltaTime and
					// CameraHandler.camSpeed. The bamboo sphere turns about y by deltaTime ×
					// camSpeed × 45 degrees, so with camSpeed 1 a capped 0.0625 s frame turns it
					// 2.8125 degrees.
					float sphere01Y = BgSphereStage01Transform.localEulerAngles.y - deltaTime * CameraHandler.camSpeed * 45;
					// An angle at or below -360 wraps back by adding 360.
					if (sphere01Y <= -360)
                    {
						sphere01Y = 360 + sphere01Y;
					}
					BgSphereStage01Transform.localEulerAngles = new Vector3(0, sphere01Y, 0);
				}
                else if (currentStage == STAGE_RICE_FIELDS)
                {
					Vector2 tmpV2;
					// x scroll
					float planeScrollValueX = BgPlaneStage02Renderer.material.mainTextureOffset.x + deltaTime * CameraHandler.camSpeed * 0.1f;
					tmpV2 = BgPlaneStage02Renderer.material.mainTextureOffset;
					tmpV2.x = planeScrollValueX;
					BgPlaneStage02Renderer.material.mainTextureOffset = tmpV2;
					if (BgPlaneStage02Renderer.material.mainTextureOffset.x > 1)
                    {
						planeScrollValueX = BgPlaneStage02Renderer.material.mainTextureOffset.x - 1;
						tmpV2 = BgPlaneStage02Renderer.material.mainTextureOffset;
						tmpV2.x = planeScrollValueX;
						BgPlaneStage02Renderer.material.mainTextureOffset = tmpV2;
					}
				}
                else if (currentStage == STAGE_SUMMER_NIGHT_TOWN)
                {
					// x scroll
					Vector2 tmpV2;
					// The two night-town layers scroll at different rates, 0.35 and 0.15 ×
					// camSpeed, and each wraps back by 1 once its offset passes 1.
					float fg01ScrollValueX = BgParallax01Stage03Renderer.material.mainTextureOffset.x + deltaTime * CameraHandler.camSpeed * 0.35f;
					tmpV2 = BgParallax01Stage03Renderer.material.mainTextureOffset;
					tmpV2.x = fg01ScrollValueX;
					BgParallax01Stage03Renderer.material.mainTextureOffset = tmpV2;
					float fg02ScrollValueX = BgParallax02Stage03Renderer.material.mainTextureOffset.x + deltaTime * CameraHandler.camSpeed * 0.15f;
					tmpV2 = BgParallax02Stage03Renderer.material.mainTextureOffset;
					tmpV2.x = fg02ScrollValueX;
					BgParallax02Stage03Renderer.material.mainTextureOffset = tmpV2;
					if (BgParallax01Stage03Renderer.material.mainTextureOffset.x > 1)
                    {
						fg01ScrollValueX = BgParallax01Stage03Renderer.material.mainTextureOffset.x - 1;
						tmpV2 = BgParallax01Stage03Renderer.material.mainTextureOffset;
						tmpV2.x = fg01ScrollValueX;
						BgParallax01Stage03Renderer.material.mainTextureOffset = tmpV2;
					}
					if (BgParallax02Stage03Renderer.material.mainTextureOffset.x > 1)
                    {
						fg02ScrollValueX = BgParallax02Stage03Renderer.material.mainTextureOffset.x - 1;
						tmpV2 = BgParallax02Stage03Renderer.material.mainTextureOffset;
						tmpV2.x = fg02ScrollValueX;
						BgParallax02Stage03Renderer.material.mainTextureOffset = tmpV2;
					}
				}
                else if (currentStage == STAGE_CLOUDY_MOUNTAINS)
                {
					// x scroll
					Vector2 tmpV2;
					// The cloud plane drifts on both axes, x at 0.4 and y at 0.2 × camSpeed, with
					// each axis wrapped separately; the two sky layers then scroll at 0.075 and
					// 0.065.
					BgPlaneStage04Renderer.material.mainTextureOffset = BgPlaneStage04Renderer.material.mainTextureOffset + new Vector2(deltaTime * CameraHandler.camSpeed * 0.4f, deltaTime * CameraHandler.camSpeed * 0.2f);
					if (BgPlaneStage04Renderer.material.mainTextureOffset.x > 1)
                    {
						float pScrollValueX = BgPlaneStage04Renderer.material.mainTextureOffset.x - 1;
						tmpV2 = BgPlaneStage04Renderer.material.mainTextureOffset;
						tmpV2.x = pScrollValueX;
						BgPlaneStage04Renderer.material.mainTextureOffset = tmpV2;
					}
					if (BgPlaneStage04Renderer.material.mainTextureOffset.y > 1)
                    {
						float pScrollValueY = BgPlaneStage04Renderer.material.mainTextureOffset.y - 1;
						tmpV2 = BgPlaneStage04Renderer.material.mainTextureOffset;
						tmpV2.y = pScrollValueY;
						BgPlaneStage04Renderer.material.mainTextureOffset = tmpV2;
					}
					// x scroll
					float fg01ScrollValueX = BgParallax01Stage04Renderer.material.mainTextureOffset.x + deltaTime * CameraHandler.camSpeed * 0.075f;
					tmpV2 = BgParallax01Stage04Renderer.material.mainTextureOffset;
					tmpV2.x = fg01ScrollValueX;
					BgParallax01Stage04Renderer.material.mainTextureOffset = tmpV2;
					float fg02ScrollValueX = BgParallax02Stage04Renderer.material.mainTextureOffset.x + deltaTime * CameraHandler.camSpeed * 0.065f;
					tmpV2 = BgParallax02Stage04Renderer.material.mainTextureOffset;
					tmpV2.x = fg02ScrollValueX;
					BgParallax02Stage04Renderer.material.mainTextureOffset = tmpV2;
					if (BgParallax01Stage04Renderer.material.mainTextureOffset.x > 1)
                    {
						fg01ScrollValueX = BgParallax01Stage04Renderer.material.mainTextureOffset.x - 1;
						tmpV2 = BgParallax01Stage04Renderer.material.mainTextureOffset;
						tmpV2.x = fg01ScrollValueX;
						BgParallax01Stage04Renderer.material.mainTextureOffset = tmpV2;
					}
					if (BgParallax02Stage04Renderer.material.mainTextureOffset.x > 1)
                    {
						fg02ScrollValueX = BgParallax02Stage04Renderer.material.mainTextureOffset.x - 1;
						tmpV2 = BgParallax02Stage04Renderer.material.mainTextureOffset;
						tmpV2.x = fg02ScrollValueX;
						BgParallax02Stage04Renderer.material.mainTextureOffset = tmpV2;
					}
				}
                else if (currentStage == STAGE_GREAT_SHRINE)
                {
					// x scroll
					Vector2 tmpV2;
					// The shrine's layers scroll at 0.85 and 0.1 × camSpeed, with the same wrap at
					// 1.
					float fg01ScrollValueX = BgParallax01Stage05Renderer.material.mainTextureOffset.x + deltaTime * CameraHandler.camSpeed * 0.85f;
					tmpV2 = BgParallax01Stage05Renderer.material.mainTextureOffset;
					tmpV2.x = fg01ScrollValueX;
					BgParallax01Stage05Renderer.material.mainTextureOffset = tmpV2;
					float fg02ScrollValueX = BgParallax02Stage05Renderer.material.mainTextureOffset.x + deltaTime * CameraHandler.camSpeed * 0.1f;
					tmpV2 = BgParallax02Stage05Renderer.material.mainTextureOffset;
					tmpV2.x = fg02ScrollValueX;
					BgParallax02Stage05Renderer.material.mainTextureOffset = tmpV2;
					if (BgParallax01Stage05Renderer.material.mainTextureOffset.x > 1)
                    {
						fg01ScrollValueX = BgParallax01Stage05Renderer.material.mainTextureOffset.x - 1;
						tmpV2 = BgParallax01Stage05Renderer.material.mainTextureOffset;
						tmpV2.x = fg01ScrollValueX;
						BgParallax01Stage05Renderer.material.mainTextureOffset = tmpV2;
					}
					if (BgParallax02Stage05Renderer.material.mainTextureOffset.x > 1)
                    {
						fg02ScrollValueX = BgParallax02Stage05Renderer.material.mainTextureOffset.x - 1;
						tmpV2 = BgParallax02Stage05Renderer.material.mainTextureOffset;
						tmpV2.x = fg02ScrollValueX;
						BgParallax02Stage05Renderer.material.mainTextureOffset = tmpV2;
					}
				}
			}
			// ENVS
			if (envLvUpTimer >= 0f)
            {
				// Runs only while a burst is active (timer 0 or above). The emitter follows the
				// camera's x plus 0.45 and is switched off after ENV_EFFECT_TTL seconds, when the
				// timer returns to -1.
				envLvUpTimer += deltaTime;
				float nPosX = cameraTransform.position.x + 0.45f;
				Vector3 newPosition = envEffect01Transform.position;
				newPosition.x = nPosX;
				envEffect01Transform.position = newPosition;
				if (envLvUpTimer >= ENV_EFFECT_TTL)
                {
					envLvUpTimer = -1f;
					envEffect01Emitter.emit = false;
				}
			}
			// SWORD
			float newSwordCharge = 0f;
			// Outside tiger mode the bar shows the sword charge; in tiger mode it shows the tiger
			// charge in orange. Any charge at or above 1 is drawn as 1.01, and the scale is
			// written only on frames where PlayerHandler's charge differs from its recorded last
			// charge.
			if (! PlayerHandler.tigerModeOn)
            {
				newSwordCharge = PlayerHandler.swordCharge;
				if (newSwordCharge >= 1f)
                {
					newSwordCharge = 1 + 0.01f;
				}
				// After the scale, the bar colour is set. It turns red while shuriken mode is on
				// and the charge is below MAX_SHURIKEN_MODE_ON, and cyan once the charge reaches
				// that value. In any other case, such as shuriken mode off with a lower charge, it
				// keeps its previous colour.
				if (PlayerHandler.swordCharge != PlayerHandler.lastSwordCharge)
                {
					Vector3 newSwordChargeScale = swordChargeTransform.localScale;
					newSwordChargeScale.x = newSwordCharge;
					swordChargeTransform.localScale = newSwordChargeScale;
				}
				// Change the sword bar color
				if (PlayerHandler.shurikenModeOn && PlayerHandler.swordCharge < PlayerHandler.MAX_SHURIKEN_MODE_ON && swordBarChargeRenderer.material.color != Color.red)
					swordBarChargeRenderer.material.color = Color.red;
				else if (PlayerHandler.swordCharge >= PlayerHandler.MAX_SHURIKEN_MODE_ON && swordBarChargeRenderer.material.color != Color.cyan)
					swordBarChargeRenderer.material.color = Color.cyan;
			}
            else
            {
				// The orange colour is compared before it is assigned, so the material is written
				// once when tiger mode begins rather than every frame.
				newSwordCharge = PlayerHandler.tigerCharge;
				if (newSwordCharge >= 1f)
                {
					newSwordCharge = 1 + 0.01f;
				}
				if (PlayerHandler.tigerCharge != PlayerHandler.lastTigerCharge)
                {
					Vector3 newSwordChargeScale = swordChargeTransform.localScale;
					newSwordChargeScale.x = newSwordCharge;
					swordChargeTransform.localScale = newSwordChargeScale;
				}
				// Change the sword bar color
				if (swordBarChargeRenderer.material.color != new Color(1, 0.5f, 0, 1))
					swordBarChargeRenderer.material.color = new Color(1, 0.5f, 0, 1);
			}
			// POWER UPS
			if (PlayerHandler.swordDamage == PlayerHandler.SUPER_SWORD_DMG && ! powSwordRenderer.gameObject.active)
            {
                // Each power-up icon turns on at the boosted damage value and off at the normal
                // one; any other value leaves it as it is. The sandals icon follows extraJumpCount
                // instead: on above 0, off at 0.
                powSwordRenderer.gameObject.active = true;
			}
            else if (PlayerHandler.swordDamage == PlayerHandler.SWORD_DMG && powSwordRenderer.gameObject.active)
            {
                powSwordRenderer.gameObject.active = false;
            }
			if (PlayerHandler.shurikenDamage == PlayerHandler.SUPER_SHURIKEN_DMG && ! powShurikenRenderer.gameObject.active)
            {
                powShurikenRenderer.gameObject.active = true;
			}
            else if (PlayerHandler.shurikenDamage == PlayerHandler.SHURIKEN_DMG && powShurikenRenderer.gameObject.active)
            {
                powShurikenRenderer.gameObject.active = false;
            }
			if (PlayerHandler.extraJumpCount > 0 && ! powSandalsRenderer.gameObject.active)
            {
                powSandalsRenderer.gameObject.active = true;
			}
            else if (PlayerHandler.extraJumpCount == 0 && powSandalsRenderer.gameObject.active)
            {
                powSandalsRenderer.gameObject.active = false;
            }
			// BONUS TIMERS
			BonusGeneratorHandler.lifeUpTimer += deltaTime;
			// The bonus timers advance with the same clamped time, so they stop while the player
			// is dead or a zombie and while paused. They are reset to 0 only in the CLEARING
			// branch.
			BonusGeneratorHandler.luckyCatTimer += deltaTime;
			BonusGeneratorHandler.godOfPovertyTimer += deltaTime;
			BonusGeneratorHandler.powSwordTimer += deltaTime;
			BonusGeneratorHandler.powShurikenTimer += deltaTime;
			BonusGeneratorHandler.powSandalsTimer += deltaTime;
			// SPAWN NEW PLATFORM
			if (needNewPlatform)
            {
                // The request is cleared first, so one request spawns exactly one platform; in
                // this class only the CLEARING branch sets it back to true.
                needNewPlatform = false;
				Transform newPlatformTransform = null;
				if (startPlatform)
                {
					newPlatformTransform = (Transform)Instantiate(platform02Prefab, platform02Prefab.position, platform02Prefab.rotation);
				}
                else if (endPlatform)
                {
					newPlatformTransform = (Transform)Instantiate(platform04Prefab, platform04Prefab.position, platform04Prefab.rotation);
					newPlatformTransform.tag = "end_platform";
				}
                else
                {
					// Weighted pick. dice is 1 to 100, because the integer Random.Range excludes
					// its upper bound of 101, and the preferences are summed into cumulative
					// thresholds. With preferences 30, 20, 10 and so on, dice 42 falls in (30, 50]
					// and spawns platform02. Any dice above diceVal8 spawns platform09, including
					// when the preferences add up to less than 100.
					int dice = UnityEngine.Random.Range(1, 100 + 1);
					float diceVal1 = LevelConfigurator.PLATFORM_01_PREF;
					float diceVal2 = diceVal1 + LevelConfigurator.PLATFORM_02_PREF;
					float diceVal3 = diceVal2 + LevelConfigurator.PLATFORM_03_PREF;
					float diceVal4 = diceVal3 + LevelConfigurator.PLATFORM_04_PREF;
					float diceVal5 = diceVal4 + LevelConfigurator.PLATFORM_05_PREF;
					float diceVal6 = diceVal5 + LevelConfigurator.PLATFORM_06_PREF;
					float diceVal7 = diceVal6 + LevelConfigurator.PLATFORM_07_PREF;
					float diceVal8 = diceVal7 + LevelConfigurator.PLATFORM_08_PREF;
					float diceVal9 = diceVal8 + LevelConfigurator.PLATFORM_09_PREF;
					if (dice >= 1 && dice <= diceVal1)
                    {
						newPlatformTransform = (Transform)Instantiate(platform01Prefab, platform01Prefab.position, platform01Prefab.rotation);
					}
                    else if (dice > diceVal1 && dice <= diceVal2)
                    {
						newPlatformTransform = (Transform)Instantiate(platform02Prefab, platform02Prefab.position, platform02Prefab.rotation);
					}
                    else if (dice > diceVal2 && dice <= diceVal3)
                    {
						newPlatformTransform = (Transform)Instantiate(platform03Prefab, platform03Prefab.position, platform03Prefab.rotation);
					}
                    else if (dice > diceVal3 && dice <= diceVal4)
                    {
						newPlatformTransform = (Transform)Instantiate(platform04Prefab, platform04Prefab.position, platform04Prefab.rotation);
					}
                    else if (dice > diceVal4 && dice <= diceVal5)
                    {
						newPlatformTransform = (Transform)Instantiate(platform05Prefab, platform05Prefab.position, platform05Prefab.rotation);
					}
                    else if (dice > diceVal5 && dice <= diceVal6)
                    {
						newPlatformTransform = (Transform)Instantiate(platform06Prefab, platform06Prefab.position, platform06Prefab.rotation);
					}
                    else if (dice > diceVal6 && dice <= diceVal7)
                    {
						newPlatformTransform = (Transform)Instantiate(platform07Prefab, platform07Prefab.position, platform07Prefab.rotation);
					}
                    else if (dice > diceVal7 && dice <= diceVal8)
                    {
						newPlatformTransform = (Transform)Instantiate(platform08Prefab, platform08Prefab.position, platform08Prefab.rotation);
					}
                    else
                    {
						newPlatformTransform = (Transform)Instantiate(platform09Prefab, platform09Prefab.position, platform09Prefab.rotation);
					}
				}
				// Parenting to this object lets CleanUp and ClearFinal find the platform through
				// GetComponentsInChildren.
				newPlatformTransform.parent = objectTransform;
				Vector3 currPlatformLastTransformPos = new Vector3();
				float currPlatformLastColliderExtentsX = 0f;
				// The cast expects every platform prefab's collider to be a BoxCollider.
				BoxCollider newPlatformBoxCollider = (BoxCollider)newPlatformTransform.collider;
				if (lastPlatformTransform != null)
                {
					currPlatformLastTransformPos = lastPlatformTransform.position;
				}
                else
                {
					currPlatformLastTransformPos = cameraTransform.position;
				}
				if (lastPlatformCollider != null)
                {
					currPlatformLastColliderExtentsX = lastPlatformCollider.extents.x;
				}
                else
                {
					currPlatformLastColliderExtentsX = newPlatformBoxCollider.extents.x;
				}
				// The new platform's position is placed the previous half-width plus its own
				// half-width past the previous position. For example, previous x 2.0 with
				// half-width 0.5 and a new half-width 0.3 gives 2.8, and a random gap between
				// MIN_X_PLATFORMS_DIST and MAX_X_PLATFORMS_DIST is added below. Height starts from
				// the previous y plus a random step in the Y range.
				float nPosX = currPlatformLastTransformPos.x + currPlatformLastColliderExtentsX + newPlatformBoxCollider.extents.x;
				float nPosY = currPlatformLastTransformPos.y;
				float nPosZ = STAGE_Z_POS;
				// The start platform ignores half-widths and random offsets and sits at the
				// anchor's x and y; for the first platform of a run the anchor is the camera
				// position.
				if (startPlatform)
                {
					nPosX = currPlatformLastTransformPos.x;
				}
                if (! startPlatform)
                {
                	nPosX += UnityEngine.Random.Range(LevelConfigurator.MIN_X_PLATFORMS_DIST, LevelConfigurator.MAX_X_PLATFORMS_DIST);
                	nPosY += UnityEngine.Random.Range(LevelConfigurator.MIN_Y_PLATFORMS_DIST, LevelConfigurator.MAX_Y_PLATFORMS_DIST);
                }
				// All platforms share the stage depth, so x and y placement alone decide the
				// layout.
				newPlatformTransform.position = new Vector3(nPosX, nPosY, nPosZ);
				// The new platform becomes the reference for the next spawn.
				lastPlatformTransform = newPlatformTransform;
				lastPlatformCollider = newPlatformBoxCollider;
			}
		}
        else if (stageState == CLEARING)
        {
            // Reached on the first unpaused Update after Clear. Disabling the component stops
            // Update until Init enables it again. The rest returns this class's statics and
            // per-run fields to their starting values.
            enabled = false;
			stageState = NONE;
			currentStage = NONE;
			currentLevel = NONE;
			// lastLevel is copied after currentLevel is set, so both end as NONE.
			lastLevel = currentLevel;
			needNewPlatform = true;
			startPlatform = true;
			endPlatform = false;
			needStageTransition = false;
			levelUpTimer = 0f;
			envLvUpTimer = -1f;
			needStageAllocation = false;
			lastPlatformTransform = null;
			lastPlatformCollider = null;
            // Player power-up state and bonus timers are reset here along with the stage, so a new
            // run starts with 2 jumps, normal sword damage, shuriken mode off and all bonus timers
            // at 0.
            PlayerHandler.MAX_JUMPS_COUNT = 2;
            PlayerHandler.swordDamage = PlayerHandler.SWORD_DMG;
            PlayerHandler.shurikenModeOn = false;
            PlayerHandler.showCheckpointMsg = false;
            BonusGeneratorHandler.lifeUpTimer = 0f;
            BonusGeneratorHandler.luckyCatTimer = 0f;
            BonusGeneratorHandler.godOfPovertyTimer = 0f;
            BonusGeneratorHandler.powSwordTimer = 0f;
            BonusGeneratorHandler.powShurikenTimer = 0f;
            BonusGeneratorHandler.powSandalsTimer = 0f;
       	    PlatformHandler.lastSpikedBrickXPos = 0f;
            PlatformHandler.lastSpearXPos = 0f;
		}
	}

    /// <summary>
    /// Destroys child platforms tagged "need_destroy", leaves the others in place, then unloads
    /// unreferenced assets and forces a collection. Update calls it at the start of each stage
    /// transition, before the new stage's textures are loaded.
    /// </summary>
    public void CleanUp()
    {
		foreach(PlatformHandler platformScript in GetComponentsInChildren(typeof(PlatformHandler)))
        {
			if (platformScript != null && platformScript.CompareTag("need_destroy"))
            {
				Destroy(platformScript.gameObject);
			}
		}
        Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// Only marks the run for reset. The reset itself happens in Update's CLEARING branch, so it
	/// needs the component enabled and an unpaused frame.
	/// </summary>
	public void Clear()
    {
		stageState = CLEARING;
	}

	/// <summary>
	/// Stops the level, camera and score handlers, destroys the player, hides every HUD element and
	/// every stage's backgrounds, and stops both effects. It also destroys all platforms, shurikens
	/// and jump effects found under this object. With full set, it drops the textures and player
	/// prefab through UnloadInGameAssets.
	/// </summary>
	public void ClearFinal(bool full)
    {
		lvConfigScript.Clear();
		cameraScript.Clear();
		scoreScript.Clear();
		// Needs the player instance created by Init.
		Destroy(playerTransform.gameObject);
		swordBarRenderer.gameObject.active = false;
		swordChargeRenderer.gameObject.active = false;
		lifePoint01Renderer.gameObject.active = false;
		lifePoint02Renderer.gameObject.active = false;
		lifePoint03Renderer.gameObject.active = false;
        powSwordRenderer.gameObject.active = false;
        powShurikenRenderer.gameObject.active = false;
        powSandalsRenderer.gameObject.active = false;
        // Stage related
        BgStaticStage01Renderer.gameObject.active = false;
        BgSphereStage01Transform.gameObject.active = false;
        BgStaticStage02Renderer.gameObject.active = false;
        BgPlaneStage02Renderer.gameObject.active = false;
        BgStaticStage03Renderer.gameObject.active = false;
        BgParallax01Stage03Renderer.gameObject.active = false;
        BgParallax02Stage03Renderer.gameObject.active = false;
        BgStaticStage04Renderer.gameObject.active = false;
        BgPlaneStage04Renderer.gameObject.active = false;
        BgParallax01Stage04Renderer.gameObject.active = false;
        BgParallax02Stage04Renderer.gameObject.active = false;
        BgStaticStage05Renderer.gameObject.active = false;
        BgParallax01Stage05Renderer.gameObject.active = false;
        BgParallax02Stage05Renderer.gameObject.active = false;
        envEffect02Script.Clear();
        envEffect01Emitter.gameObject.active = false;
		// Destroy all ingame object instances
		foreach(PlatformHandler platformScript in GetComponentsInChildren(typeof(PlatformHandler)))
        {
			// Unlike CleanUp, this destroys every platform regardless of its tag.
			if (platformScript != null)
            {
				Destroy(platformScript.gameObject);
			}
		}
		foreach(ShurikenHandler shurikenScript in GetComponentsInChildren(typeof(ShurikenHandler)))
        {
			if (shurikenScript != null)
            {
				Destroy(shurikenScript.gameObject);
			}
		}
		foreach(JumpEffect jumpScript in GetComponentsInChildren(typeof(JumpEffect)))
        {
			if (jumpScript != null)
            {
				Destroy(jumpScript.gameObject);
			}
		}
		if (full)
        {
		    // Texture references are dropped only for a full clear, matching Init(true), which
		    // loads them.
		    UnloadInGameAssets();
		}
	}

    /// <summary>
    /// Rounds the reached level down to the nearest checkpoint: 1, 3, 6, 9, 11, 13, 16, 19, 21, 23,
    /// 26, 29, 31, 33, 36, 39, 41 or 45. Apart from 1, these are the levels where Update saves
    /// checkpoint values. Level 27 gives startLevel 26 and, since 21 ≤ 27 &lt; 31, the summer night
    /// town. It then saves all start values to PlayerPrefs and posts score, coins and kills to
    /// three leaderboards.
    /// </summary>
    public void SaveStartingLevel()
    {
        // A finished game (level 50 with the game-clear flag) restarts at level 1 with a bonus.
        // NONE counts as 0, so the first clear gives 5000, the fifth reaches 25000 and later
        // clears stay at that cap; the bonus becomes the starting score. Level 50 without the flag
        // falls to checkpoint 45.
        if (currentLevel == 50 && LoopHandler.needGameClearState)
        {
            startLevel = currentLevel = 1;
            startBonus = (startBonus == NONE ? 0 : startBonus) + 5000;
            if (startBonus > 25000) startBonus = 25000;
            startScore = startBonus;
        }
        else if (currentLevel >= 45)
        {
            startLevel = 45;
        }
        else if (currentLevel >= 41)
        {
            startLevel = 41;
        }
        else if (currentLevel >= 39)
        {
            startLevel = 39;
        }
        else if (currentLevel >= 36)
        {
            startLevel = 36;
        }
        else if (currentLevel >= 33)
        {
            startLevel = 33;
        }
        else if (currentLevel >= 31)
        {
            startLevel = 31;
        }
        else if (currentLevel >= 29)
        {
            startLevel = 29;
        }
        else if (currentLevel >= 26)
        {
            startLevel = 26;
        }
        else if (currentLevel >= 23)
        {
            startLevel = 23;
        }
        else if (currentLevel >= 21)
        {
            startLevel = 21;
        }
        else if (currentLevel >= 19)
        {
            startLevel = 19;
        }
        else if (currentLevel >= 16)
        {
            startLevel = 16;
        }
        else if (currentLevel >= 13)
        {
            startLevel = 13;
        }
        else if (currentLevel >= 11)
        {
            startLevel = 11;
        }
        else if (currentLevel >= 9)
        {
            startLevel = 9;
        }
        else if (currentLevel >= 6)
        {
            startLevel = 6;
        }
        else if (currentLevel >= 3)
        {
            startLevel = 3;
        }
        else
        {
            startLevel = 1;
        }

        // The stage follows from currentLevel, which the game-clear branch has already set to 1,
        // so after a clear the next run starts in the bamboo forest.
        if (currentLevel < 11) startStage = STAGE_BAMBOO_FOREST;
        else if (currentLevel < 21) startStage = STAGE_RICE_FIELDS;
        else if (currentLevel < 31) startStage = STAGE_SUMMER_NIGHT_TOWN;
        else if (currentLevel < 41) startStage = STAGE_CLOUDY_MOUNTAINS;
        else startStage = STAGE_GREAT_SHRINE;

        // Start values still at NONE are saved as -1.
        PlayerPrefs.SetInt("startingLevel", startLevel);
        PlayerPrefs.SetInt("startingStage", startStage);
        PlayerPrefs.SetInt("startingScore", startScore);
        PlayerPrefs.SetInt("startingBonus", startBonus);
        PlayerPrefs.SetInt("startingCoins", startCoins);
        PlayerPrefs.SetInt("startingKills", startKills);

        // The score is truncated to int for the leaderboard, as it is at checkpoints.
        SocialGaming.PostScore((int)ScoreHandler.currentScore, SocialGaming.HIGHSCORES_LB_ID);
        SocialGaming.PostScore(ScoreHandler.coinsCount, SocialGaming.RICHEST_LB_ID);
        SocialGaming.PostScore(ScoreHandler.killsCount, SocialGaming.KILLERS_LB_ID);
    }

	/// <summary>
	/// With true, it pauses the game and shows the next-stage text at once: a started coroutine
	/// runs up to its first yield, and this branch has none. With false, it waits one second, then
	/// unpauses and hides the text.
	/// </summary>
	private IEnumerator PauseGameplayForStageTransition(bool pause)
    {
        if (pause)
        {
			LoopHandler.gameInPause = true;
            textNextStage.gameObject.active = true;
		}
        else
        {
			yield return new WaitForSeconds(1f);
			LoopHandler.gameInPause = false;
            textNextStage.gameObject.active = false;
		}
	}

	/// <summary>
	/// Builds the two halves of a square with side 2 × 0.0126 = 0.0252, centred on the origin, for
	/// four cuts: vertical (A left, B right), horizontal (A top, B bottom) and two diagonals.
	/// Texture coordinates map each corner to the matching texture corner, so each half shows the
	/// matching part of the texture. Quads use triangles 0-1-3 and 1-2-3, triangles use 0-1-2, and
	/// all are wound clockwise in the x-y plane.
	/// </summary>
	private void CalculateMeshPartsData()
    {
		// PART "A"
		verticalSliceAVertices = new Vector3[4];
		// With s = SPINNING_HALF_FULL_SEG_SIZE, vertical A spans x from -s to 0 and the full
		// height from -s to s.
		verticalSliceAVertices[0] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		verticalSliceAVertices[1] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, SPINNING_HALF_FULL_SEG_SIZE, 0);
		verticalSliceAVertices[2] = new Vector3(0, SPINNING_HALF_FULL_SEG_SIZE, 0);
		verticalSliceAVertices[3] = new Vector3(0, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		horizontalSliceAVertices = new Vector3[4];
		// Horizontal A spans y from 0 to s, the upper half, and its UVs below use v from 0.5 to 1.
		horizontalSliceAVertices[0] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, 0, 0);
		horizontalSliceAVertices[1] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, SPINNING_HALF_FULL_SEG_SIZE, 0);
		horizontalSliceAVertices[2] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, SPINNING_HALF_FULL_SEG_SIZE, 0);
		horizontalSliceAVertices[3] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, 0, 0);
		// diagonal1 cuts from top-left to bottom-right: A is the lower-left triangle and B the
		// upper-right one.
		diagonal1SliceAVertices = new Vector3[3];
		diagonal1SliceAVertices[0] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		diagonal1SliceAVertices[1] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, SPINNING_HALF_FULL_SEG_SIZE, 0);
		diagonal1SliceAVertices[2] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		// diagonal2 cuts from bottom-left to top-right: A is the upper-left triangle and B the
		// lower-right one.
		diagonal2SliceAVertices = new Vector3[3];
		diagonal2SliceAVertices[0] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		diagonal2SliceAVertices[1] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, SPINNING_HALF_FULL_SEG_SIZE, 0);
		diagonal2SliceAVertices[2] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, SPINNING_HALF_FULL_SEG_SIZE, 0);
		verticalSliceATexCoords = new Vector2[4];
		// UV (0,0) pairs with corner (-s,-s) and (1,1) with (s,s), so the vertical A half uses u
		// from 0 to 0.5 and its B half uses 0.5 to 1.
		verticalSliceATexCoords[0] = new Vector2(0, 0);
		verticalSliceATexCoords[1] = new Vector2(0, 1);
		verticalSliceATexCoords[2] = new Vector2(0.5f, 1);
		verticalSliceATexCoords[3] = new Vector2(0.5f, 0);
		horizontalSliceATexCoords = new Vector2[4];
		horizontalSliceATexCoords[0] = new Vector2(0, 0.5f);
		horizontalSliceATexCoords[1] = new Vector2(0, 1);
		horizontalSliceATexCoords[2] = new Vector2(1, 1);
		horizontalSliceATexCoords[3] = new Vector2(1, 0.5f);
		diagonal1SliceATexCoords = new Vector2[3];
		diagonal1SliceATexCoords[0] = new Vector2(0, 0);
		diagonal1SliceATexCoords[1] = new Vector2(0, 1);
		diagonal1SliceATexCoords[2] = new Vector2(1, 0);
		diagonal2SliceATexCoords = new Vector2[3];
		diagonal2SliceATexCoords[0] = new Vector2(0, 0);
		diagonal2SliceATexCoords[1] = new Vector2(0, 1);
		diagonal2SliceATexCoords[2] = new Vector2(1, 1);
		// For the quad, 0-1-3 is bottom-left, top-left, bottom-right and 1-2-3 is top-left,
		// top-right, bottom-right; both triangles turn the same way.
		verticalSliceATriangles = new int[3 * 2];
		verticalSliceATriangles[0] = 0;
		verticalSliceATriangles[1] = 1;
		verticalSliceATriangles[2] = 3;
		verticalSliceATriangles[3] = 1;
		verticalSliceATriangles[4] = 2;
		verticalSliceATriangles[5] = 3;
		horizontalSliceATriangles = new int[3 * 2];
		horizontalSliceATriangles[0] = 0;
		horizontalSliceATriangles[1] = 1;
		horizontalSliceATriangles[2] = 3;
		horizontalSliceATriangles[3] = 1;
		horizontalSliceATriangles[4] = 2;
		horizontalSliceATriangles[5] = 3;
		diagonal1SliceATriangles = new int[3];
		diagonal1SliceATriangles[0] = 0;
		diagonal1SliceATriangles[1] = 1;
		diagonal1SliceATriangles[2] = 2;
		diagonal2SliceATriangles = new int[3];
		diagonal2SliceATriangles[0] = 0;
		diagonal2SliceATriangles[1] = 1;
		diagonal2SliceATriangles[2] = 2;
		// PART "B"
		verticalSliceBVertices = new Vector3[4];
		// Each B array lists its corners so that the same index patterns used for A also draw B
		// with the same winding.
		verticalSliceBVertices[0] = new Vector3(0, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		verticalSliceBVertices[1] = new Vector3(0, SPINNING_HALF_FULL_SEG_SIZE, 0);
		verticalSliceBVertices[2] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, SPINNING_HALF_FULL_SEG_SIZE, 0);
		verticalSliceBVertices[3] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		horizontalSliceBVertices = new Vector3[4];
		horizontalSliceBVertices[0] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		horizontalSliceBVertices[1] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, 0, 0);
		horizontalSliceBVertices[2] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, 0, 0);
		horizontalSliceBVertices[3] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		diagonal1SliceBVertices = new Vector3[3];
		diagonal1SliceBVertices[0] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		diagonal1SliceBVertices[1] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, SPINNING_HALF_FULL_SEG_SIZE, 0);
		diagonal1SliceBVertices[2] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, SPINNING_HALF_FULL_SEG_SIZE, 0);
		diagonal2SliceBVertices = new Vector3[3];
		diagonal2SliceBVertices[0] = new Vector3(-SPINNING_HALF_FULL_SEG_SIZE, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		diagonal2SliceBVertices[1] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, SPINNING_HALF_FULL_SEG_SIZE, 0);
		diagonal2SliceBVertices[2] = new Vector3(SPINNING_HALF_FULL_SEG_SIZE, -SPINNING_HALF_FULL_SEG_SIZE, 0);
		verticalSliceBTexCoords = new Vector2[4];
		verticalSliceBTexCoords[0] = new Vector2(0.5f, 0);
		verticalSliceBTexCoords[1] = new Vector2(0.5f, 1);
		verticalSliceBTexCoords[2] = new Vector2(1, 1);
		verticalSliceBTexCoords[3] = new Vector2(1, 0);
		horizontalSliceBTexCoords = new Vector2[4];
		horizontalSliceBTexCoords[0] = new Vector2(0, 0);
		horizontalSliceBTexCoords[1] = new Vector2(0, 0.5f);
		horizontalSliceBTexCoords[2] = new Vector2(1, 0.5f);
		horizontalSliceBTexCoords[3] = new Vector2(1, 0);
		diagonal1SliceBTexCoords = new Vector2[3];
		diagonal1SliceBTexCoords[0] = new Vector2(1, 0);
		diagonal1SliceBTexCoords[1] = new Vector2(0, 1);
		diagonal1SliceBTexCoords[2] = new Vector2(1, 1);
		diagonal2SliceBTexCoords = new Vector2[3];
		diagonal2SliceBTexCoords[0] = new Vector2(0, 0);
		diagonal2SliceBTexCoords[1] = new Vector2(1, 1);
		diagonal2SliceBTexCoords[2] = new Vector2(1, 0);
		verticalSliceBTriangles = new int[3 * 2];
		verticalSliceBTriangles[0] = 0;
		verticalSliceBTriangles[1] = 1;
		verticalSliceBTriangles[2] = 3;
		verticalSliceBTriangles[3] = 1;
		verticalSliceBTriangles[4] = 2;
		verticalSliceBTriangles[5] = 3;
		horizontalSliceBTriangles = new int[3 * 2];
		horizontalSliceBTriangles[0] = 0;
		horizontalSliceBTriangles[1] = 1;
		horizontalSliceBTriangles[2] = 3;
		horizontalSliceBTriangles[3] = 1;
		horizontalSliceBTriangles[4] = 2;
		horizontalSliceBTriangles[5] = 3;
		diagonal1SliceBTriangles = new int[3];
		diagonal1SliceBTriangles[0] = 0;
		diagonal1SliceBTriangles[1] = 1;
		diagonal1SliceBTriangles[2] = 2;
		diagonal2SliceBTriangles = new int[3];
		diagonal2SliceBTriangles[0] = 0;
		diagonal2SliceBTriangles[1] = 1;
		diagonal2SliceBTriangles[2] = 2;
    }
}
