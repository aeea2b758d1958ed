/*
 * Extends the Corgi path mover with one-shot origin re-anchoring, optional sprite flipping and a
 * way to rewind to the first point. Start replaces the base version: it rebuilds the path
 * enumerator, records the first point in m_StartPoint and, unless DontInitPosition is set, places
 * the object at origin plus that point. CheckForOrientation sets the sign of the local scale from
 * the segment between the point at _currentIndex and the one behind it in travel order. Reset
 * steps the existing enumerator back to m_StartPoint.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
	/// <summary>
	/// A class allowing an object to follow a set path.
	/// </summary>
	public class CDralaviaPathMovement : PathMovement
	{
        public bool                    CheckOrientation = false;
        public ECheckOrientationType   CheckOrientationType = ECheckOrientationType.x;

        /// <summary>
        /// If the object moved away from its recorded origin before Start, the origin is
        /// re-recorded from the current position; the flag then clears itself, so this happens
        /// once.
        /// </summary>
        public bool                    CheckInitPosition = false;
        /// <summary>
        /// When true, Start keeps the current position instead of snapping to origin plus the first
        /// path point.
        /// </summary>
        public bool                    DontInitPosition = false;

        private Vector3                m_StartPoint;
        

        public enum ECheckOrientationType
        {
            none,
            x,
            y,
            xy
        }

        
        //--------------------------------------------------------------
        //
        // [Unitiy] Methods
        //
        //--------------------------------------------------------------

        protected void Awake()
        {
        }

        protected override void Start()
		{
            

            if (CheckInitPosition)
            {
                if (_OriginalTransformPosition != transform.position)
                {
                    _OriginalTransformPositionSet = false;
                    CheckInitPosition = false;
                }
            }
               
			_active = true;
			// With no path or no points the mover is marked active but gets no enumerator, so
			// Reset does nothing.
			if (Path==null)
			{
				return;
			}
			if (Path.Count<1)
			{
				return;
			}
            
			if (InitialMovementDirection== MovementDirections.Forward)
			{
				_direction = 1;
			}
			else
			{
				_direction = -1;
			}
            
			_currentPoint=GetPathEnumerator();
			_currentPoint.MoveNext();

            m_StartPoint = _currentPoint.Current;
            
            
            if (!_OriginalTransformPositionSet)
			{
				_OriginalTransformPositionSet = true;
				_OriginalTransformPosition=transform.position;
			}
            

            if (!DontInitPosition)
            {
                // Path points are offsets from the origin: origin (2, 0, 0) and first point (0, 1,
                // 0) put the object at (2, 1, 0).
                transform.position = _OriginalTransformPosition + _currentPoint.Current;
            }
		}




        public void CheckAndSetOrientation()
        {
            CheckForOrientation();
        }

        /// <summary>
        /// Zero speed skips the check unless _force is set; fewer than two points leave no segment
        /// to compare.
        /// </summary>
        protected override void CheckForOrientation(bool _force)
        {
            if (CheckOrientation == false || (Speed == 0f && !_force))
            {
                return;
            }

            if (Path == null)
            {
                return;
            }
            if (Path.Count < 2)
            {
                return;
            }

            float coX = transform.localScale.x;
            float coY = transform.localScale.y;
            
            int currIdx = _currentIndex;
            int currIdx_fix = _currentIndex;
            
            // Picks the neighbour behind in travel order, wrapping at the ends: with 4 points,
            // index 0 moving forward compares with 3, and index 3 moving backward compares with 0.
            if (_direction > 0)
            {                
                currIdx_fix--;
                if (currIdx_fix < 0)
                    currIdx_fix = Path.Count - 1;
            }
            else
            {
                currIdx_fix++;
                if (currIdx_fix > Path.Count - 1)
                    currIdx_fix = 0;                
            }
            

            // Only the scale's sign changes: a current x greater than the previous makes x
            // negative, anything else positive. Example: previous x 0, current x 5, scale 2
            // becomes -2.
            if (CheckOrientationType == ECheckOrientationType.x
                 || CheckOrientationType == ECheckOrientationType.xy)
            {
                
                if (Path[currIdx].x > Path[currIdx_fix].x)
                {
                    if (coX > 0f)
                        coX *= -1f;
                }                
                else if (Path[currIdx].x <= Path[currIdx_fix].x)
                {
                    if (coX < 0f)
                        coX *= -1f;
                }
                
            }
            
            // A higher current point makes y positive and a lower one negative; equal y values
            // leave the sign unchanged.
            if (CheckOrientationType == ECheckOrientationType.y || CheckOrientationType == ECheckOrientationType.xy)
            {

                if (Path[currIdx].y > Path[currIdx_fix].y)
                {
                    if (coY < 0f)
                        coY *= -1f;
                }
                else if (Path[currIdx].y < Path[currIdx_fix].y)
                {
                    if (coY > 0f)
                        coY *= -1f;
                }                
            }


            transform.localScale = new Vector3(coX, coY, transform.localScale.z);
        }

        /// <summary>
        /// Every type except x, including none and xy, writes the y scale, and _scale replaces the
        /// whole value, not only its sign.
        /// </summary>
        public void SetOrientation(ECheckOrientationType _type, int _scale)
        {
            if(_type == ECheckOrientationType.x)
            {
                transform.localScale = new Vector3(_scale, transform.localScale.y, transform.localScale.z);
            }
            else
            {
                transform.localScale = new Vector3(transform.localScale.x, _scale, transform.localScale.z);
            }
        }

        public void StartPoint(int _startIdx)
        {
            _currentIndex = _startIdx;
        }

        /// <summary>
        /// Calls MoveNext at most 20 times, stopping when Current equals m_StartPoint by Vector3's
        /// approximate equality; if it is never reached, the enumerator stays where the last step
        /// left it. Enumerator exceptions are logged.
        /// </summary>
        public void Reset()
        {
            if(_currentPoint == null)
            {
                
            }
            else
            {

                try
                {
                    for (int i = 20; i > 0; i--)
                    {
                        if (_currentPoint.Current == m_StartPoint)
                            break;

                        _currentPoint.MoveNext();
                    }
                }
                catch(System.Exception e)
                {
                    Debug.LogException(e);
                }

                m_UpdateCalled = false;
            }
        }
    }
}
