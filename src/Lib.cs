/*
 * Acts as a scene-wide library of sprites and audio, reached through the static inst that Awake
 * sets. Init must run after that Awake. It builds five shared rotation and flip transforms,
 * derives the score digit width, and groups sprite lists into named AnimScene tables for monsters,
 * the player, blasts and danger markers. Left-facing player scenes reuse the right-facing frames
 * with flipHoriz on frame 0, and each Hat scene mirrors a plain scene, key for key, with a Hat
 * suffix.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lib : MonoBehaviour {

  /// <summary>
  /// There are twenty player lists: ten actions, each with a Hat twin used for the matching
  /// Hat-suffixed scene key.
  /// </summary>
  [Header("Player")]
  public List<Sprite> playerIdle;
  public List<Sprite> playerWalk;
  public List<Sprite> playerHitUp;
  /// <summary>
  /// There is no left-hitting list, so hitLeft and hitLeftHat replay the right-hitting frames
  /// flipped horizontally.
  /// </summary>
  public List<Sprite> playerHitRight;
  public List<Sprite> playerHitDown;
  public List<Sprite> playerCharge;
  public List<Sprite> playerPreCharge;
  public List<Sprite> playerFlyUp;
  /// <summary>
  /// Likewise, flyLeft and flyLeftHat reuse the right-flying frames under flipHoriz.
  /// </summary>
  public List<Sprite> playerFlyRight;
  public List<Sprite> playerFlyDown;
  public List<Sprite> playerIdleHat;
  public List<Sprite> playerWalkHat;
  public List<Sprite> playerHitUpHat;
  public List<Sprite> playerHitRightHat;
  public List<Sprite> playerHitDownHat;
  public List<Sprite> playerChargeHat;
  public List<Sprite> playerPreChargeHat;
  public List<Sprite> playerFlyUpHat;
  public List<Sprite> playerFlyRightHat;
  public List<Sprite> playerFlyDownHat;

  /// <summary>
  /// Registered as the looping "charge" scene in the player table, beside the per-direction charge
  /// scenes.
  /// </summary>
  public List<Sprite> charge;
  public List<Sprite> swipePrompt;

  // Map
  public List<Sprite> floors;
  public List<Sprite> walls;
  public Sprite indestructibleWall;
  public Sprite gemWall;
  public Sprite bombWall;
  public List<Sprite> blast;
  public List<Sprite> strike;
  public List<Sprite> wallDebris;
  public List<Sprite> spikeDebris;
  public List<Sprite> playerDebris;
  public List<Sprite> monsterDebris;
  public List<Sprite> potionDebris;
  public List<Sprite> potionJuiceDebris;
  public List<Sprite> hatDebris;

  /// <summary>
  /// Init reads scoreDigits[0], so this list must hold at least one sprite by then.
  /// </summary>
  public List<Sprite> scoreDigits;
  public Sprite scoreMultiX;
  /// <summary>
  /// Init overwrites this field, so any value set in the inspector is replaced.
  /// </summary>
  public float scoreDigitWidth;
  /// <summary>
  /// This one sprite backs the "hide" scene in both the player and danger tables.
  /// </summary>
  public Sprite blank;

  // Monsters
  public List<Sprite> spike;
  public List<Sprite> pushSpike;
  public List<Sprite> peon;
  public List<Sprite> peon3;
  public List<Sprite> dodger;
  /// <summary>
  /// The scout lists are keyed with hyphens, as "scout-horiz" and "scout-vert", unlike the other
  /// monster keys.
  /// </summary>
  public List<Sprite> scoutHoriz;
  public List<Sprite> scoutVert;
  public List<Sprite> tribble;
  /// <summary>
  /// The egg loops. Hatching plays once and segues to "tribble", and eating plays once and returns
  /// to "tribbleEgg".
  /// </summary>
  public List<Sprite> tribbleEgg;
  public List<Sprite> tribbleHatch;
  public List<Sprite> tribbleEat;
  public List<Sprite> golem;
  public List<Sprite> bombGolem;
  public List<Sprite> star;
  public List<Sprite> pushStar;
  public Sprite bumper;

  public Sprite playerDashGhost;
  public Sprite dashUIStep;
  public Sprite dashUIStepHurt;
  public Sprite dashUIStop;
  public Sprite dashUIHit;
  public Sprite dashUINext;
  public Sprite dashUIHurt;

  // Blasts
  public List<Sprite> danger;
  /// <summary>
  /// dangerIdle becomes the danger table's non-looping "idle" scene, and danger becomes its looping
  /// "flash" scene.
  /// </summary>
  public List<Sprite> dangerIdle;

  // Potions
  public List<Sprite> potions;

  public List<AudioClip> audio;

  // Debug
  public GameObject debugNumPrefab;

  /// <summary>
  /// These stay null until Init runs. rotDown turns 180 degrees about Z, rotLeft 90 degrees and
  /// rotRight -90 degrees.
  /// </summary>
  public  static Trans rotDown;
  public  static Trans rotLeft;
  public  static Trans rotRight;
  /// <summary>
  /// A 180-degree turn about Y mirrors a flat sprite left to right. Every left-facing player scene
  /// applies it on frame 0.
  /// </summary>
  public  static Trans flipHoriz;
  /// <summary>
  /// A 180-degree turn about X mirrors a flat sprite top to bottom.
  /// </summary>
  public static Trans flipVert;

  // Managers
  public Dictionary<string,AnimScene> playerScenes;
  public Dictionary<string,AnimScene> blastScenes;
  public Dictionary<string,AnimScene> dangerScenes;
  public Dictionary<string,AnimScene> monsterScenes;

  /// <summary>
  /// Set in Awake. Init dereferences it throughout, so calling Init before this component has woken
  /// throws a NullReferenceException. The four scene tables also stay null until then.
  /// </summary>
  public static Lib inst;
  void Awake() { inst = this; }

  public static void Init() {
    rotDown = new Trans();
    rotLeft = new Trans();
    rotRight = new Trans();
    flipHoriz = new Trans();
    flipVert = new Trans();
    rotDown  .localRotation = Quaternion.Euler(new Vector3(0,0,180));
    rotLeft .localRotation = Quaternion.Euler(new Vector3(0,0,90));
    rotRight.localRotation = Quaternion.Euler(new Vector3(0,0,-90));
    flipHoriz.localRotation = Quaternion.Euler(new Vector3(0,-180,0));
    flipVert.localRotation = Quaternion.Euler(new Vector3(-180,0,0));

    // A first digit sprite 7 units wide, for example, gives a digit width of 6.
    inst.scoreDigitWidth = inst.scoreDigits[0].bounds.size.x - 1; 

    // Non-looping scenes with a segue chain into another scene, such as tribbleHatch into
    // tribble and tribbleEat back into tribbleEgg.
    inst.monsterScenes = new Dictionary<string,AnimScene>() {
      {"peon", new AnimScene( inst.peon, true )},
      {"peon3", new AnimScene( inst.peon3, true )},
      {"spike", new AnimScene( inst.spike, true )},
      {"pushSpike", new AnimScene( inst.pushSpike, true )},

      {"scout-vert", new AnimScene( inst.scoutVert, true )},
      {"scout-horiz", new AnimScene( inst.scoutHoriz, true )},

      {"tribble", new AnimScene( inst.tribble, true )},
      {"tribbleHatch", new AnimScene( inst.tribbleHatch, false, segue:"tribble" )},
      {"tribbleEgg", new AnimScene( inst.tribbleEgg, true )},
      {"tribbleEat", new AnimScene( inst.tribbleEat, false, segue:"tribbleEgg" )},

      {"golem", new AnimScene( inst.golem, true )},
      {"bombGolem", new AnimScene( inst.bombGolem, true )},

      {"star", new AnimScene( inst.star, true )},
      {"pushStar", new AnimScene( inst.pushStar, true )} };

    // Player
    inst.playerScenes = new Dictionary<string,AnimScene>() {
      {"idleRight", new AnimScene( inst.playerIdle, true )},
      {"idleLeft", new AnimScene( inst.playerIdle, true, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"preChargeRight", new AnimScene( inst.playerPreCharge, true )},
      {"preChargeLeft", new AnimScene( inst.playerPreCharge, true, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"chargeRight", new AnimScene( inst.playerCharge, true )},
      {"chargeLeft", new AnimScene( inst.playerCharge, true, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"walkRight", new AnimScene( inst.playerWalk, false )},
      {"walkLeft", new AnimScene( inst.playerWalk, false, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"hitUp", new AnimScene( inst.playerHitUp, false )},
      {"hitRight", new AnimScene( inst.playerHitRight, false )},
      {"hitDown", new AnimScene( inst.playerHitDown, false )},
      {"hitLeft", new AnimScene( inst.playerHitRight, false, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"flyUp", new AnimScene( inst.playerFlyUp, true )},
      {"flyRight", new AnimScene( inst.playerFlyRight, true )},
      {"flyDown", new AnimScene( inst.playerFlyDown, true )},
      {"flyLeft", new AnimScene( inst.playerFlyRight, true, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"idleRightHat", new AnimScene( inst.playerIdleHat, true )},
      {"idleLeftHat", new AnimScene( inst.playerIdleHat, true, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"preChargeRightHat", new AnimScene( inst.playerPreChargeHat, true )},
      {"preChargeLeftHat", new AnimScene( inst.playerPreChargeHat, true, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"chargeRightHat", new AnimScene( inst.playerChargeHat, true )},
      {"chargeLeftHat", new AnimScene( inst.playerChargeHat, true, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"walkRightHat", new AnimScene( inst.playerWalkHat, false )},
      {"walkLeftHat", new AnimScene( inst.playerWalkHat, false, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"hitUpHat", new AnimScene( inst.playerHitUpHat, false )},
      {"hitRightHat", new AnimScene( inst.playerHitRightHat, false )},
      {"hitDownHat", new AnimScene( inst.playerHitDownHat, false )},
      {"hitLeftHat", new AnimScene( inst.playerHitRightHat, false, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"flyUpHat", new AnimScene( inst.playerFlyUpHat, true )},
      {"flyRightHat", new AnimScene( inst.playerFlyRightHat, true )},
      {"flyDownHat", new AnimScene( inst.playerFlyDownHat, true )},
      {"flyLeftHat", new AnimScene( inst.playerFlyRightHat, true, new Dictionary<int, Trans>(){{0, flipHoriz}} )},

      {"charge", new AnimScene( inst.charge, true ) },


      {"hide", new AnimScene( inst.blank, true ) },
      {"swipePrompt", new AnimScene( inst.swipePrompt, true ) }

    };
    // Both blast scenes play once. Their keys live in a separate table, so "idle" here is distinct
    // from the danger table's "idle".
    inst.blastScenes = new Dictionary<string,AnimScene>() {
      {"idle", new AnimScene( inst.blast, false )},
      {"strike", new AnimScene( inst.strike, false )}
    };
    // Danger markers play their idle frames once, loop the flash frames, and use the blank sprite
    // to hide.
    inst.dangerScenes = new Dictionary<string,AnimScene>() {
      {"idle", new AnimScene( inst.dangerIdle, false )},
      {"flash", new AnimScene( inst.danger, true )},
      {"hide", new AnimScene( inst.blank, true )}
    };
  }
}
