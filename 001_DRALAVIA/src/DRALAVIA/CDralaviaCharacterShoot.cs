/*
 * Extends the engine's shooting for a bow weapon. ShootOnce and FlyShootOnce gate a shot on
 * permissions, death, shoot state and movement state, then raise the firing flags and call
 * FireProjectile. FireProjectile tells the bow a projectile went out and starts FireEnd, which
 * clears the firing state 0.1 seconds later. CreateProjectile takes the bow's current projectile
 * and adds extra shots for the Spread and Fire arrow types. Every shot is built by
 * InitProjectileObject, which also tags boomerangs and plays the arrow type's sound.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using System.Collections;
using System.Collections.Generic;
using CommonUtility;

namespace DRALAVIA {
public class CDralaviaCharacterShoot : CharacterShoot {
	
		#region variables

		public CDralaviaBow Weapon
		{
				// Null when the weapon isn't a CDralaviaBow, because of the 'as' cast; the methods
				// below cast directly instead.
				get { return _weapon as CDralaviaBow; }
		}

		#endregion

		#region methods

		/// <summary>
		/// Causes the character to shoot a single time
		/// </summary>
		public override void ShootOnce()
		{
				if( !_characterBehavior.Permissions.ShootEnabled || _characterBehavior.BehaviorState.IsDead )
				{
						return;
				}

				// A grounded shot needs CanShoot, no jump in progress and contact with the ground;
				// when any of these fails, FiringDirection is reset to 3 and nothing fires.
				if(!_characterBehavior.BehaviorState.CanShoot || !dralaviaCheckCharactorBehaviorStates()){
						_characterBehavior.BehaviorState.FiringDirection = 3;
						return;
				}

				if(!_characterBehavior.BehaviorState.CanMoveFreely){
						return;
				}

				// The attack pause is applied before the readiness check, so a press while the bow
				// isn't ready still pauses the character for 0.4 seconds.
				_characterBehavior.ActionPause(CDralaviaCharacterBehavior.ActionType.Attack, 0.4f);
				if(!((CDralaviaBow)_weapon).IsFireReady()){
						return;
				}
				
				_characterBehavior.BehaviorState.FiringStop=false;
				_characterBehavior.BehaviorState.Firing=true;
				_weapon.SetGunFlamesEmission(true);
				_weapon.SetGunShellsEmission(true);
				
				FireProjectile();
		}

		/// <summary>
		/// Airborne variant: it has no ground or jump check and applies no action pause.
		/// </summary>
		public override void FlyShootOnce()
		{
				if( !_characterBehavior.Permissions.ShootEnabled || _characterBehavior.BehaviorState.IsDead )
				{
						return;
				}
				
				if( !_characterBehavior.BehaviorState.CanShoot )
				{
						_characterBehavior.BehaviorState.FiringDirection = 3;
						return;
				}

				if(!_characterBehavior.BehaviorState.CanMoveFreely){
						return;
				}
				if(!((CDralaviaBow)_weapon).IsFireReady()){
						return;
				}
				
				_characterBehavior.BehaviorState.FiringStop=false;
				_characterBehavior.BehaviorState.Firing=true;
				_weapon.SetGunFlamesEmission(true);
				_weapon.SetGunShellsEmission(true);
				
				FireProjectile();
		}

		protected override void FireProjectile()
		{
				base.FireProjectile();
				// Without a fire location, the bow isn't notified and FireEnd isn't scheduled.
				if(_weapon.ProjectileFireLocation == null){
						return;
				}
				((CDralaviaBow)_weapon).ProjectileFired();
				StartCoroutine(FireEnd());
		}

		protected bool dralaviaCheckCharactorBehaviorStates()
		{
				if(!_characterBehavior.BehaviorState.CanShoot){
						return false;
				}
				if(_characterBehavior.BehaviorState.Jumping || !_controller.State.IsGrounded){
						return false;
				}
				return true;
		}

		protected virtual IEnumerator FireEnd()
		{
				// Firing stays true for 0.1 seconds after each shot; then the state and both
				// particle emissions are turned off.
				yield return new WaitForSeconds(0.1f);
				_characterBehavior.BehaviorState.Firing=false;
				_characterBehavior.BehaviorState.FiringDirection = 3;

				if(_weapon.GunFlames != null){
						// Emission modules are handles into the particle system, so setting
						// enabled on this local copy changes the system itself.
						ParticleSystem.EmissionModule flame = _weapon.GunFlames.emission;
						flame.enabled = false;
				}
				if(_weapon.GunShells != null){
						ParticleSystem.EmissionModule shell = _weapon.GunShells.emission;
						shell.enabled = false;
				}
		}

		protected void InitProjectileObject(Vector2 _direction, Projectile _currentProjectile, float _offset, Vector2 _speed)
		{
				// Spawned at the weapon's fire location raised by _offset, using the location's
				// rotation; Initialize receives this object as owner, plus the direction and
				// speed.
				var newProjectile = (Projectile)Instantiate(_currentProjectile, _weapon.ProjectileFireLocation.position + new Vector3(0, _offset, 0), _weapon.ProjectileFireLocation.rotation);
				newProjectile.Initialize(this.gameObject, _direction, _speed);
				if((newProjectile as CDralaviaProjectileBoomerang) != null){
						// The boomerang list is a static member of CDralaviaBow, shared by every
						// shooter. Entries are tested against null, so destroyed ones, which
						// compare null in Unity, are skipped in the count.
						CDralaviaBow.ProjectilesBoomerang.Add(newProjectile as CDralaviaProjectileBoomerang);
						int objCount = 0;
						foreach(var boomerang in CDralaviaBow.ProjectilesBoomerang){
								if(boomerang != null){
										objCount++;
								}
						}

						// With exactly three live boomerangs, the loop counts non-special ones
						// since the last special one, and the third in a run is marked special.
						// Example: A, B and C, none special, give i values 0, 1 and 2, so C
						// becomes special. If A is already special, i resets at A and is only 1 at
						// C, so nothing is marked.
						if(objCount == 3){
								int i=0;
								foreach(var boomerang in CDralaviaBow.ProjectilesBoomerang){
										if(boomerang == null){
												continue;
										}
										if(i == 2){
												boomerang.IsSpecial = true;
										}
										if(boomerang != null && !boomerang.IsSpecial){
												i++;
										}
										else if(boomerang.IsSpecial){
												i = 0;
										}
								}
						}
				}
				// Plays the sound for the current arrow type; any type not listed uses the
				// standard sound.
				switch(((CDralaviaBow)_weapon).CurrentType){
						case(CDralaviaBow.ArrowType.Spread):
								CAudioManager.Instance.PlayAndFadeIn("sfx_ply_shoot_spread_00");
								break;
						case(CDralaviaBow.ArrowType.Fire):
								CAudioManager.Instance.PlayAndFadeIn("sfx_ply_shoot_fire_00");
								break;
						case(CDralaviaBow.ArrowType.Boomerang):
								CAudioManager.Instance.PlayAndFadeIn("sfx_ply_shoot_boomerang_00");
								break;
						default:
								CAudioManager.Instance.PlayAndFadeIn("sfx_ply_shoot_standard_00");
								break;
				}
		}

		protected override void CreateProjectile(Vector2 direction)
		{
				// Facing comes from the sign of the x scale; a scale of zero counts as facing
				// left.
				bool characterFaceRight = transform.localScale.x > 0f;
				Projectile projectileRef = ((CDralaviaBow)_weapon).GetProjectile();
				Vector2 speed = Vector2.zero;

				// The base shot goes out for every arrow type, with no offset and a zero speed
				// vector.
				InitProjectileObject(direction, projectileRef, 0f, speed);
				if(((CDralaviaBow)_weapon).CurrentType == CDralaviaBow.ArrowType.Spread){
						// Spread adds two shots, each rotated a further 20 degrees from the
						// previous direction. Facing right with direction (1, 0), they go at 20
						// and 40 degrees. Facing left, the angle is -20 and both extra shots are
						// raised by 0.7.
						float angle = 20f;
						float yOffset = 0f;

						if(!characterFaceRight){
								angle *= -1f;
								yOffset = 0.7f;
						}
						direction = Quaternion.Euler(0f, 0f, angle) * direction;
						InitProjectileObject(direction, projectileRef, yOffset, speed);

						direction = Quaternion.Euler(0f, 0f, angle) * direction;
						InitProjectileObject(direction, projectileRef, yOffset, speed);
				}
				else if(((CDralaviaBow)_weapon).CurrentType == CDralaviaBow.ArrowType.Fire){
						((CDralaviaBow)_weapon).ProjectileStepForward();
						// Fire adds two more shots in the same direction, delayed by FireRate and
						// by twice FireRate (0.1 and 0.2 seconds for a rate of 0.1). The bow is
						// stepped forward before each one is scheduled, and both reuse the
						// projectile fetched before the steps.
						float delay = ((CDralaviaBow)_weapon).FireRate;
						StartCoroutine(CreateProjectileDelayed(delay, direction, projectileRef, speed, 0f));
						((CDralaviaBow)_weapon).ProjectileStepForward();
						delay += ((CDralaviaBow)_weapon).FireRate;
						StartCoroutine(CreateProjectileDelayed(delay, direction, projectileRef, speed, 0f));
				}
		}

		protected IEnumerator CreateProjectileDelayed(float _delay, Vector2 _direction, Projectile _currentProjectile, Vector2 _speed, float _offset)
		{
				// The coroutine runs on this component, so deactivating or destroying its object
				// before the delay ends cancels the shot.
				yield return new WaitForSeconds(_delay);
				InitProjectileObject(_direction, _currentProjectile, _offset, _speed);
		}

		#endregion
}

}
