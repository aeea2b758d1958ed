/*
 * Caches the integer ids that Animator.StringToHash returns for animator parameter and state
 * names, so callers can pass these ints to Animator methods instead of strings that would be
 * hashed on every call. The static field initializers run once, before the class is first used.
 * Every id matches only an entry whose name equals the literal exactly.
 */
using UnityEngine;

public static class CDralaviaAnimationStrings
{
	public static int WalkSpeedHash = Animator.StringToHash("WalkSpeed");

	public static int AttackHash = Animator.StringToHash("Attack");

	public static int AttackingHash = Animator.StringToHash("Attacking");

	public static int ActiveWalkHash = Animator.StringToHash("ActiveWalk");

	public static int AttackTypeHash = Animator.StringToHash("AttackType");

	public static int WalkLeftHash = Animator.StringToHash("WalkLeft");

	public static int IdleHash = Animator.StringToHash("Idle");

	public static int SpawnHash = Animator.StringToHash("Spawn");

	public static int ResetAniHash = Animator.StringToHash("ResetAni");

	public static int TurnHash = Animator.StringToHash("Turn");

	public static int DieHash = Animator.StringToHash("Die");

	public static int GetHitHash = Animator.StringToHash("GetHit");

	public static int PotionHitHash = Animator.StringToHash("PotionHit");

	public static int StartAttackHash = Animator.StringToHash("StartAttack");

	public static int HurtAttackHash = Animator.StringToHash("HurtAttack");

	public static int WalkHash = Animator.StringToHash("Walk");

	public static int ProtectHash = Animator.StringToHash("Protect");

	public static int WetHash = Animator.StringToHash("Wet");

	public static int FrozenHash = Animator.StringToHash("Frozen");

	public static int HornHash = Animator.StringToHash("Horn");

	public static int HurtHash = Animator.StringToHash("Hurt");

	public static int DeadHash = Animator.StringToHash("Dead");

	public static int WaitHash = Animator.StringToHash("Wait");

	public static int HasBowHash = Animator.StringToHash("HasBow");

	public static int GetBowHash = Animator.StringToHash("GetBow");

	public static int IceHash = Animator.StringToHash("Ice");

	public static int DestroyHash = Animator.StringToHash("Destroy");

	public static int HurtWaterHash = Animator.StringToHash("HurtWater");

	public static int SeasonChangeStartHash = Animator.StringToHash("SeasonChangeStart");

	public static int PotionStartHash = Animator.StringToHash("PotionStart");

	/// <summary>
	/// The hash covers the whole string, so "TalkID" and "Talk" give unrelated ids even though one
	/// name starts with the other.
	/// </summary>
	public static int TalkIDHash = Animator.StringToHash("TalkID");

	public static int TalkHash = Animator.StringToHash("Talk");

	public static int StartUIAniHash = Animator.StringToHash("StartUIAni");

	public static int LoopUIAniHash = Animator.StringToHash("LoopUIAni");

	public static int PopHash = Animator.StringToHash("Pop");

	/// <summary>
	/// Hashing is case-sensitive, so this id matches only an entry spelled "play" in lower case and
	/// never one spelled "Play".
	/// </summary>
	public static int playHash = Animator.StringToHash("play");

	public static int isReadyHash = Animator.StringToHash("isReady");

	public static int plantHash = Animator.StringToHash("plant");

	public static int buyHash = Animator.StringToHash("buy");

	public static int startHash = Animator.StringToHash("start");

	public static int endHash = Animator.StringToHash("end");

	public static int StartOutroHash = Animator.StringToHash("StartOutro");

	public static int ActivateHash = Animator.StringToHash("Activate");

	public static int BurstHash = Animator.StringToHash("Burst");

	public static int FlyHash = Animator.StringToHash("Fly");

	public static int BreakHash = Animator.StringToHash("Break");

	public static int ZiplineStartHash = Animator.StringToHash("ZiplineStart");

	/// <summary>
	/// The field name differs from the hashed literal, so renaming the animator entry means editing
	/// this string, while renaming the field changes nothing the Animator sees.
	/// </summary>
	public static int Fall_FallingLeafHash = Animator.StringToHash("GG_Fall_FallingLeaf_01");

	public static int vSpeedHash = Animator.StringToHash("vSpeed");

	public static int SpeedHash = Animator.StringToHash("Speed");

	/// <summary>
	/// These two names lack the Hash suffix but hold hash ids like the other fields.
	/// </summary>
	public static int loop = Animator.StringToHash("loop");

	public static int reset = Animator.StringToHash("reset");
}
