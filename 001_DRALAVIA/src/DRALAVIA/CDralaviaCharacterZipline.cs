/*
 * Attaches the character to ziplines it touches. On a trigger with a layer-19 collider, short up
 * and down raycasts measure where the line sits relative to the detection collider. A single
 * zipline platform is then created, or moved, to that height in the line's direction. The
 * direction comes from the line's CDralaviaZipline component or, when it has none, is inferred
 * from two side probes. ZiplineStart and ZiplineEnd switch the zipline state, movement-input
 * blocking and loop sound, and while that state is set, new triggers are ignored.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using CommonUtility;

namespace DRALAVIA {
public class CDralaviaCharacterZipline : MonoBehaviour{

		public float Speed = 1.5f;
		public GameObject Root;
		
		private CDralaviaCorgiController m_controller;
		private CDralaviaCharacterBehavior m_character;
		
		private CDralaviaZiplinePlatform m_zipPlatform;

		private CapsuleCollider2D m_Collider;

		private Vector2 ZiplineDetectionOffset = new Vector2(0f, 0f);

		private float ZiplineDetectionRaycastLengthDown = 0.2f;
		
		private float ZiplineDetectionRaycastLengthUp = 0.2f;

		/// <summary>
		/// Overwritten in Awake from the collider's offset before anything reads it.
		/// </summary>
		private float m_zipPlatformOffsetY = -1.55f;

		private CCategorizedAudio m_zipLineSound;

		public void Awake()
		{
				m_controller = Root.GetComponent<CDralaviaCorgiController>();
				m_character = Root.GetComponent<CDralaviaCharacterBehavior>();
				m_Collider = GetComponent<CapsuleCollider2D>();

				ZiplineDetectionOffset = m_Collider.offset;
				// Platform height relative to this transform is -1.17 plus the collider's y
				// offset; for example, an offset.y of 0.3 gives -0.87.
				m_zipPlatformOffsetY = -1.17f + ZiplineDetectionOffset.y;

				// A kinematic Rigidbody2D lets this collider receive trigger messages without
				// being moved by physics; continuous detection checks for contacts between physics
				// steps.
				Rigidbody2D rb = gameObject.AddComponent<Rigidbody2D>();
				rb.isKinematic = true;
				rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

		}

		public void Update()
		{
		}

		private float CalcDistanceZipline()
		{
				Vector2 detectionOffset = new Vector2(transform.position.x + ZiplineDetectionOffset.x, transform.position.y + ZiplineDetectionOffset.y);
				// Only layer 19 is cast against, the same layer OnTriggerEnter2D tests.
				LayerMask ziplineMask = 1 << 19;

				RaycastHit2D hitDown = MMDebug.RayCast(detectionOffset, Vector2.down, ZiplineDetectionRaycastLengthDown, ziplineMask, Color.gray, false);
				float downDist = 0f;
				if(hitDown){
						// A hit below is returned as negative, so the sign tells the caller which
						// side the line is on.
						downDist = -hitDown.distance;
				}

				RaycastHit2D hitUp = MMDebug.RayCast(detectionOffset, Vector2.up, ZiplineDetectionRaycastLengthUp, ziplineMask, Color.cyan, false);
				float upDist = 0f;
				if(hitUp){
						upDist = hitUp.distance;
				}

				// Example: up 0.05 with down 0.12 returns 0.05, and down 0.1 alone returns -0.1.
				// Equal distances favour down, and no hit gives 0, which a hit at distance 0 also
				// gives.
				if(!hitUp && !hitDown){
						return 0f;
				}
				if(hitUp && !hitDown){
						return upDist;
				}
				else if(!hitUp && hitDown){
						return downDist;
				}
				else{
						if(Mathf.Abs(upDist) < Mathf.Abs(downDist)){
								return upDist;
						}
						else{
								return downDist;
						}
				} 
		}

		private float CalcDistance(Vector2 _offset, LayerMask _layermask, Vector2 _direction)
		{
				Vector2 detectionOffset = new Vector2(transform.position.x + _offset.x, transform.position.y + _offset.y);
				// Any direction other than down uses the upward ray length; the result is a
				// positive distance, or 0 when nothing is hit.
				RaycastHit2D hit = MMDebug.RayCast(detectionOffset, _direction, (_direction == Vector2.down) ? ZiplineDetectionRaycastLengthDown : ZiplineDetectionRaycastLengthUp, _layermask, Color.blue, false);
				if(hit){
						return hit.distance;
				}
				return 0f;
		}

		public void OnTriggerEnter2D(Collider2D _collider)
		{
				// Hurt or dead characters don't attach, and colliders carrying CDralaviaZiplineEnd
				// are skipped.
				if(m_character.BehaviorState.Hurting || m_character.BehaviorState.IsDead){
						return;
				}
				if(_collider.gameObject.layer != 19){
						return;
				}
				if(_collider.GetComponent<CDralaviaZiplineEnd>() != null){
						return;
				}
				CDralaviaZipline zipline = _collider.GetComponent<CDralaviaZipline>();
				if(zipline == null){
						// A zipline without a CDralaviaZipline component gets a zero direction, which
						// makes the platform code work one out from raycasts.
						ActivateZiplinePlatform(Vector2.zero);
				}
				else{
						ActivateZiplinePlatform(zipline.Direction);
				}
		}

		public void ZiplineStart()
		{
				// Blocks movement input through the input manager singleton until ZiplineEnd
				// clears it.
				MoreMountains.CorgiEngine.InputManager.Instance.m_blockMovementInputs = true;
				m_character.BehaviorState.Zipline = true;
				m_character.SetAnimatorTriggerEvent(CDralaviaAnimationStrings.ZiplineStartHash);
				CAudioManager.Instance.PlayAndFadeIn("sfx_ply_zipline_00");
				CAudioManager.Instance.PlayAndFadeIn("sfx_ply_zipline_loop_00", PlayType.LoopPlayType, 0.05f);
		}

		private void ActivateZiplinePlatform(Vector2 _ziplineDirection)
		{
				// After ZiplineStart sets the zipline state, triggers don't move the platform
				// again until ZiplineEnd clears it.
				if (m_character.BehaviorState.Zipline) 
				{
						return;
				}
				float zipOffset = m_zipPlatformOffsetY;
				float distance = CalcDistanceZipline();
				// Adding the signed distance moves the platform toward the detected line.
				zipOffset += distance;

				Vector2 zipDirection = Vector2.up;
				// A line found below, with a negative distance, makes later adjustments go
				// downward; no hit counts as up.
				if(distance < 0){
						zipDirection = Vector2.down;
				}

				if(_ziplineDirection == Vector2.zero){
						float distanceRight = CalcDistance(ZiplineDetectionOffset - new Vector2(0.005f, 0f), 1 << 19, zipDirection);
						float distanceLeft = CalcDistance(ZiplineDetectionOffset + new Vector2(0.005f, 0f), 1 << 19, zipDirection);

						Vector2 calcDir = Vector2.right;
						if(distance < 0){
								if(distanceRight != 0f)
								{		
										if(distanceRight < Mathf.Abs(distance)){
												calcDir = Vector2.right;
										}
										else if(distanceRight > Mathf.Abs(distance)){
												calcDir = Vector2.left;
										}
								}
								else if(distanceLeft != 0f){
										if(distanceLeft > Mathf.Abs(distance)){
												calcDir = Vector2.right;
										}
										else if(distanceLeft < Mathf.Abs(distance)){
												calcDir = Vector2.left;
										}
								}
						}
						else{
								if(distanceRight != 0f){		
										if(distanceRight > Mathf.Abs(distance)){
												calcDir = Vector2.right;
										}
										else if(distanceRight < Mathf.Abs(distance)){
												calcDir = Vector2.left;
										}
								}
								else if(distanceLeft != 0f){
										if(distanceLeft < Mathf.Abs(distance)){
												calcDir = Vector2.right;
										}
										else if(distanceLeft > Mathf.Abs(distance)){
												calcDir = Vector2.left;
										}
								}
						}

						CDralaviaDebug.LogWarning("Zipline Start: calc manual zipline direction");
						_ziplineDirection = calcDir;
				}
				
				// Facing against the line's direction raises the platform by 0.2.
				if((m_character.GetDirection().x < 0f && _ziplineDirection == Vector2.right) || (m_character.GetDirection().x > 0f && _ziplineDirection == Vector2.left)){
						zipOffset += 0.2f;
				}

				// Moves the platform a further fifth of the collider height toward the line; a
				// height of 1.0 with an upward line adds 0.2.
				if(zipDirection == Vector2.up){
						zipOffset += m_Collider.size.y * 0.2f;
				} else {
						zipOffset -= m_Collider.size.y * 0.2f;
				}

				// The platform is created with 5.0 on first use and only repositioned after that.
				if (m_zipPlatform == null) 
				{
						m_zipPlatform = CDralaviaZiplinePlatform.CreateZiplinePlatform(transform.position + new Vector3(0, zipOffset), 5.0f, _ziplineDirection);
				}
				else
				{
						m_zipPlatform.SetPosition(transform.position + new Vector3(0, zipOffset), _ziplineDirection);
				}

		}

		public void ZiplineEnd()
		{
				MoreMountains.CorgiEngine.InputManager.Instance.m_blockMovementInputs = false;
				m_character.BehaviorState.Zipline = false;
				// Detaching frees the character from the platform it was riding; the loop sound is
				// stopped only if it is still playing.
				m_controller.DetachFromMovingPlatform();
				if(CAudioManager.Instance.IsPlaying("sfx_ply_zipline_loop_00")){
						CAudioManager.Instance.Stop("sfx_ply_zipline_loop_00");
				}
		}
}

}
