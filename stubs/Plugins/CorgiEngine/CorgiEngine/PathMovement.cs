// Stands in for the Corgi Engine asset's PathMovement, with the studio's additions to it.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Moves its object back and forth along Path (points relative to its start) at Speed.
	/// </summary>
	public partial class PathMovement : MonoBehaviour
	{
		public enum MovementDirections { Forward, Backwards }

		public List<Vector3> Path = new List<Vector3>();
		public float Speed = 1f;
		public float MaxDistanceToGoal = 0.1f;
		public MovementDirections InitialMovementDirection = MovementDirections.Forward;

		protected Vector3 _OriginalTransformPosition;
		protected bool _OriginalTransformPositionSet;
		protected IEnumerator<Vector3> _currentPoint;
		protected int _currentIndex;
		protected int _direction = 1;
		protected bool _active;
		// DRALAVIA >>>
		protected bool m_UpdateCalled;
		// DRALAVIA <<<

		protected virtual void Start()
		{
			_active = true;
			if (Path == null || Path.Count < 1)
			{
				return;
			}
			_direction = InitialMovementDirection == MovementDirections.Forward ? 1 : -1;
			_currentPoint = GetPathEnumerator();
			_currentPoint.MoveNext();
			if (!_OriginalTransformPositionSet)
			{
				_OriginalTransformPositionSet = true;
				_OriginalTransformPosition = transform.position;
			}
			transform.position = _OriginalTransformPosition + _currentPoint.Current;
		}

		protected virtual void Update()
		{
			m_UpdateCalled = true;
			if (!_active || _currentPoint == null)
			{
				return;
			}
			Vector3 target = _OriginalTransformPosition + _currentPoint.Current;
			transform.position = Vector3.MoveTowards(transform.position, target, Speed * Time.deltaTime);
			if ((transform.position - target).sqrMagnitude < MaxDistanceToGoal * MaxDistanceToGoal)
			{
				_currentPoint.MoveNext();
				CheckForOrientation();
			}
		}

		/// <summary>
		/// Yields the path points from _currentIndex on, turning back at either end.
		/// </summary>
		public IEnumerator<Vector3> GetPathEnumerator()
		{
			int index = Mathf.Clamp(_currentIndex, 0, Path.Count - 1);
			while (true)
			{
				_currentIndex = index;
				yield return Path[index];
				if (Path.Count < 2)
				{
					continue;
				}
				if (index + _direction < 0 || index + _direction > Path.Count - 1)
				{
					_direction = -_direction;
				}
				index += _direction;
			}
		}

		protected virtual void CheckForOrientation()
		{
			CheckForOrientation(false);
		}

		// DRALAVIA >>>
		/// <summary>
		/// Turns the object to face its way along the path; the plain path keeps its orientation.
		/// </summary>
		protected virtual void CheckForOrientation(bool _force)
		{
		}
		// DRALAVIA <<<
	}
}
